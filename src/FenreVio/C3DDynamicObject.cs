namespace FenreVio
{
    /// <summary>
    /// Dynamic objects, pickups, dead boxes and sub-objects. m_afterCreate is called once, with the
    /// object, when its GameObject first exists, and then released.
    /// </summary>
    public class C3DDynamicObject : Entity
    {
        public LuaInterface.LuaFunction m_afterCreate;

        public C3DDynamicObject() { }

        protected override void afterCreateObject()
        {
            if (m_afterCreate != null)
            {
                LuaInterface.LuaFunction func = m_afterCreate;
                m_afterCreate = null;
                func.Call(this);
                func.Dispose();
            }
        }

        public override void reset()
        {
            base.reset();
            if (m_afterCreate != null)
                m_afterCreate.Dispose();
            m_afterCreate = null;
        }
    }
}
