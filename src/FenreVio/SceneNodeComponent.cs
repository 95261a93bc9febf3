/*
 * Tracks one entity's place in the scene grid and its shown or hidden state. The requested
 * visibility (SetActive) is kept apart from the applied one, and OnLateUpdate pushes a change to
 * C3DObjectManager only when the two differ, then marks it applied. AddToScene, UpdatePosition and
 * RemoveFromScene reach the grid only while the component is enabled and the grid reports ready. A
 * node marked as target also forwards every move to the grid.
 */
using UnityEngine;

namespace FenreVio
{
    public class SceneNodeComponent
    {
        public SceneNodeComponent(Entity owner)
        {
            m_owner        = owner;
        }

        public bool isActive
        {
            // A disabled node always counts as active; an enabled one is active if either the
            // requested or the applied flag is set.
            get { return (enable ? ( m_activeFlag || m_activeState) : true); }
        }

        public bool activeFlag { get { return (m_activeFlag || (!enable)); } }

        public Entity owner { get { return m_owner; } }

        public int CellIdx { get { return m_cellIndex; } set { m_cellIndex = value; } }

        public bool enable { get { return m_enable; } set { m_enable = value; } }

        public Vector3 Position 
        {
            get
            {
                if( m_owner != null )
                {
                    return m_owner.Position;    
                }
                return Vector3.zero;
            }
        }

        public bool isVisitable { get { return m_owner.m_isVisitable; } }
        public bool isTarget { get { return m_isTarget; } }

        public void SetTarget(bool isTarget)
        {
            m_isTarget = isTarget;
        }

        public void SetActive(bool active)
        {
            m_activeFlag = active;
        }

        public void SetActiveState(bool active)
        {
            m_activeState = active;
        }

        public void OnLateUpdate()
        {
            // Comparing requested with applied state makes ShowObject run once per change rather
            // than every frame.
            if (m_activeFlag != m_activeState)
            {
                C3DObjectManager.Instance.ShowObject(m_owner, m_activeFlag);
                m_activeState = m_activeFlag;
            }
        }

        public void UpdatePosition(Vector3 pos)
        {
            // CellIdx starts at -1, so moves are not forwarded until the index has been set to
            // zero or above.
            if (enable && C3DSceneGrid.instance.isReady && m_cellIndex >= 0)
            {
                C3DSceneGrid.instance.OnSceneNodeMove(this);
            }

            if ( m_isTarget )
            {
                C3DSceneGrid.instance.SetTargetPosition(pos);
            }
        }

        public void RemoveFromScene()
        {
            if (enable && C3DSceneGrid.instance.isReady)
            {
                C3DSceneGrid.instance.RemoveSceneNode(this);
            }
            m_isTarget = false;
        }

        public void AddToScene()
        {
            if (enable && C3DSceneGrid.instance.isReady)
            {
                C3DSceneGrid.instance.AddSceneNode(this);
                // Syncing here stops the next OnLateUpdate from calling ShowObject for a node that
                // was just added.
                m_activeState = m_activeFlag;
            }
        }

        Entity                  m_owner;
        bool                    m_activeFlag = false;
        bool                    m_enable = false;
        bool                    m_activeState = false;
        bool                    m_isTarget = false;
        int                     m_cellIndex = -1;
    }
}
