// Stand-in for UnityEngine.GameObject: a named object in the hierarchy holding components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();

        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_dontDestroyOnLoad;
        bool m_activeSelf = true;
        bool m_activeInHierarchy = true;
        Transform m_transform;

        /// <summary>
        /// Any int is stored here. Unity reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when it is set to a tag that is not
        /// defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            s_all.Add(this);
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            m_activeSelf = value;
            UpdateActiveInHierarchy();
        }

        internal void UpdateActiveInHierarchy()
        {
            Transform parent = m_transform.parent;
            bool active = m_activeSelf && (parent == null || parent.gameObject.m_activeInHierarchy);
            if (active != m_activeInHierarchy)
            {
                m_activeInHierarchy = active;
                foreach (Component c in m_components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null)
                        b.OnActiveChanged();
                }
            }
            foreach (Transform child in m_transform.m_children.ToArray())
                child.gameObject.UpdateActiveInHierarchy();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null)
                b.OnAdded();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
                if (c is T)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !m_activeInHierarchy)
                return;
            foreach (Component c in m_components)
                if (c is T)
                    list.Add((T)(object)c);
            foreach (Transform child in m_transform.m_children)
                child.gameObject.CollectInChildren(list, includeInactive);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in s_all)
            {
                if (!go.m_activeInHierarchy)
                    continue;
                if (name.IndexOf('/') < 0)
                {
                    if (go.name == name)
                        return go;
                }
                else if (go.transform.parent == null)
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (path.Substring(0, slash) == go.name)
                    {
                        Transform t = go.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.m_activeInHierarchy)
                            return t.gameObject;
                    }
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws a
            // UnityException.
            foreach (GameObject go in s_all)
                if (go.m_activeInHierarchy && go.tag == tag)
                    return go;
            return null;
        }

        internal override Object Clone(Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(parent, map, name + "(Clone)");
            foreach (Object o in map.Values)
            {
                Component c = o as Component;
                if (c != null && !(c is Transform))
                    Remap(c, map);
            }
            copy.WakeTree();
            return copy;
        }

        GameObject CloneTree(Transform parent, Dictionary<Object, Object> map, string newName)
        {
            GameObject copy = new GameObject(newName);
            map[this] = copy;
            map[m_transform] = copy.m_transform;
            copy.layer = layer;
            copy.tag = tag;
            copy.m_activeSelf = m_activeSelf;
            copy.m_transform.m_localPosition = m_transform.m_localPosition;
            copy.m_transform.m_localRotation = m_transform.m_localRotation;
            copy.m_transform.m_localScale = m_transform.m_localScale;
            if (parent != null)
            {
                copy.m_transform.m_parent = parent;
                parent.m_children.Add(copy.m_transform);
            }
            copy.m_activeInHierarchy = m_activeSelf && (parent == null || parent.gameObject.m_activeInHierarchy);
            foreach (Component c in m_components)
            {
                if (c is Transform)
                    continue;
                Component cc = c.CloneComponent();
                cc.m_gameObject = copy;
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in m_transform.m_children)
                child.gameObject.CloneTree(copy.m_transform, map, child.gameObject.name);
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                // Only fields whose own type is an Object are remapped to the copies. References
                // held in arrays, lists or nested plain objects keep pointing at the originals,
                // unlike Unity, which also remaps references inside serialized collections.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Object).IsAssignableFrom(f.FieldType))
                        continue;
                    Object v = (Object)f.GetValue(c);
                    Object mapped;
                    if (!ReferenceEquals(v, null) && map.TryGetValue(v, out mapped))
                        f.SetValue(c, mapped);
                }
            }
        }

        void WakeTree()
        {
            foreach (Component c in m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null)
                    b.OnAdded();
            }
            foreach (Transform child in m_transform.m_children.ToArray())
                child.gameObject.WakeTree();
        }

        internal override void DestroyNow()
        {
            if (m_destroyed)
                return;
            foreach (Transform child in m_transform.m_children.ToArray())
                child.gameObject.DestroyNow();
            for (int i = m_components.Count - 1; i > 0; i--)
                m_components[i].DestroyNow();
            m_transform.m_destroyed = true;
            if (m_transform.m_parent != null)
                m_transform.m_parent.m_children.Remove(m_transform);
            m_destroyed = true;
            s_all.Remove(this);
        }
    }
}
