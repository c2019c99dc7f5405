/*
 * Serializes as {"reset_password":{"email":...,"phone_number":...}}, with the inner object built
 * from ResetPasswordRequestData; a field left null is written as null.
 */
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.Authentication
{
    public class ResetPasswordRequestData
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }
    }

    public class ResetPasswordRequest
    {
        [JsonProperty("reset_password")]
        public ResetPasswordRequestData ResetPasswordData { get; set; }
    }
}
