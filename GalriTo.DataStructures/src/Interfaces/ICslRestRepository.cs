/*
 * Sends a request, built from a path, method, content type and body, and returns a string result.
 */
namespace GalriTo.DataStructures.Interfaces
{
    public interface ICslRestRepository
    {
        string SendRequest(string path,
                           string method,
                           string contenttype,
                           string data);
    }
}
