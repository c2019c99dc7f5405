using System;
using System.Net.Http;
using System.Text;
using GalriTo.DataStructures.Interfaces;


namespace GalriTo.RestApi
{
    public class CslRestRepository : ICslRestRepository
    {
        public CslRestRepository(ICslConfigService cslConfigService, ICslHttpClientService cslHttpClientService)
        {
            CslConfigService = cslConfigService;
            CslHttpClientService = cslHttpClientService;
        }
  
        public string SendRequest(string path, string method, string contenttype, string data)
        {
            var requestContent = new StringContent(data, Encoding.UTF8, contenttype);

            HttpMethod httpMethod;
            // Case-sensitive match: any other value, including null or lowercase verbs, is sent as
            // POST.
            switch (method)
            {
                case "POST":
                    httpMethod = HttpMethod.Post;
                    break;
                case "GET":
                    httpMethod = HttpMethod.Get;
                    break;
                case "PUT":
                    httpMethod = HttpMethod.Put;
                    break;
                case "DELETE":
                    httpMethod = HttpMethod.Delete;
                    break;
                default:
                    httpMethod = HttpMethod.Post;
                    break;
            }
            // The keys go on the content headers, so every request, GET and DELETE included,
            // carries a body built from data.
            requestContent.Headers.Add("x-api-key", CslConfigService.ApiKey);
            requestContent.Headers.Add("x-user-key", CslConfigService.UserKey);

            using var httpRequestMessage = new HttpRequestMessage
            {
                Content = requestContent,
                Method = httpMethod,
                RequestUri = new Uri(path)
            };
					try
					{
						// Blocks on the async call; a null response or content gives an empty
						// string, never null. Request and response are disposed once read.
						using var response = CslHttpClientService.SendAsync(httpRequestMessage).Result;
						return (response?.Content?.ReadAsStringAsync().Result) ?? string.Empty;
					}
					catch(Exception e)
					{
						// Any exception becomes a reply in the service's error format with status
						// -1, so callers parse one shape; the message is escaped as a JSON string.
						return "{\"status\":-1,\"error\":{\"root_cause\":{\"type\":\"C# exception\",\"reason\":\"" + System.Text.Json.JsonEncodedText.Encode(e.Message) + "\"}}}";
					}
        }

        ICslConfigService CslConfigService { get; }
        ICslHttpClientService CslHttpClientService { get; }
    }
}
