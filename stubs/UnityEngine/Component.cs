// Stand-in for UnityEngine.Component: a part attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal virtual Component CloneComponent()
        {
            Component c = (Component)MemberwiseCopy();
            c.ResetClone();
            return c;
        }

        internal virtual void ResetClone()
        {
        }

        internal override Object Clone(Transform parent)
        {
            GameObject copy = (GameObject)m_gameObject.Clone(parent);
            int index = m_gameObject.m_components.IndexOf(this);
            return copy.m_components[index];
        }

        internal override void DestroyNow()
        {
            if (m_destroyed)
                return;
            m_gameObject.m_components.Remove(this);
            m_destroyed = true;
        }
    }
}
