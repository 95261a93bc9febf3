namespace GNET
{
    /// <summary>
    /// What the connection asks of the game: its ids and clock, and the callbacks for what the
    /// server sends. OnRecvGameProtocol is called on the network thread, the others from Tick.
    /// </summary>
    public interface IGameClient
    {
        void OnClientOutOfDate();
        void OnServerMaintaining(GNET.Common.Octets info);
        void OnAuthFailed();
        void OnSendGameProtocolTimeout();
        void OnTimeoutClear();
        void OnKickout(int reason);
        void DoReload();
        void OnRecvGameProtocol(GNET.Common.Octets p);
        int GetLocalTime();
        long GetLocalTimeInMicroSec();
        string GetDeviceID();
        int RandomInt();
        GNET.Common.Octets GetClientId();
        GNET.Common.Octets GetExeVer();
        GNET.Common.Octets GetResVer();
    }
}
