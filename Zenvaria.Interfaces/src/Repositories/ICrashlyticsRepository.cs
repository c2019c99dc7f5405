/*
 * Declares Crashlytics operations: logging, recording exceptions, a test crash, and attaching user
 * ID, name, email and crash ID.
 */
using System;

namespace Zenvaria.Interfaces.Repositories
{
    public interface ICrashlyticsRepository
    {
        void Log(string message);

        void ProduceTestCrash();

        void RecordException(Exception e);

        void SetUserIdentifier(string identifier);

        void SetUserName(string name);

        void SetCrashId(string guid);

        void SetUserEmail(string email);
    }
}
