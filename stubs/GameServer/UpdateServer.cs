// Stand-in for the update server: an HTTP server on loopback that hands out the files of a folder
// (GET /PATH answers the file DIR/PATH, or 404). What the folder holds is the client's business.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class UpdateServer
    {
        readonly HttpListener listener = new HttpListener();
        readonly string root;

        public int Port { get; private set; }

        // Port 0 takes a free one.
        public UpdateServer(string root, int port)
        {
            this.root = Path.GetFullPath(root);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Thread t = new Thread(Serve);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    // One request a connection, so no client waits on a connection a stopped server left open.
                    c.Response.KeepAlive = false;
                    string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(c.Request.Url.AbsolutePath).TrimStart('/')));
                    if (file.StartsWith(root) && File.Exists(file))
                    {
                        byte[] data = File.ReadAllBytes(file);
                        c.Response.ContentLength64 = data.Length;
                        c.Response.OutputStream.Write(data, 0, data.Length);
                    }
                    else
                        c.Response.StatusCode = 404;
                    c.Response.Close();
                }
            }
            catch (Exception)
            {
                // Stopped.
            }
        }
    }
}
