// Stand-in (stubs/Device) of the phone's console: prints the screen, reads commands from the
// keyboard or a piped file (one a line, # starts a comment) and ends at quit or end of input.
using System;

namespace DalneRia.Device
{
    static class Program
    {
        static int Main()
        {
            using var phone = Phone.Start();
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.StartsWith("#")) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                Console.WriteLine(phone.Run(line));
                if (phone.HasQuit) return 0;
            }
            // End of input: the user leaves the app, which saves its Properties.
            Console.WriteLine(phone.Run("quit"));
            return 0;
        }
    }
}
