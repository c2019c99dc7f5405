/*
 * Lets one HttpClient instance serve two request-sending interfaces, each forwarding the request
 * unchanged to HttpClient's SendAsync.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.BaseRepositories
{
    public class HttpClientRepository : HttpClient, IHttpClientRepository, ICslHttpClientService
    {
        Task<HttpResponseMessage> IHttpClientRepository.SendAsync(HttpRequestMessage request)
        {
            // Resolves to the inherited HttpClient method, not back to this one, since explicit
            // interface implementations can't be called by simple name.
            return SendAsync(request);
        }

        Task<HttpResponseMessage> ICslHttpClientService.SendAsync(HttpRequestMessage request)
        {
            return SendAsync(request);
        }
    }
}
