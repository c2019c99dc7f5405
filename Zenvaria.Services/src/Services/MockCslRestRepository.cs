using System.Collections.Generic;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// Mock branch of the log upload: keeps each request and answers as the log server does.
    /// </summary>
    public class MockCslRestRepository : ICslRestRepository
    {
        public List<(string Path, string Method, string ContentType, string Data)> Requests { get; } = new List<(string, string, string, string)>();

        public string SendRequest(string path, string method, string contenttype, string data)
        {
            lock (Requests)
            {
                Requests.Add((path, method, contenttype, data));
            }
            return "{\"status\":200}";
        }
    }
}
