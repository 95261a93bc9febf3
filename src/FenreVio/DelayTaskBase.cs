namespace FenreVio
{
    /// <summary>
    /// A task that DelayTaskManager runs once m_delayFrame frames have passed since m_addFrame.
    /// </summary>
    public abstract class DelayTaskBase : IKeyPoolObj
    {
        public int m_id;
        public int m_delayFrame;
        public int m_addFrame;

        /// <summary>
        /// The task's TaskType as its pool key.
        /// </summary>
        public abstract int ObjType { get; }

        public abstract void callDelayMethod();

        public void reset()
        {
        }

        public void destory()
        {
        }
    }
}
