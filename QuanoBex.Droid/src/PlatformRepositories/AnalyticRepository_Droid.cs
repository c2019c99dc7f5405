/*
 * Forwards analytics calls to the injected Firebase repository. Page views set the current screen,
 * while exceptions, error categories and plain events are all logged as events with a name and a
 * text.
 */
using System;
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.Droid.PlatformRepositories
{
    /// <summary>
    /// Sends screen views, errors and events to Firebase Analytics.
    /// </summary>
    public class AnalyticRepository_Droid : IAnalyticRepository
    {
        public AnalyticRepository_Droid(IFirebaseRepository firebaseRepository)
        {
            FirebaseRepository = firebaseRepository;
        }

        private IFirebaseRepository FirebaseRepository { get; }

        public void SendView(string pageName)
        {
            FirebaseRepository.SetCurrentScreen(pageName);
        }

        public void SendException(Exception exception, bool isFatal)
        {
            // The event name separates fatal from non-fatal exceptions, and the text joins the
            // exception's type name and message. A null exception still logs the bare separator ":
            // ".
            FirebaseRepository.LogEvent(isFatal ? "fatal_exception" : "exception", exception?.GetType().Name + ": " + exception?.Message);
        }

        public void SendErrorCategory(string name, string info)
        {
            FirebaseRepository.LogEvent(name, info);
        }

        public void SendEvent(string name, string info)
        {
            FirebaseRepository.LogEvent(name, info);
        }
    }
}
