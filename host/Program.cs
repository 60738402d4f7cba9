// dotnet run --project host -- [--scene N] [--data DIR] [--test-env]
// Starts the app as the Unity player would and reads commands from standard input, one a line,
// until quit, the end of input or Application.Quit().
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int scene = 0;
            string data = "run-data";
            bool testEnv = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene") scene = int.Parse(args[++i]);
                else if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--test-env") testEnv = true;
                else { Console.Error.WriteLine("usage: host [--scene N] [--data DIR] [--test-env]"); return 2; }
            }

            var host = new AppHost(data, testEnv, true);
            host.Print = Console.WriteLine;
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            host.Load(scene);
            while (!host.Quit)
            {
                string line;
                if (lines.TryTake(out line))
                {
                    Console.WriteLine("> " + line);
                    host.Execute(line);
                }
                else if (lines.IsCompleted) break;
                else host.Frame();
            }
            Console.WriteLine("[Host] quit");
            return 0;
        }
    }
}
