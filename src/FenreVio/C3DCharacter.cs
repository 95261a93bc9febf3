namespace FenreVio
{
    /// <summary>
    /// A character: the player, other players, NPCs, monsters and pets.
    /// </summary>
    public class C3DCharacter : Entity
    {
        public int m_animClusterID;
        public string initedAnimSet;

        public C3DCharacter() { }

        public virtual void OnFixedUpdate(float deltaTime)
        {
        }

        protected override void CloneTo(Entity obj)
        {
            C3DCharacter c = (C3DCharacter)obj;
            c.m_animClusterID = m_animClusterID;
            c.initedAnimSet = initedAnimSet;
        }

        public override void reset()
        {
            base.reset();
            m_animClusterID = 0;
            initedAnimSet = null;
        }
    }
}
