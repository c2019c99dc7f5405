using System.Net;

namespace Zenvaria.DataStructures.Models.Base
{
    /// <summary>
    /// Used for standardized ZenvariaRestResponse across all projects
    /// </summary>
    public interface IZenvariaRestResponse
    {
        /// <summary>
        /// If results were returned correctly but there were errors                    
        /// </summary>
        bool Verified { get; set; }
        /// <summary>
        ///  Shows whether the request was successful or not.
        /// 0: Success
        ///1: Not successful. Bad request.Verify parameters.
        ///2: Not successful.Server error.Please try again later.
        ///3: Not successful.Invalid billing information.
        ///4: Not successful. Account already exists.
        ///5: Not successful.Unsupported Contact method.Please select a different method.
        /// </summary>
        bool Success { get; set; }

        /// <summary>
        ///  Incase the response was not successful, the error field contains information about the error. 
        /// For example - “Cannot find Primary Subscriber Number”
        /// </summary>
        string Error { get; set; }

        /// <summary>
        ///  Incase the response was successful, the message field will have additional 
        /// information like, “Successfully created new customer”
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Whether wrapped REST response reports a success entirely. 
        /// IZenvariaRestResponse has a number of implementing classes that provide their own 
        /// implementation of this toggle based upon things like api calling and 
        /// http status codes
        /// </summary>
        bool IsSuccessful { get; }

        /// <summary>
        ///  Enumerated HTTP Status Code indicating whether the request was 
        /// successful.
        /// </summary>
        HttpStatusCode HttpStatusCode { get; set; }

        /// <summary>
        /// Actual String value from the response from REST request that indicates status. 
        /// This may be 200 - OK, etc. 
        /// </summary>
        string HttpReasonPhrase { get; set; }

        /// <summary>
        /// Actual response JSON in a form where class fields 
        /// ("Verified", "Success", "Error", "Message") can be directly assigned
        /// </summary>
        string JsonMsg { get; set; }

        /// <summary>
        /// Exists alongside JsonMsg; implementing classes decide how each is filled.
        /// </summary>
        string JsonMessage { get; set; }
    }
}
