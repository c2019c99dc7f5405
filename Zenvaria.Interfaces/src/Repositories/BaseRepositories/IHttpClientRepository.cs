/*
 * Declares sending an HttpRequestMessage asynchronously, with or without a cancellation token.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories.BaseRepositories
{
    public interface IHttpClientRepository
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
