/*
 * Plain settings bag of Firebase project identifiers and keys, with no JSON mapping and no
 * validation.
 */
namespace Zenvaria.DataStructures.Models
{
    public class FirebaseOption
    {
        public string ApiKey { get; set; }
        public string ProjectId { get; set; }
        public string StorageBucket { get; set; }
        public string GoogleAppId { get; set; }
        public string GcmSenderId { get; set; }
        public string DatabaseUrl { get; set; }
    }
}
