namespace FenreVio
{
    /// <summary>
    /// A delayed task that calls a method without arguments.
    /// </summary>
    public class NoParamDelayTask : DelayTaskBase
    {
        public delegate void DelayMethod();

        public DelayMethod m_method;

        public override int ObjType
        {
            get { return (int)TaskType.noparam; }
        }

        public override void callDelayMethod()
        {
            m_method();
        }
    }
}
