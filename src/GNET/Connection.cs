/*
 * Handles one TCP session at a time: Open closes any previous session and starts a background
 * thread that connects, sends the login and then reads messages in a loop until the stream fails.
 * State shared between that thread and the game thread (client, stream, osec, established) changes
 * under sendLock. Each thread's results are kept only while its TcpClient is still the current
 * client, so a superseded thread's late replies are dropped. Sends build the whole frame in memory
 * and write it under the same lock. Tick must be called from the game thread to send latency
 * probes and run queued notices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using GNET.Common;

namespace GNET
{
    /// <summary>
    /// The client's connection to the game server over TCP. A message is a 4-byte length, a type byte
    /// and its fields in BinaryWriter form. Once the server hands the session key, both directions run
    /// under the security type it names. A thread reads: game protocols go to the callback at once,
    /// the notices wait for Tick on the game thread.
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// These are the type bytes of each message. LOGIN, PING and GAME_PROTOCOL are sent here;
        /// KEY, PONG, GAME_PROTOCOL and the notice types from OUT_OF_DATE to RELOAD are handled
        /// when read.
        /// </summary>
        public const byte LOGIN = 1, KEY = 2, PING = 3, PONG = 4, GAME_PROTOCOL = 5, OUT_OF_DATE = 6, MAINTAINING = 7,
            AUTH_FAILED = 8, SEND_TIMEOUT = 9, TIMEOUT_CLEAR = 10, KICKOUT = 11, RELOAD = 12;
        // Seconds between latency probes.
        const float PROBE_INTERVAL = 5f;

        /// <summary>
        /// Shared instance handed out by GetInstance, created by the static field initializer.
        /// </summary>
        static Connection instance = new Connection();

        public static Connection GetInstance()
        {
            return instance;
        }

        TcpClient client;
        NetworkStream stream;
        /// <summary>
        /// Output security, set from the KEY message; until then frames go out without it. Only
        /// touched under sendLock.
        /// </summary>
        GNET.Common.Security.Security osec;
        /// <summary>
        /// Callback of the current session, which Tick uses for the probe's timestamp.
        /// </summary>
        IGameClient callback;
        /// <summary>
        /// Volatile because the reader thread writes it and the game thread reads it without taking
        /// the lock; the same holds for latency.
        /// </summary>
        volatile bool established;
        volatile int latency = -1;
        /// <summary>
        /// Game-thread time since the last probe.
        /// </summary>
        float probeTime;
        /// <summary>
        /// Guards client, stream, osec and established, and serializes writes so that frames from
        /// the two threads never interleave.
        /// </summary>
        readonly object sendLock = new object();
        /// <summary>
        /// Notices from the reader thread waiting for Tick; guarded by locking the queue itself.
        /// </summary>
        readonly Queue<Action> notices = new Queue<Action>();

        public void Open(string ip, int port, string user, string password, IGameClient cb)
        {
            // Ends any earlier session first, so its reader thread sees that client has changed
            // and stops publishing results.
            Close();
            TcpClient c = new TcpClient();
            lock (sendLock)
            {
                client = c;
                callback = cb;
                // Starting at the full interval makes the first probe go out on the first Tick
                // after the key arrives.
                probeTime = PROBE_INTERVAL;
            }
            // The thread keeps its own reference c and compares it with client to tell whether its
            // session is still current.
            Thread t = new Thread(() => Run(c, cb, ip, port, user, password));
            // As a background thread, an open connection does not keep the process alive.
            t.IsBackground = true;
            t.Start();
        }

        public void Close()
        {
            lock (sendLock)
            {
                // Closing the client makes a read blocked on the reader thread fail, which ends
                // its loop.
                if (client != null)
                    client.Close();
                client = null;
                stream = null;
                osec = null;
                established = false;
                latency = -1;
            }
            // Clearing the queue drops notices of the closed session that Tick has not run yet.
            lock (notices)
                notices.Clear();
        }

        public bool IsEstablished()
        {
            return established;
        }

        /// <summary>
        /// The last probe's round trip in milliseconds, -1 before the first answer.
        /// </summary>
        public int GetLatency()
        {
            return latency;
        }

        public bool SendGameProtocol(Octets data, LongVector targets, LongVector camps)
        {
            // Game protocols are refused until the key exchange has set up the output security.
            if (!established)
                return false;
            // Body layout: targets, then camps, then the payload, each with a length prefix.
            return Send(GAME_PROTOCOL, w =>
            {
                WriteVector(w, targets);
                WriteVector(w, camps);
                WriteOctets(w, data);
            });
        }

        /// <summary>
        /// Runs on the game thread: probes the latency and hands the server's notices to the callback.
        /// </summary>
        public void Tick(float dt)
        {
            if (established)
            {
                // Time is counted only while established, and probeTime resets to 0 on each probe;
                // with ticks of 0.1 s, one probe goes out every 50 ticks.
                probeTime += dt;
                if (probeTime >= PROBE_INTERVAL)
                {
                    probeTime = 0;
                    // The PING carries the local time in microseconds; the PONG handler subtracts
                    // the value it reads from the time at that moment.
                    long now = callback.GetLocalTimeInMicroSec();
                    Send(PING, w => w.Write(now));
                }
            }
            while (true)
            {
                Action a;
                // Each action is taken out under the lock but run outside it, so the reader thread
                // can keep queuing. If an action calls Close, the queue is emptied and the loop
                // ends at the next check.
                lock (notices)
                {
                    if (notices.Count == 0)
                        break;
                    a = notices.Dequeue();
                }
                a();
            }
        }

        void Run(TcpClient c, IGameClient cb, string ip, int port, string user, string password)
        {
            // Input security lives only on this thread and is applied once KEY has been read, so
            // the KEY message itself is read without it.
            GNET.Common.Security.Security isec = null;
            try
            {
                // Connect blocks this thread, not the game thread.
                c.Connect(ip, port);
                NetworkStream s = c.GetStream();
                lock (sendLock)
                {
                    // If Close or a new Open replaced client during the connect, this thread
                    // returns without publishing its stream.
                    if (client != c)
                        return;
                    stream = s;
                }
                // The login is sent before any key exists, so it goes out without output security.
                Send(LOGIN, w =>
                {
                    w.Write(user);
                    w.Write(password);
                    w.Write(cb.GetDeviceID());
                    WriteOctets(w, cb.GetClientId());
                    WriteOctets(w, cb.GetExeVer());
                    WriteOctets(w, cb.GetResVer());
                    w.Write(cb.GetLocalTime());
                    w.Write(cb.RandomInt());
                });
                while (true)
                {
                    // Each frame is a 4-byte length read first, then that many bytes whose first
                    // byte is the type; once isec exists, both reads pass through it.
                    int len = BitConverter.ToInt32(Read(s, 4, isec), 0);
                    BinaryReader r = new BinaryReader(new MemoryStream(Read(s, len, isec)));
                    byte type = r.ReadByte();
                    // A type not listed below is skipped, and its remaining bytes are discarded
                    // with the reader.
                    switch (type)
                    {
                        case KEY:
                            int stype = r.ReadInt32();
                            Octets key = ReadOctets(r);
                            // Input and output get separate instances made by Create from the same
                            // key, so reading and sending each keep their own state.
                            isec = GNET.Common.Security.Security.Create(stype);
                            isec.SetParameter(key);
                            GNET.Common.Security.Security o = GNET.Common.Security.Security.Create(stype);
                            o.SetParameter(key);
                            lock (sendLock)
                            {
                                // Output is switched on only if this thread's session is still
                                // current.
                                if (client == c)
                                {
                                    osec = o;
                                    established = true;
                                }
                            }
                            break;
                        case PONG:
                            // Example: a PONG carrying 1,000,000, read when the clock says
                            // 1,045,000, gives 45,000 / 1000 = 45 ms.
                            latency = (int)((cb.GetLocalTimeInMicroSec() - r.ReadInt64()) / 1000);
                            break;
                        case GAME_PROTOCOL:
                            // Game protocols go to the callback directly on this thread, ahead of
                            // any queued notices.
                            cb.OnRecvGameProtocol(ReadOctets(r));
                            break;
                        case OUT_OF_DATE:
                            Notice(c, cb.OnClientOutOfDate);
                            break;
                        case MAINTAINING:
                            // Fields are read here, on the reader thread, before queuing; the
                            // lambda captures the values already read.
                            Octets info = ReadOctets(r);
                            Notice(c, () => cb.OnServerMaintaining(info));
                            break;
                        case AUTH_FAILED:
                            Notice(c, cb.OnAuthFailed);
                            break;
                        case SEND_TIMEOUT:
                            Notice(c, cb.OnSendGameProtocolTimeout);
                            break;
                        case TIMEOUT_CLEAR:
                            Notice(c, cb.OnTimeoutClear);
                            break;
                        case KICKOUT:
                            int reason = r.ReadInt32();
                            Notice(c, () => cb.OnKickout(reason));
                            break;
                        case RELOAD:
                            Notice(c, cb.DoReload);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Network failures, including the stream ending mid-read or being closed by Close,
                // end the loop with a warning; any other exception is rethrown out of the thread.
                if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
                    throw;
                UnityEngine.Debug.LogWarning("GNET: connection to " + ip + ":" + port + " ended: " + e.Message);
            }
            // Shared state is cleared only if no newer session took over, so a stale thread leaves
            // the new one alone.
            lock (sendLock)
            {
                if (client == c)
                {
                    stream = null;
                    established = false;
                }
            }
            // Releases this thread's own client whether or not it is still current.
            c.Close();
        }

        /// <summary>
        /// Queues a notice for Tick only while c is still the current client, so notices from a
        /// closed session are discarded.
        /// </summary>
        void Notice(TcpClient c, Action a)
        {
            lock (notices)
            {
                if (client == c)
                    notices.Enqueue(a);
            }
        }

        bool Send(byte type, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // Placeholder for the length, patched once the body size is known.
            w.Write(0);
            w.Write(type);
            body(w);
            w.Flush();
            byte[] data = ms.ToArray();
            // The length excludes the 4-byte prefix itself: a PING is 4 + 1 + 8 = 13 bytes, so 9
            // is written.
            BitConverter.GetBytes(data.Length - 4).CopyTo(data, 0);
            lock (sendLock)
            {
                // No stream means not yet connected or already closed; the message is dropped and
                // false is returned.
                if (stream == null)
                    return false;
                // osec is updated in the same locked section as the write, so its sequence follows
                // the frames' order on the wire.
                if (osec != null)
                    osec.Update(new Octets(data));
                try
                {
                    stream.Write(data, 0, data.Length);
                    return true;
                }
                catch (IOException)
                {
                    // A write failure is reported as false rather than thrown.
                    return false;
                }
            }
        }

        static byte[] Read(NetworkStream s, int n, GNET.Common.Security.Security isec)
        {
            byte[] b = new byte[n];
            // ReadExactly blocks until n bytes arrive and throws EndOfStreamException if the
            // stream ends first.
            s.ReadExactly(b, 0, n);
            if (isec != null)
                isec.Update(new Octets(b));
            return b;
        }

        static void WriteOctets(BinaryWriter w, Octets o)
        {
            // Writes size() and then only the bytes in use, since the buffer may be longer than
            // its content.
            w.Write(o.size());
            w.Write(o.buffer(), 0, o.size());
        }

        static Octets ReadOctets(BinaryReader r)
        {
            // Mirrors WriteOctets: an int count, then that many bytes.
            return new Octets(r.ReadBytes(r.ReadInt32()));
        }

        static void WriteVector(BinaryWriter w, LongVector v)
        {
            // The count comes first, then each id as 8 bytes.
            w.Write(v.Count);
            foreach (long id in v)
                w.Write(id);
        }
    }
}
