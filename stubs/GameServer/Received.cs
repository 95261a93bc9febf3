// Stand-in for the game server: a game protocol as the server received it.
namespace GameServer
{
    public class Received
    {
        public long[] Targets;
        public long[] Camps;
        public byte[] Data;
    }
}
