// Stands in for the Android system and the phone screen: the console start (dotnet run --project stubs/AndroidHost [-- --data DIR]) that reads one command a line.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: AndroidHost [--data DIR]");
                    return 2;
                }
            }

            var phone = Phone.Start(data);
            Console.Write(phone.Screen);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                    break;
                Console.WriteLine("> " + line.Trim());
                Console.Write(phone.Run(line));
            }
            return 0;
        }
    }
}
