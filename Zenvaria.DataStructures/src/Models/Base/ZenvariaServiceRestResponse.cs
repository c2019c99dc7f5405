/*
 * Base for responses whose JSON "status" is a string. Fields are filled straight from the body,
 * and IsSuccessful and Message are computed from them on each read. HttpStatusCode and
 * HttpReasonPhrase are ignored by JSON, so only code that handles the HTTP reply sets them.
 */
using Newtonsoft.Json;
using System.Net;

namespace Zenvaria.DataStructures.Models.Base
{
    public class ZenvariaServiceRestResponse : IZenvariaRestResponse
    {
        #region Constants

        // Outer response ("status": "success/error") statuses
        private const string RESPONSE_STATUS_SUCCESS = "success";
        private const string RESPONSE_STATUS_ERROR = "error";

        #endregion

        #region Service Specific Properties
        // "success" key is sent by most API's
        // "verified" key is sent by numberverification only
        // Error message key bool for detecting error

        [JsonProperty("status")]
        public string Status
        {
            get;
            set;
        }

        [JsonProperty("verified")]
        public bool Verified
        {
            get;
            set;
        }

        [JsonProperty("success")]
        public bool Success
        {
            get;
            set;
        }

        [JsonProperty("error")]
        public string Error
        {
            get; set;
        }

        /// <summary>
        /// Surface one message showing highest priority message
        /// </summary>
        [JsonIgnore]
        public string Message
        {
            get
            {
                // Error wins whenever it is non-null, even if empty, and JsonMsg is never
                // consulted here; error "x" with message "y" gives "x".
                return Error ?? JsonMessage;
            }
	        set
	        {
                // Writes JsonMessage only, so after a set, Message returns the new value only
                // while Error is null.
                JsonMessage = value;
	        }
        }

        [JsonIgnore]
        public bool IsSuccessful
        {
            get
            {
                // Ordinal, case-sensitive compare: "Success" or a null status gives false, and the
                // Success and Verified flags are not looked at.
                return Status == RESPONSE_STATUS_SUCCESS;
            }
        }

        [JsonIgnore]
        public HttpStatusCode HttpStatusCode { get; set; }
        [JsonIgnore]
        public string HttpReasonPhrase { get; set; }
        #endregion

        #region Services that return a different message key
        [JsonProperty("msg")]
        public string JsonMsg { get; set; }

        [JsonProperty("message")]
        public string JsonMessage
        {
            get; set;
        }
        #endregion
    }
}
