/*
 * Receives network-layer callbacks and turns them into GameEntry actions: reconnects with a code,
 * maintenance, auth failure, kick-out and reload. Incoming game protocols are queued through
 * CGameSession. It also supplies the client's identity, version strings, Unix time and a random
 * number source to the network layer.
 */
using System;

namespace GNET
{
    public class GameClientNet : IGameClient
    {

        System.DateTime _epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        System.Random _rand_pool = new System.Random();

        /// <summary>
        /// 客户端版本号过低，需要更新
        /// </summary>
        public void OnClientOutOfDate()
        {
            GameEntry.Instance.ConnectServer(3);
        }

        /// <summary>
        /// 服务器维护通知
        /// </summary>
        /// <param name="info"></param>
        public void OnServerMaintaining(GNET.Common.Octets info)
        {
            string msg_str = info.ToString();
            GameEntry.Instance.MaintainServer(5, msg_str);
        }

        public void OnAuthFailed()
        {
            GameEntry.Instance.authFail();
        }

        /// <summary>
        /// c/s通信超时
        /// </summary>
        public void OnSendGameProtocolTimeout()
        {
            GameEntry.Instance.ConnectServer(2);
        }

        /// <summary>
        /// 被Game Server清除
        /// </summary>
        public void OnTimeoutClear()
        {
            GameEntry.Instance.ConnectServer(4);
        }

        /// <summary>
        /// 被强制下线
        /// </summary>
        public void OnKickout(int reason)
        {
            GameEntry.Instance.KickoutPlayer(reason);
        }

        /// <summary>
        /// 服务器请求客户端Reload
        /// </summary>
        public void DoReload()
        {
            GameEntry.Instance.ReloadScene();
        }

        /// <summary>
        /// 收到游戏协议(用于客户端主线处理逻辑的协议)
        /// </summary>
        public void OnRecvGameProtocol(GNET.Common.Octets lua_prot)
        {
            // The protocol is only queued here; handling happens wherever CGameSession drains its
            // queue.
            CGameSession.AddProtocol(lua_prot);
        }

        public int GetLocalTime()
        {
            // This is whole seconds since the Unix epoch in UTC, cast to int.
            return (int)(System.DateTime.UtcNow - _epoch).TotalSeconds;
        }

        public long GetLocalTimeInMicroSec()
        {
            // The millisecond count is scaled by 1000, so the last three digits are always zero;
            // for example, 1500 ms gives 1,500,000.
            long msec = (long)(System.DateTime.UtcNow - _epoch).TotalMilliseconds;
            return msec * 1000;
        }

        public string GetDeviceID()
        {
            return GameEntry.Instance.deviceID;
        }

        public int RandomInt()
        {
            // Random.Next returns a non-negative int below int.MaxValue.
            return _rand_pool.Next();
        }

        public GNET.Common.Octets GetClientId()
        {
            return new GNET.Common.Octets(GameEntry.Instance.clientId);
        }

        public GNET.Common.Octets GetExeVer()
        {
            return new GNET.Common.Octets(GameEntry.Instance.programVer);
        }

        public GNET.Common.Octets GetResVer()
        {
            return new GNET.Common.Octets(GameEntry.Instance.resBase);
        }

    }
}
