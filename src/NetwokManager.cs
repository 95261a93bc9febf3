using GNET;
using UnityEngine;

/// <summary>
/// The game's side of the network: opens and closes the game-server connection with the game's
/// callbacks and ticks it each frame.
/// </summary>
public class NetwokManager
{
    public static readonly NetwokManager Instance = new NetwokManager();

    public IGameClient CallBack;

    private Connection conn;

    public void Init()
    {
        conn = Connection.GetInstance();
    }

    public void DeInit()
    {
        conn = null;
        CallBack = null;
    }

    /// <summary>
    /// Starts connecting and logging in; IsEstablished tells when the session is up. The statusd
    /// address is taken but not used.
    /// </summary>
    public bool Open(string ip, ushort port, string user, string password, string statusdIp, ushort statusdPort)
    {
        conn.Open(ip, port, user, password, CallBack);
        return true;
    }

    public void Close()
    {
        conn.Close();
    }

    public void Tick(float dt)
    {
        conn.Tick(dt);
    }

    public bool IsCarrierDataNetwork
    {
        get { return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork; }
    }
}
