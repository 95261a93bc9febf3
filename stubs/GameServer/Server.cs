// Stand-in for the game server: accepts logins on its address (refusing a wrong password for a user
// it was given), answers latency probes, sends each game protocol back to its sender and to the
// listed target roles that are connected, and sends the client's notices when asked.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        readonly TcpListener listener;
        readonly Dictionary<string, string> users;
        readonly List<Session> sessions = new List<Session>();
        long nextRole;

        // Every game protocol received, for whoever drives the server to look at.
        public readonly BlockingCollection<Received> Received = new BlockingCollection<Received>();

        public Server(IPAddress address, int port, Dictionary<string, string> users)
        {
            listener = new TcpListener(address, port);
            this.users = users;
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            Thread t = new Thread(Accept);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (sessions)
            {
                foreach (Session s in sessions)
                    s.Close();
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    Session s = new Session(this, listener.AcceptTcpClient());
                    Thread t = new Thread(s.Run);
                    t.IsBackground = true;
                    t.Start();
                }
            }
            // A stop between two accepts ends the loop either way.
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
            }
        }

        public bool Accepts(string user, string password)
        {
            string known;
            return !users.TryGetValue(user, out known) || known == password;
        }

        // Logged-in sessions get role ids 1, 2, ... in the order they log in.
        public void Add(Session s)
        {
            lock (sessions)
            {
                s.Role = ++nextRole;
                sessions.Add(s);
            }
        }

        public void Remove(Session s)
        {
            lock (sessions)
                sessions.Remove(s);
        }

        public void Forward(Session from, Received p)
        {
            Received.Add(p);
            List<Session> to = new List<Session> { from };
            lock (sessions)
            {
                foreach (Session s in sessions)
                {
                    if (s != from && Array.IndexOf(p.Targets, s.Role) >= 0)
                        to.Add(s);
                }
            }
            foreach (Session s in to)
            {
                s.Send(Session.GAME_PROTOCOL, w =>
                {
                    w.Write(p.Data.Length);
                    w.Write(p.Data);
                });
            }
        }

        /// <summary>
        /// Sends a notice to every logged-in client: outofdate, maintain TEXT, authfail, timeout, clear,
        /// kick REASON or reload. Returns false for an unknown command.
        /// </summary>
        public bool Notify(string command)
        {
            string[] parts = command.Trim().Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1] : "";
            byte type;
            Action<System.IO.BinaryWriter> body = w => { };
            switch (parts[0])
            {
                case "outofdate": type = Session.OUT_OF_DATE; break;
                case "authfail": type = Session.AUTH_FAILED; break;
                case "timeout": type = Session.SEND_TIMEOUT; break;
                case "clear": type = Session.TIMEOUT_CLEAR; break;
                case "reload": type = Session.RELOAD; break;
                case "maintain":
                    type = Session.MAINTAINING;
                    byte[] text = System.Text.Encoding.UTF8.GetBytes(arg);
                    body = w =>
                    {
                        w.Write(text.Length);
                        w.Write(text);
                    };
                    break;
                case "kick":
                    type = Session.KICKOUT;
                    int reason = int.Parse(arg);
                    body = w => w.Write(reason);
                    break;
                default:
                    return false;
            }
            lock (sessions)
            {
                foreach (Session s in sessions)
                    s.Send(type, body);
            }
            return true;
        }
    }
}
