/*
 * Connects the network layer to Lua in both directions. Received protocol buffers come in through
 * the static AddProtocol and wait until Tick passes each one to the Lua function
 * DeserializeAndProcessCommand. Init runs the Lua function InitNetwork, reads connection settings
 * from the Lua table NetConnectionInfo and opens the connection through NetwokManager; LoginServer
 * opens it with values passed in instead. The send methods turn colon-separated role and camp ids
 * into LongVectors and pass the bytes to GNET.Connection.
 */
using UnityEngine;
using GNET;
using System.Collections.Generic;

public class CGameSession
{
    #region new code
    public System.UInt16 Port;
    public System.UInt16 StatusdPort;
    /// <summary>
    /// Two lists form a double buffer. AddProtocol appends to NewPrtcList, and Tick swaps the lists
    /// under sessionLock, then reads the filled one outside the lock, so adding buffers does not
    /// wait while Lua runs.
    /// </summary>
    public static LinkedList<GNET.Common.Octets> NewPrtcList = new LinkedList<GNET.Common.Octets>();
    public static LinkedList<GNET.Common.Octets> ProcPrtcList = new LinkedList<GNET.Common.Octets>();
    private static object sessionLock = new object();
    public static int count = 0;
    #endregion
    public string IP = System.String.Empty;
    public string StatusdIp = System.String.Empty;
    public string UserName = System.String.Empty;
    public string Password = System.String.Empty;
    public string RegionName = System.String.Empty;
    public string ServerName = System.String.Empty;

    public GNET.GameClientNet CallBack = new GameClientNet();
    public CGameSession()
    {
    }

    public static void AddProtocol(GNET.Common.Octets data)
    {
        lock (sessionLock)
        {
            NewPrtcList.AddLast(data);
            count++;
        }
    }

    private LuaInterface.LuaFunction func;
    public void Tick(float deltaTime)
    {
        // Count is read without the lock as a quick check; a buffer added just after the check is
        // picked up on a later Tick.
        if (NewPrtcList.Count > 0)
        {
            LinkedList<GNET.Common.Octets> tmp = null;
            lock (sessionLock)
            {
                // After the swap, tmp and ProcPrtcList both point to the filled list, and the
                // emptied list becomes NewPrtcList. tmp is not cleared after delivery; it is
                // cleared when it is swapped back in.
                tmp = NewPrtcList;
                NewPrtcList = ProcPrtcList;
                ProcPrtcList = tmp;
                NewPrtcList.Clear();
            }
            var first = tmp.First;
            while (first != null)
            {
                var cur = first;
                // Next is read before the Lua call, so the walk does not depend on what the node
                // looks like after Lua has run.
                first = first.Next;
                if (func == null)
                {
                    // The Lua function is looked up once and kept in func. Each buffer is passed
                    // as nil followed by its bytes and size.
                    func = LuaClient.Instance.Lua.GetFunction("DeserializeAndProcessCommand", true);
                    func.BeginPCall();
                    func.PushObject(null);
                    func.PushByteBuffer(cur.Value.buffer(), cur.Value.size());
                    func.PCall();
                    func.EndPCall();
                }
                else
                {
                    func.BeginPCall();
                    func.PushObject(null);
                    func.PushByteBuffer(cur.Value.buffer(), cur.Value.size());
                    func.PCall();
                    func.EndPCall();
                }
            }
        }
    }
    public bool Init()
    {
        LuaInterface.LuaState lua = LuaClient.Instance.Lua;
        LuaInterface.LuaFunction func = lua.GetFunction("InitNetwork", true);
        func.Call();
        LuaInterface.LuaTable table = lua.GetTable("NetConnectionInfo", true);
        this.IP = table["ip"] as string;
        // Lua numbers arrive as double, so they are cast through double to UInt16.
        this.Port = (System.UInt16)(double)table["port"];
        this.StatusdIp = table["statusdIP"] as string;
        this.StatusdPort = (System.UInt16)(double)table["statusdPort"];
        this.UserName = table["username"] as string;
        this.Password = table["password"] as string;
        System.Console.WriteLine(" ip = " + IP);
        System.Console.WriteLine(" port = " + Port);
        System.Console.WriteLine(" username = " + UserName);
        // A non-empty password is logged only as asterisks.
        System.Console.WriteLine(" password = " + (System.String.IsNullOrEmpty(Password) ? "" : "******"));
        System.Console.WriteLine(" statusd ip = " + StatusdIp);
        System.Console.WriteLine(" statusd port = " + StatusdPort);
        NetwokManager.Instance.CallBack = CallBack;
        NetwokManager.Instance.Open(IP, Port, UserName, Password, StatusdIp, StatusdPort);
        // Returns true whatever Open does.
        return true;
    }

