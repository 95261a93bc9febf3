using System.Collections.Generic;

namespace FenreVio
{
    /// <summary>
    /// Keeps the entities that need a tick every frame and ticks them. The list is walked from the
    /// end, so an entity removed during its own tick does not make another one skip its turn.
    /// </summary>
    public class UpdateObjectManager
    {
        private List<Entity> m_updateList = new List<Entity>();

        protected UpdateObjectManager() { }

        protected void addToUpdateList(Entity e)
        {
            m_updateList.Add(e);
        }

        protected void removeFromUpdateList(Entity e)
        {
            m_updateList.Remove(e);
        }

        protected void clearUpdate()
        {
            m_updateList.Clear();
        }

        [LuaInterface.NoToLua]
        public void OnUpdate(float deltaTime)
        {
            for (int i = m_updateList.Count - 1; i >= 0; i--)
            {
                if (i < m_updateList.Count)
                    m_updateList[i].OnUpdate(deltaTime);
            }
        }

        [LuaInterface.NoToLua]
        public void OnLateUpdate(float deltaTime)
        {
            for (int i = m_updateList.Count - 1; i >= 0; i--)
            {
                if (i < m_updateList.Count)
                    m_updateList[i].OnLateUpdate(deltaTime);
            }
        }
    }
}
