using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// A building, built from a prefab or wrapping a GameObject already in the scene. A wrapped
    /// object stays out of the scene grid, so it is never hidden.
    /// </summary>
    public class C3DCampObject : Entity
    {
        public string CampObjName;

        public C3DCampObject() { }

        protected override void afterCreateObject()
        {
            if (!string.IsNullOrEmpty(CampObjName))
                m_obj.name = CampObjName;
        }

        public void SetGameObject(GameObject obj)
        {
            if (m_obj != obj)
                DestoryObject();
            SceneNode.RemoveFromScene();
            SceneNode.enable = false;
            m_obj = obj;
            m_isReady = true;
        }

        protected override void CloneTo(Entity obj)
        {
            ((C3DCampObject)obj).CampObjName = CampObjName;
        }

        public override void reset()
        {
            base.reset();
            SceneNode.enable = true;
            CampObjName = null;
        }
    }
}
