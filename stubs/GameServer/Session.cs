// Stand-in for the game server: one client's connection. A message is a 4-byte length, a type
// byte and its fields in BinaryWriter form; after the key message both directions are RC4.
using System;
using System.IO;
using System.Net.Sockets;

namespace GameServer
{
    public class Session
    {
        public const byte LOGIN = 1, KEY = 2, PING = 3, PONG = 4, GAME_PROTOCOL = 5, OUT_OF_DATE = 6, MAINTAINING = 7,
            AUTH_FAILED = 8, SEND_TIMEOUT = 9, TIMEOUT_CLEAR = 10, KICKOUT = 11, RELOAD = 12;
        // The security type the client knows RC4 by.
        const int ARCFOUR = 2;

        readonly Server server;
        readonly TcpClient client;
        readonly NetworkStream stream;
        Rc4 input, output;
        public long Role;

        public Session(Server server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    int len = BitConverter.ToInt32(Read(4), 0);
                    BinaryReader r = new BinaryReader(new MemoryStream(Read(len)));
                    byte type = r.ReadByte();
                    if (type == LOGIN)
                        Login(r);
                    else if (type == PING)
                    {
                        long t = r.ReadInt64();
                        Send(PONG, w => w.Write(t));
                    }
                    else if (type == GAME_PROTOCOL)
                    {
                        Received p = new Received { Targets = ReadIds(r), Camps = ReadIds(r) };
                        p.Data = r.ReadBytes(r.ReadInt32());
                        server.Forward(this, p);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            server.Remove(this);
            client.Close();
        }

        void Login(BinaryReader r)
        {
            string user = r.ReadString();
            string password = r.ReadString();
            string device = r.ReadString();
            string clientId = ReadText(r), exeVer = ReadText(r), resVer = ReadText(r);
            Console.WriteLine("login: user " + user + ", device " + device + ", client " + clientId + ", exe " + exeVer + ", res " + resVer);
            if (!server.Accepts(user, password))
            {
                Send(AUTH_FAILED, w => { });
                client.Close();
                return;
            }
            byte[] key = new byte[16];
            new Random().NextBytes(key);
            // Listed before the key goes out, so a client that sees its session up is already reached by
            // notices and forwards; no other send comes between the key and the stream's cipher.
            server.Add(this);
            lock (this)
            {
                Send(KEY, w =>
                {
                    w.Write(ARCFOUR);
                    w.Write(key.Length);
                    w.Write(key);
                });
                input = new Rc4(key);
                output = new Rc4(key);
            }
        }

        public void Send(byte type, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0);
            w.Write(type);
            body(w);
            w.Flush();
            byte[] data = ms.ToArray();
            BitConverter.GetBytes(data.Length - 4).CopyTo(data, 0);
            lock (this)
            {
                if (output != null)
                    output.Apply(data);
                try
                {
                    stream.Write(data, 0, data.Length);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }
        }

        public void Close()
        {
            client.Close();
        }

        byte[] Read(int n)
        {
            byte[] b = new byte[n];
            stream.ReadExactly(b, 0, n);
            if (input != null)
                input.Apply(b);
            return b;
        }

        static string ReadText(BinaryReader r)
        {
            return System.Text.Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
        }

        static long[] ReadIds(BinaryReader r)
        {
            long[] ids = new long[r.ReadInt32()];
            for (int k = 0; k < ids.Length; k++)
                ids[k] = r.ReadInt64();
            return ids;
        }
    }
}
