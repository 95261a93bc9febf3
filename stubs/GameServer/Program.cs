// Stand-in for the game server, run from the command line:
//   dotnet run --project stubs/GameServer -- [--ip ADDRESS] [--port N] [--user NAME:PASSWORD]...
//     [--update DIR]
// It listens on loopback port 29000 unless told otherwise, then reads notices from standard input,
// one a line (see Server.Notify); "quit" stops it. With --update it also serves the update files of
// DIR over HTTP on loopback port 29100 (see UpdateServer).
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            IPAddress address = IPAddress.Loopback;
            int port = 29000;
            Dictionary<string, string> users = new Dictionary<string, string>();
            string updateDir = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--ip")
                    address = IPAddress.Parse(args[i + 1]);
                else if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--update")
                    updateDir = args[i + 1];
                else if (args[i] == "--user")
                {
                    string[] u = args[i + 1].Split(new[] { ':' }, 2);
                    users[u[0]] = u[1];
                }
            }
            Server server = new Server(address, port, users);
            server.Start();
            Console.WriteLine("GameServer listening on " + address + ":" + server.Port);
            if (updateDir != null)
            {
                UpdateServer update = new UpdateServer(updateDir, 29100);
                update.Start();
                Console.WriteLine("Update server on http://127.0.0.1:" + update.Port + "/ serving " + updateDir);
            }
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0 && !server.Notify(line))
                    Console.WriteLine("unknown command: " + line);
            }
            // Without a console to read, it serves until stopped.
            if (line == null)
                Thread.Sleep(Timeout.Infinite);
            server.Stop();
        }
    }
}
