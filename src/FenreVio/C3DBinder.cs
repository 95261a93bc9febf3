namespace FenreVio
{
    /// <summary>
    /// A model bound to nothing in the scene grid, carrying one number for its creator.
    /// </summary>
    internal class C3DBinder : Entity
    {
        public int m_customData;

        public C3DBinder() { }

        public override void reset()
        {
            base.reset();
            m_customData = 0;
        }
    }
}
