// Stand-in for tolua#'s LuaFunction: every call runs protected, and a Lua error comes back as a
// LuaException.
namespace LuaInterface
{
    public class LuaFunction : LuaBaseRef
    {
        int m_top = -1;

        internal LuaFunction(LuaState state, int reference) : base(state, reference)
        {
        }

        public void BeginPCall()
        {
            m_top = state.BeginCall(reference);
        }

        public void PushObject(object o)
        {
            state.PushVariant(state.L, o);
        }

        public void PushByteBuffer(byte[] buffer, int size)
        {
            byte[] bytes = buffer;
            if (size != buffer.Length)
            {
                bytes = new byte[size];
                System.Array.Copy(buffer, bytes, size);
            }
            state.L.PushBuffer(bytes);
        }

        public void PCall()
        {
            state.PCall(m_top);
        }

        public void EndPCall()
        {
            if (m_top >= 0)
                state.L.SetTop(m_top);
            m_top = -1;
        }

        public void Call()
        {
            BeginPCall();
            PCall();
            EndPCall();
        }

        public void Call<T1>(T1 arg1)
        {
            BeginPCall();
            PushObject(arg1);
            PCall();
            EndPCall();
        }

        public void Call<T1, T2>(T1 arg1, T2 arg2)
        {
            BeginPCall();
            PushObject(arg1);
            PushObject(arg2);
            PCall();
            EndPCall();
        }
    }
}
