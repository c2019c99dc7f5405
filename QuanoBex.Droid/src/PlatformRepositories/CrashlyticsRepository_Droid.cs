/*
 * Passes app logging, exceptions and user details to Firebase Crashlytics, so crash reports carry
 * a log trail and the user's identity. The user id goes into the Crashlytics user id, while name,
 * email and a crash id are stored as custom keys.
 */
using Android.OS;
using Firebase.Crashlytics;
using Zenvaria.Interfaces.Repositories;
using System;
using System.Text.RegularExpressions;

namespace QuanoBex.Droid.PlatformRepositories
{
    public class CrashlyticsRepository_Droid : ICrashlyticsRepository
    {
        public void Log(string message)
        {
            // Curly braces become pipes before logging. For example, "id {42}" is logged as "id
            // |42|".
            message = Regex.Replace(message, @"[{}]", "|");
            FirebaseCrashlytics.Instance.Log(message);
        }
        public void ProduceTestCrash()
        {
            // If the previous run crashed, this call uploads the saved reports. Otherwise it
            // throws a test exception for the caller to see.
            if (FirebaseCrashlytics.Instance.DidCrashOnPreviousExecution())
            {
                FirebaseCrashlytics.Instance.SendUnsentReports();
            }
            else
            {
                throw new Exception("This is a test Crashlytics exception");
            }
        }


        public void RecordException(Exception e)
        {
            // Crashlytics accepts Java throwables, so the .NET exception is wrapped before it is
            // recorded as a non-fatal issue.
            FirebaseCrashlytics.Instance.RecordException(Java.Lang.Throwable.FromException(e));
        }

        public void SetUserIdentifier(string identifier)
        {
            FirebaseCrashlytics.Instance.SetUserId(identifier);
        }

        public void SetUserName(string name)
        {
            FirebaseCrashlytics.Instance.SetCustomKey("Name", name);
        }

        public void SetCrashId(string guid)
        {
            FirebaseCrashlytics.Instance.SetCustomKey("CRASH_ID", guid);
        }

        public void SetUserEmail(string email)
        {
            FirebaseCrashlytics.Instance.SetCustomKey("Email", email);
        }
    }
}
