// Stand-in for the Android system starting the app: reads the user's input lines, shows the screen as text after each.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main()
        {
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