    //连接游戏服务器
    public bool LoginServer(string ip, System.UInt16 port, string userName, string password, string statusIP, System.UInt16 statusPort)
    {
        NetwokManager.Instance.CallBack = CallBack;
        NetwokManager.Instance.Open(ip, port, userName, password, statusIP, statusPort);
        return true;
    }

    public void SendGameProtocol(string msg, string roles, string camp)
    {
        GNET.Common.Octets oct = new GNET.Common.Octets(msg);
        GNET.Common.LongVector target = new GNET.Common.LongVector();
        if (!System.String.IsNullOrEmpty(roles))
        {
            // Roles and camps are colon-separated numbers, so "1001:1002" becomes [1001, 1002]. A
            // null or empty string gives an empty list. A non-numeric or empty segment, as in
            // "1::2", makes long.Parse throw a FormatException.
            string[] roleArray = roles.Split(':');
            for (int i = 0; i < roleArray.Length; i++)
            {
                target.Add(long.Parse(roleArray[i]));
            }
        }
        GNET.Common.LongVector campVector = new GNET.Common.LongVector();
        if (!System.String.IsNullOrEmpty(camp))
        {
            string[] campArray = camp.Split(':');
            for (int i = 0; i < campArray.Length; i++)
            {
                campVector.Add(long.Parse(campArray[i]));
            }
        }
        GNET.Connection.GetInstance().SendGameProtocol(oct, target, campVector);
    }

    /// <summary>
    /// Shared by both pointer-based senders, which overwrite its contents with replace on each
    /// call.
    /// </summary>
    GNET.Common.Octets octets = new GNET.Common.Octets();
    GNET.Common.LongVector vec = new GNET.Common.LongVector();
    //发送游戏协议
    public void SendGameProtocolByPtr(System.IntPtr msg, int size)
    {
        GNET.Common.LongVector targets = new GNET.Common.LongVector();
        octets.replace(msg, size);
        targets.Clear();

        // The same empty vector is passed as both the role list and the camp list.
        GNET.Connection.GetInstance().SendGameProtocol(octets, targets, targets);
    }
    public void SendGameProtocolByPtr2(System.IntPtr msg, int size,string roles,string camp)
    {
        octets.replace(msg, size);
        GNET.Common.LongVector target = new GNET.Common.LongVector();
        if (!System.String.IsNullOrEmpty(roles))
        {
            string[] roleArray = roles.Split(':');
            for (int i = 0; i < roleArray.Length; i++)
            {
                target.Add(long.Parse(roleArray[i]));
            }
        }
        GNET.Common.LongVector campVector = new GNET.Common.LongVector();
        if (!System.String.IsNullOrEmpty(camp))
        {
            string[] campArray = camp.Split(':');
            for (int i = 0; i < campArray.Length; i++)
            {
                campVector.Add(long.Parse(campArray[i]));
            }
        }
        GNET.Connection.GetInstance().SendGameProtocol(octets, target, campVector);
    }


    //连接是否已经建立
    public bool IsConnected()
    {
        return GNET.Connection.GetInstance().IsEstablished();
    }
    public void Close()
    {
        NetwokManager.Instance.Close();
    }

}
