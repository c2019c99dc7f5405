/*
 * Sends HTTP requests and turns every outcome into a response object of the caller's chosen type.
 * Each public verb method builds an HttpRequestMessage, logs the filtered URL path and body, and
 * hands the request to GetResponseAsync. That method sends the request and returns default when
 * the token was cancelled. Otherwise it deserializes the body through
 * AssignHttpResponseResultAsync and routes any exception to HandleException, which builds an error
 * response. Callers therefore get either null on cancellation or an object with its status code
 * and message filled in. A separate helper turns a list of invalid property names into an alert.
 */
using Newtonsoft.Json;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.DataStructures.Models.Base;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.PlatformRepositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Zenvaria.Services.Services
{
    public class ZenvariaRestService : IZenvariaRestService
    {
        private const string JSON_CONTENT_TYPE = "application/json";
        public ZenvariaRestService(ILoggerService loggerService, ICslRepository cslRepository, IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IUserDialogRepository userDialogRepository, IXamarinEssentialsRepository xamarinEssentialsRepository)
        {
            HttpClient = httpClientRepository;
            LoggerService = loggerService;
            CslRepository = cslRepository;
            JsonDataFilterService = jsonDataFilterService;
            UserDialogRepository = userDialogRepository;
            XamarinEssentialsRepository = xamarinEssentialsRepository;
        }

        private IHttpClientRepository HttpClient { get; }

        /// <summary>
        /// Requests are logged with the URL path only, without the query; both path and body pass
        /// through the filter service before reaching CslRepository.
        /// </summary>
        private void LogWebRequest(Uri dataUrl, HttpMethod method, string json = null)
        {
            string dataJson = JsonDataFilterService.FilterSecuredJsonData(json);
            string url = JsonDataFilterService.FilterSecuredUrlData(dataUrl.AbsolutePath);
            CslRepository.LogRuntimeWebRequest(url, method.Method, dataJson);
        }

        /// <summary>
        /// Responses are logged with path and query, unlike requests.
        /// </summary>
        private void LogWebResponse(string requestPath, string json = null)
        {
            string dataJson = JsonDataFilterService.FilterSecuredJsonData(json);
            string url = JsonDataFilterService.FilterSecuredUrlData(requestPath);
            CslRepository.LogRuntimeWebResponse(url, dataJson);
        }

        public virtual async Task<TResponseType> DeleteData<TResponseType>(Uri uri, CancellationToken cancellationToken)
        where TResponseType : IZenvariaRestResponse, new()
        {
            // This DELETE carries no body and logs none.
            HttpRequestMessage deleteRequest = new HttpRequestMessage { Method = HttpMethod.Delete, RequestUri = uri};

            LogWebRequest(uri, HttpMethod.Delete);
            return await GetResponseAsync<TResponseType>(deleteRequest, cancellationToken);
        }

        /// <summary>
        /// Json.NET serializes a null jsonObject as the text null, so the request still carries a
        /// JSON body.
        /// </summary>
        public virtual async Task<TResponseType> DeleteJsonData<TResponseType>(Uri uri, CancellationToken cancellationToken, object jsonObject = null)
            where TResponseType : IZenvariaRestResponse, new()
            {
                string json = JsonConvert.SerializeObject(jsonObject);
                StringContent jsonContent = new StringContent(json, Encoding.UTF8, JSON_CONTENT_TYPE);
                HttpRequestMessage deleteRequest = new HttpRequestMessage { Content = jsonContent, Method = HttpMethod.Delete, RequestUri = uri};

                LogWebRequest(uri, HttpMethod.Delete, json);
                return await GetResponseAsync<TResponseType>(deleteRequest, cancellationToken);
            }

        /// <summary>
        /// The caller picks the HTTP method, but the body is always JSON, even for a GET.
        /// </summary>
        public virtual async Task<TResponseType> CustomRequestJsonData<TResponseType>(Uri uri, CancellationToken cancellationToken, HttpMethod method, object jsonObject = null)
            where TResponseType : IZenvariaRestResponse, new()
            {
                string json = JsonConvert.SerializeObject(jsonObject);
                StringContent jsonContent = new StringContent(json, Encoding.UTF8, JSON_CONTENT_TYPE);

                HttpRequestMessage request = new HttpRequestMessage
                {
                    Content = jsonContent,
                    Method = method,
                    RequestUri = uri
                };


                LogWebRequest(uri, method, json);
                return await GetResponseAsync<TResponseType>(request, cancellationToken);
            }

        public virtual async Task<TResponseType> GetData<TResponseType>(Uri uri, CancellationToken cancellationToken)
        where TResponseType : IZenvariaRestResponse, new()
        {
            HttpRequestMessage getDataRequest = new HttpRequestMessage { Method = HttpMethod.Get, RequestUri = uri};

            LogWebRequest(uri, HttpMethod.Get);
            return await GetResponseAsync<TResponseType>(getDataRequest, cancellationToken);
        }

        /// <summary>
        /// Sends form-urlencoded content built from formData; with null formData the request has no
        /// content and the logged body is null.
        /// </summary>
        public virtual async Task<TResponseType> PostData<TResponseType>(Uri uri, CancellationToken cancellationToken, Dictionary<string, object> formData = null)
        where TResponseType : IZenvariaRestResponse, new()
        {
            FormUrlEncodedContent content = null;
            string contentJson = null;

            if (formData != null)
            {
                var formValues = new Dictionary<string, string>();

                foreach (var key in formData.Keys)
                {
                    // Null values are sent as empty strings; every other value is sent as its
                    // ToString text.
                    formValues[key] = formData[key]?.ToString() ?? "";
                    // contentJson is used only for the log and is never sent; {a: 1, b: null} is
                    // logged as {'key': 'a', 'value': '1'},{'key': 'b', 'value': ''}, trailing
                    // comma included.
                    contentJson += $"{{'key': '{key}', 'value': '{formValues[key]}'}},";
                }

                content = new FormUrlEncodedContent(formValues);
            }

            HttpRequestMessage postDataRequest = new HttpRequestMessage { Content = content, Method = HttpMethod.Post, RequestUri = uri};

            LogWebRequest(uri, HttpMethod.Post, contentJson);
            return await GetResponseAsync<TResponseType>(postDataRequest, cancellationToken);
        }

        public virtual async Task<TResponseType> PostJsonData<TResponseType>(Uri uri, CancellationToken cancellationToken, object jsonObject = null)
        where TResponseType : IZenvariaRestResponse, new()
        {
            string json = JsonConvert.SerializeObject(jsonObject);
            StringContent jsonContent = new StringContent(json, Encoding.UTF8, JSON_CONTENT_TYPE);

            HttpRequestMessage postDataRequest = new HttpRequestMessage { Content = jsonContent, Method = HttpMethod.Post, RequestUri = uri};

            LogWebRequest(uri, HttpMethod.Post, json);
            return await GetResponseAsync<TResponseType>(postDataRequest, cancellationToken);
        }

        public TResponseType HandleException<TResponseType>(Exception e)
        where TResponseType : IZenvariaRestResponse, new()
        {
            // Cancellation is not logged and yields default, which is null for reference types.
            // Callers must check for null before reading the result. The client's own timeout
            // (inner TimeoutException) is no cancellation and gets the error response below.
            if (e is TaskCanceledException && !(e.InnerException is TimeoutException))
            {
                return default;
            }

            LoggerService.Exception(e);

            TResponseType responseType = new TResponseType()
            {
                Message = e.Message,
                Error = e.Message
            };

            switch (e)
            {
                // The first case matches any HttpRequestException while the device reports no
                // connection, and the other two match a socket error underneath; all three replace
                // the message with the network text.
                case HttpRequestException _ when !XamarinEssentialsRepository.IsInternetConnectionOn():
                case HttpRequestException { InnerException: SocketException }:
                case WebException { InnerException: SocketException }:
                    responseType.HttpStatusCode = HttpStatusCode.RequestTimeout;
                    responseType.Message = "The network is unavailable. Check your Internet connection.";
                    responseType.Error = "The network is unavailable. Check your Internet connection.";
                    break;
                default:
                    // Every other exception also reports 408, but keeps its own message in Message
                    // and Error.
                    responseType.HttpStatusCode = HttpStatusCode.RequestTimeout;
                    break;
            }

            return responseType;
        }

        private async Task<TResponseType> GetResponseAsync<TResponseType>(HttpRequestMessage request, CancellationToken cancellationToken)
        where TResponseType : IZenvariaRestResponse, new()
        {
            try
            {
                // The caller's token is passed to SendAsync, so cancellation during the send
                // throws TaskCanceledException, which HandleException turns into default.
                HttpResponseMessage response = await HttpClient.SendAsync(request, cancellationToken);

                // A response that arrives after cancellation is discarded and default is returned,
                // as for a cancelled send.
                if (cancellationToken.IsCancellationRequested)
                {
                    return default;
                }

                // Exceptions from reading or deserializing the body, such as malformed JSON, are
                // caught below as well and become 408 error responses.
                return await AssignHttpResponseResultAsync<TResponseType>(response);
            }
            catch (Exception e)
            {
                return HandleException<TResponseType>(e);
            }
        }

        private async Task<TResponseType> AssignHttpResponseResultAsync<TResponseType>(HttpResponseMessage httpResponse)
        where TResponseType : IZenvariaRestResponse, new()
        {
            // Non-success status codes do not throw; the body is parsed whatever the status.
            string results = await httpResponse.Content.ReadAsStringAsync();
            TResponseType responseType = JsonConvert.DeserializeObject<TResponseType>(results);

            // An empty body deserializes to null, so a blank instance is used and only the HTTP
            // fields get filled.
            if (responseType == null)
            {
                responseType = new TResponseType();
            }

            // The logged path comes from the response's own request message.
            LogWebResponse(httpResponse.RequestMessage.RequestUri.PathAndQuery, results);
            responseType.HttpStatusCode = httpResponse.StatusCode;
            responseType.HttpReasonPhrase = httpResponse.ReasonPhrase;

            // A web API response whose body gave no status (0) takes the HTTP status; e.g. a 404
            // with an empty body ends with Status 404.
            if (responseType is ZenvariaWebApiRestResponse {Status: 0} webApiResponseType)
            {
                webApiResponseType.Status = (int)httpResponse.StatusCode;
            }

            // Only when Message is blank does it fall back to Error, then to the reason phrase.
            if (string.IsNullOrWhiteSpace(responseType.Message))
            {
                responseType.Message = responseType.Error ?? httpResponse.ReasonPhrase;
            }

            return responseType;
        }

        public async Task<bool> ShowDebugMessageIfInvalidPropertiesAsync(List<string> invalidProperties, string title, string message = null)
        {
            // A null or empty list shows no alert and returns false.
            if (invalidProperties == null || invalidProperties.Count == 0)
            {
                return false;
            }

            StringBuilder stringBuilder = new StringBuilder("Non-Prod Debug Info - The following returned properties are invalid:");
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            // Names are joined as a natural list: [a] gives a, [a, b] gives a and b, and [a, b, c]
            // gives a, b and c.
            for (int i = 0; i < invalidProperties.Count; i++)
            {
                string property = invalidProperties[i];
                if (i == 0)
                {
                    stringBuilder.Append(property);
                }
                else if (i == invalidProperties.Count - 1)
                {
                    stringBuilder.Append($" and {property}");
                }
                else
                {
                    stringBuilder.Append($", {property}");
                }
            }

            // The returned message is appended after a blank line under its own heading.
            if (message != null)
            {
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                stringBuilder.Append("Returned message:");
                stringBuilder.AppendLine();
                stringBuilder.Append(message);
            }

            // True is returned once the alert has been awaited.
            await UserDialogRepository.AlertAsync(stringBuilder.ToString(), title);
            return true;
        }

        protected ILoggerService LoggerService { get; }
        private ICslRepository CslRepository { get; }
        private IJsonDataFilterService JsonDataFilterService { get; }
        private IUserDialogRepository UserDialogRepository { get; }
        private IXamarinEssentialsRepository XamarinEssentialsRepository { get; }
    }
}
