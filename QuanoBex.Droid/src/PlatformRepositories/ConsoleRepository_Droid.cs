/*
 * Sends log lines from shared code to standard output through Console.WriteLine.
 */
using Zenvaria.Interfaces.PlatformRepositories;
using System;

namespace QuanoBex.Droid.PlatformRepositories
{
    public class ConsoleRepository_Droid : IConsoleRepository
    {
        public void WriteLine(string value)
        {
            Console.WriteLine(value);
        }
    }
}
