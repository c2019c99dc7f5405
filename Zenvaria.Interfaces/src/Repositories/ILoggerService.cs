/*
 * Declares logging at debug, info, fatal and exception levels, console and Crashlytics output, and
 * HandleExceptions, which receives an asynchronous action.
 */
using System;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories
{
    public interface ILoggerService
    {
        void Debug(string message);

        void ToCrashlytics(string message);

        void Exception(Exception value);

        void FatalException(Exception value);

        void Fatal(string message);

        void Info(string message);

        void Console(string message);

         void HandleExceptions(Func<Task> action);
    }
}
