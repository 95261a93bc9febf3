using System;
using System.Runtime.InteropServices;

namespace GNET.Common
{
    /// <summary>
    /// A byte buffer: buffer() is the backing array, of which the first size() bytes are in use.
    /// </summary>
    public class Octets
    {
        private byte[] buf;
        private int count;

        public Octets()
        {
            buf = new byte[0];
        }

        public Octets(string s)
            : this(System.Text.Encoding.UTF8.GetBytes(s))
        {
        }

        public Octets(byte[] data)
        {
            buf = data;
            count = data.Length;
        }

        public byte[] buffer()
        {
            return buf;
        }

        public int size()
        {
            return count;
        }

        /// <summary>
        /// Copies size bytes from native memory in place of the current contents.
        /// </summary>
        public void replace(IntPtr data, int size)
        {
            if (buf.Length < size)
                buf = new byte[size];
            Marshal.Copy(data, buf, 0, size);
            count = size;
        }

        public byte getByte(int index)
        {
            return buf[index];
        }

        public void setByte(int index, byte value)
        {
            buf[index] = value;
        }

        public override string ToString()
        {
            return System.Text.Encoding.UTF8.GetString(buf, 0, count);
        }
    }
}
