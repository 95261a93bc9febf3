/*
 * Implements the RC4 stream cipher. SetParameter builds the 256-byte permutation from the key and
 * resets both indices. Update XORs each byte of the given Octets in place with the next keystream
 * byte and returns the same object, so the same call encrypts and decrypts. The state advances
 * with every byte, so both ends must process the same byte sequence in order.
 */
using System;

namespace GNET.Common.Security
{
    public sealed class ARCFourSecurity : Security
    {
        internal ARCFourSecurity()
        {
            type = 2;
        }

        public override object Clone()
        {
            ARCFourSecurity copy = new ARCFourSecurity();
            // Clone copies only the permutation table into a new instance.
            System.Array.Copy(perm, 0, copy.perm, 0, 256);
            return copy;
        }

        public override void SetParameter(Octets o)
        {
            // An empty key makes i % klen throw DivideByZeroException.
            int klen = o.size();
            byte j = 0;

            // init permutation
            for (int i = 0; i < 256; ++i)
                perm[i] = (byte)i;

            for (int i = 0; i < 256; ++i)
            {
                // j is a byte, so the additions wrap modulo 256.
                j += perm[i];
                j += o.getByte(i % klen);

                byte temp = perm[i];
                perm[i] = perm[j & 255];
                perm[j & 255] = temp;
            }

            index2 = index1 = 0;
        }

        public override Octets Update(Octets o)
        {
            int len = o.size();
            for (int t = 0; t < len; ++t)
            {
                index2 += perm[++index1 & 255];

                byte temp = perm[index1 & 255];
                perm[index1 & 255] = perm[index2 & 255];
                perm[index2 & 255] = temp;

                byte index = (byte)(perm[index1 & 255]
                        + perm[index2 & 255]);
                o.setByte(t, (byte)(o.getByte(t)
                               ^ perm[index & 255]));
            }
            return o;
        }

        private byte index1;
        private byte index2;
        private byte[] perm = new byte[256];
    }
}
