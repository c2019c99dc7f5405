/*
 * Asks the platform to open a Uri externally and returns a bool.
 */
using System;

namespace Zenvaria.Interfaces.Services
{
    public interface IPlatformService
    {
        bool OpenUrlInExternalBrowser(Uri uri);
    }
}
