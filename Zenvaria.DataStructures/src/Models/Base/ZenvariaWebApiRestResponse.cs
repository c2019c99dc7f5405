/*
 * Base for web API responses whose JSON "status" is a number; most response models here derive
 * from it and add their own fields. IsSuccessful and Message are computed on each read, and
 * HttpStatusCode and HttpReasonPhrase are ignored by JSON, so only calling code sets them.
 */
using Newtonsoft.Json;
using System.Net;

namespace Zenvaria.DataStructures.Models.Base
{
    public class ZenvariaWebApiRestResponse : IZenvariaRestResponse
	{
        #region Service Specific Properties
        // "success" key is sent by most API's
        // "verified" key is sent by numberverification only
        // Error message key bool for detecting error

        [JsonProperty("status")]
        public int Status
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
                // Unlike the service base, Error is not consulted: "msg" wins when non-null, else
                // "message".
                return JsonMsg ?? JsonMessage;
            }
            set
            {
                // Writes JsonMessage, which Message returns only while JsonMsg is null.
                JsonMessage = value;
            }
        }

        [JsonIgnore]
        public bool IsSuccessful
        {
            get
            {
                // {"status":204} with no success key gives false, while {"success":true} alone
                // gives true.
                return Success || Status == 200 || Status == 201;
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
