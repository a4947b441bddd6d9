// Start program standing in for the phone: boots zenteNix.Droid on the device stand-in and takes typed commands on standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace StandIn
{
    public static class StartProgram
    {
        public static int Main(string[] args)
        {
            string _Data = null;
            var _Extras = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data")
                    _Data = args[i + 1];
                else if (args[i] == "--extra" && args[i + 1].Contains('='))
                    _Extras[args[i + 1].Split('=', 2)[0]] = args[i + 1].Split('=', 2)[1];
                else
                    _Data = null;
            }
            if (_Data == null || args.Length % 2 != 0)
            {
                Console.Error.WriteLine("usage: Device --data <folder> [--extra KEY=VALUE]...");
                return 2;
            }

            var _Phone = new Phone();
            _Phone.Start(_Data, _Extras);
            Console.WriteLine(_Phone.Screen());
            if (!Console.IsInputRedirected)
                Console.Write("> ");

            var _Lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string _Line;
                while ((_Line = Console.ReadLine()) != null)
                    _Lines.Add(_Line);
                _Lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            // Screen() says when the app has ended; so does this loop if it ends while no command runs.
            while (!DeviceHost.Ended)
            {
                if (!_Lines.TryTake(out string _Command, 200))
                {
                    if (_Lines.IsCompleted)
                        break;
                    if (DeviceHost.Ended)
                        Console.WriteLine("(the app has ended)");
                    continue;
                }
                if (_Command.Trim() == "quit")
                    break;
                if (_Command.Trim().Length == 0)
                    continue;
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + _Command);
                Console.WriteLine(_Phone.Run(_Command));
                if (!Console.IsInputRedirected)
                    Console.Write("> ");
            }
            Console.Out.Flush();
            // Unlike a phone, which keeps the app's process alive after the user leaves, quitting
            // here ends the whole process at once, along with any threads still running.
            Environment.Exit(0);
            return 0;
        }
    }
}
