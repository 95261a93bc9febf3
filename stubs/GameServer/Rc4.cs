// Stand-in for the game server's stream cipher: RC4 keyed by the session key.
namespace GameServer
{
    public class Rc4
    {
        readonly byte[] s = new byte[256];
        int i, j;

        public Rc4(byte[] key)
        {
            for (int k = 0; k < 256; k++)
                s[k] = (byte)k;
            for (int k = 0, m = 0; k < 256; k++)
            {
                m = (m + s[k] + key[k % key.Length]) & 255;
                Swap(k, m);
            }
        }

        public void Apply(byte[] data)
        {
            for (int k = 0; k < data.Length; k++)
            {
                i = (i + 1) & 255;
                j = (j + s[i]) & 255;
                Swap(i, j);
                data[k] ^= s[(s[i] + s[j]) & 255];
            }
        }

        void Swap(int a, int b)
        {
            byte t = s[a];
            s[a] = s[b];
            s[b] = t;
        }
    }
}
