/*
 * Sends one HTTP request and asynchronously yields its response message.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace GalriTo.DataStructures.Interfaces
{
    public interface ICslHttpClientService
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
    }
}
