// LantavoServerStub: the stand-in for the print-management server, a Windows service that drives printers and is not
// rebuilt here. It hosts ILantavoService over net.tcp on this machine, keeps its state in memory and prints what the
// clients send. Each line typed on standard input is a command that calls the connected clients back and prints their
// answer ("help" lists the commands, "quit" ends).
// Usage: mono LantavoServerStub.exe <port> <data folder>

namespace De.Lantavo.ServerStub {
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Starts the stand-in server and runs the commands read from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var port))
            {
                Console.Error.WriteLine("Usage: LantavoServerStub.exe <port> <data folder>");
                return 2;
            }

            var output = TextWriter.Synchronized(Console.Out);
            using (var host = new LantavoServerStubHost(port, Path.GetFullPath(args[1]), output))
            {
                output.WriteLine("LantavoServerStub listening on {0}, data folder {1}. Type help for the commands.", host.Address, host.Service.DataFolder);
                string line;
                while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length > 0)
                    {
                        output.WriteLine(host.Service.ExecuteCommand(line));
                    }
                }
            }

            return 0;
        }
    }
}
