/*
 * Declares analytics calls for page views, exceptions with a fatal flag, error categories and
 * named events.
 */
using System;

namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IAnalyticRepository
    {
        void SendView(string pageName);

        void SendException(Exception exception, bool isFatal);

        void SendErrorCategory(string name, string info);
        void SendEvent(string name, string info);
    }
}
