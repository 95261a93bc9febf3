namespace FenreVio
{
    public class C3DVehicle : Entity
    {
        public int m_animClusterID;

        public C3DVehicle() { }

        protected override void CloneTo(Entity obj)
        {
            ((C3DVehicle)obj).m_animClusterID = m_animClusterID;
        }

        public override void reset()
        {
            base.reset();
            m_animClusterID = 0;
        }
    }
}
