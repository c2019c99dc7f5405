/*
 * Simulates REST calls by deserializing a canned JSON string into the requested response type,
 * then deriving an HTTP status code from the response's own success field. When ShowMockProgress
 * is set, parsing happens inside a cancellable progress dialog followed by a fixed delay;
 * otherwise the JSON is parsed immediately.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Base;
using Zenvaria.Interfaces.PlatformRepositories;
using Newtonsoft.Json;

namespace Zenvaria.Repositories.BaseRepositories
{
    [SuppressMessage("ReSharper", "StaticMemberInGenericType")]
    public class MockRestRepository
    {
        /// <summary>
        /// When true, GetResult shows the progress dialog and waits about 1.2 seconds; setting it
        /// false gives instant results.
        /// </summary>
        protected bool ShowMockProgress { get; set; } = true;

        public MockRestRepository(IUserDialogRepository userDialogRepository)
        {
            UserDialogRepository = userDialogRepository;
        }

        protected async Task<TResponseType> GetResult<TResponseType>(string jsonResponse) where TResponseType : IZenvariaRestResponse, new()
        {
            TResponseType result;

            if (ShowMockProgress)
            {
                var cancelSource = new CancellationTokenSource();

                using (UserDialogRepository.Progress(cancelSource, "Mock Service Simulating Request"))
                {
                    result = JsonConvert.DeserializeObject<TResponseType>(jsonResponse);

                    await Task.Delay(1200);
                }

                // This check runs after the dialog is disposed, so a cancelled token source
                // discards the parsed result and returns the default value.
                if (cancelSource.IsCancellationRequested)
                {
                    return default(TResponseType);
                }
            }
            else
            {
                result = JsonConvert.DeserializeObject<TResponseType>(jsonResponse);
            }

            {
                if (result is ZenvariaServiceRestResponse zenvariaServiceRestResponse)
                {
                    // Only the exact string "success" maps to OK; any other status, including
                    // null, gives BadRequest.
                    zenvariaServiceRestResponse.HttpStatusCode = zenvariaServiceRestResponse.Status == "success" ? HttpStatusCode.OK : HttpStatusCode.BadRequest;
                }
                else if (result is ZenvariaWebApiRestResponse zenvariaWebApiRestResponse)
                {
                    zenvariaWebApiRestResponse.HttpStatusCode = zenvariaWebApiRestResponse.IsSuccessful ? HttpStatusCode.OK : HttpStatusCode.BadRequest;
                }
            }

            return result;
        }

        private IUserDialogRepository UserDialogRepository { get; }
    }
}
