// Stand-in for the Android system starting the app: reads the user's input lines, shows the screen as text after each.
using System;
using System.Linq;
using Android.App;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main()
        {
            // Remote-config values the Firebase stand-in serves, e.g. QUANOBEX_REMOTE_CONFIG="SupportAndroidMinimumBuildNumber=2".
            foreach (var pair in (Environment.GetEnvironmentVariable("QUANOBEX_REMOTE_CONFIG") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)))
                AndroidHostBridge.RemoteConfig[pair[0]] = pair.Length > 1 ? pair[1] : "";
            using var session = new HostSession();
            session.Start();
            Console.WriteLine(session.Screen());
            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                session.Input(line);
                Console.WriteLine(session.Screen());
            }
            return 0;
        }
    }
}
