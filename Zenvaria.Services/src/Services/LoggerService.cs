using System;
using System.Threading.Tasks;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// Writes to the platform console; fatal messages and exceptions also go to the crash reports. A fatal
    /// exception (the app crashes) is also kept as the app model's crash message, which the next start logs.
    /// </summary>
    public class LoggerService : ILoggerService
    {
        public LoggerService(IConsoleRepository consoleRepository, ICrashlyticsRepository crashlyticsRepository, IAppModel appModel)
        {
            AppModel = appModel;
            ConsoleRepository = consoleRepository;
            CrashlyticsRepository = crashlyticsRepository;
        }

        public void Debug(string message) => ConsoleRepository.WriteLine("DEBUG: " + message);

        public void Info(string message) => ConsoleRepository.WriteLine("INFO: " + message);

        public void Console(string message) => ConsoleRepository.WriteLine(message);

        public void ToCrashlytics(string message) => CrashlyticsRepository.Log(message);

        public void Fatal(string message)
        {
            ConsoleRepository.WriteLine("FATAL: " + message);
            CrashlyticsRepository.Log(message);
        }

        public void Exception(Exception value)
        {
            ConsoleRepository.WriteLine("EXCEPTION: " + value);
            CrashlyticsRepository.RecordException(value);
        }

        public void FatalException(Exception value)
        {
            ConsoleRepository.WriteLine("FATAL EXCEPTION: " + value);
            CrashlyticsRepository.RecordException(value);
            AppModel.CrashMessage = value.ToString();
        }

        /// <summary>
        /// Runs the work without waiting for it; whatever it throws is logged, not rethrown.
        /// </summary>
        public async void HandleExceptions(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception e)
            {
                Exception(e);
            }
        }

        private IConsoleRepository ConsoleRepository { get; }
        private ICrashlyticsRepository CrashlyticsRepository { get; }
        private IAppModel AppModel { get; }
    }
}
