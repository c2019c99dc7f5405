/*
 * Plain settings holding an app name for each platform and two keys, with no JSON mapping.
 */
namespace Zenvaria.DataStructures.Models.Config
{
    public class CslApiConfiguration
    {
        public string CslAndroidAppName { get; set; }
        public string CslIOSAppName { get; set; }
        public string CslApiKey { get; set; }
        public string CslUserKey { get; set; }
    }
}
