/*
 * Declares one call returning an MD5 hex digest for a text string.
 */
namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IMd5HashRepository
    {
        string GetMd5HexDigest(string text);
    }
}
