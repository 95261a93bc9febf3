using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// A world object known by its logic id. It keeps its place while it has no GameObject; the
    /// GameObject is built from _prefabPath (or the default model of its kind when that path is
    /// empty or fails to load) while its scene node is active, and dropped when it is hidden.
    /// </summary>
    public abstract class Entity : IAsyncObject, IKeyPoolObj
    {
        public long m_logicID;
        public ObjectType m_objType;
        public string _prefabPath;
        public string _prefabName;
        public bool m_isVisitable;

        protected GameObject m_obj;
        protected Vector3 m_position = Vector3.zero;
        protected Quaternion m_rotation = Quaternion.identity;
        private AsyncLoadInfo m_loadInfo;
        private SceneNodeComponent m_sceneNode;

        protected Entity()
        {
            m_sceneNode = new SceneNodeComponent(this);
            m_sceneNode.enable = true;
        }

        public int ObjType { get { return (int)m_objType; } }

        public SceneNodeComponent SceneNode { get { return m_sceneNode; } }

        public GameObject gameObject { get { return m_obj; } }

        public Vector3 Position
        {
            get { return m_obj != null ? m_obj.transform.position : m_position; }
        }

        public Quaternion Rotation
        {
            get { return m_obj != null ? m_obj.transform.rotation : m_rotation; }
        }

        public static bool isChar(ObjectType t)
        {
            return t <= ObjectType.e_Pet;
        }

        public static bool isObj(ObjectType t)
        {
            return t == ObjectType.e_dynamicObj || t == ObjectType.e_DeadBox || t == ObjectType.e_SubObject;
        }

        public static bool isPickup(ObjectType t)
        {
            return t == ObjectType.e_Pickup;
        }

        public static bool isBuild(ObjectType t)
        {
            return t == ObjectType.e_Build || t >= ObjectType.e_Wall;
        }

        public bool isChar()
        {
            return isChar(m_objType);
        }

        /// <summary>
        /// Places the entity in the scene grid; its GameObject is built later by CreateObject.
        /// </summary>
        public virtual void Init(long logicID, ObjectType type, string prefabPath, Vector3 pos, Quaternion rot, bool isVisitable)
        {
            m_logicID = logicID;
            m_objType = type;
            _prefabPath = prefabPath;
            _prefabName = string.IsNullOrEmpty(prefabPath) ? string.Empty : prefabPath.Substring(prefabPath.LastIndexOf('/') + 1);
            m_position = pos;
            m_rotation = rot;
            m_isVisitable = isVisitable;
            m_sceneNode.AddToScene();
        }

        private string realPrefabPath
        {
            get { return string.IsNullOrEmpty(_prefabPath) ? DefaultResources.GetDefaultResPathByObjectType(m_objType) : _prefabPath; }
        }

        /// <summary>
        /// Starts the load through the wait queue, so the object always arrives in a later
        /// frame. Nothing happens while the node is hidden or an object exists or is on its way.
        /// </summary>
        public void CreateObject(LoadPriority priority)
        {
            if (m_obj != null || m_loadInfo != null || !m_sceneNode.isActive)
                return;
            m_loadInfo = ResourcesManager.Instance.AsyncLoadGameObject(realPrefabPath, priority);
            WaitforResource(Singleton<AsyncObjectQueue>.instance, m_loadInfo);
        }

        public virtual void SyncCreateObject()
        {
            if (m_obj != null || !m_sceneNode.isActive)
                return;
            DestoryObject();
            GameObject ori = ResourcesManager.Instance.LoadGameObject(realPrefabPath);
            if (ori == null)
            {
                Debug.LogError(string.Format("entity {0} created failed !", realPrefabPath));
                ori = ResourcesManager.Instance.LoadGameObject(DefaultResources.GetDefaultResPathByObjectType(m_objType));
            }
            if (ori != null)
                OnObjectLoaded(ori);
        }

        protected override void updateForItem(AsyncLoadInfo loadInfo)
        {
            if (loadInfo != m_loadInfo)
                return;
            m_loadInfo = null;
            OnObjectLoaded(loadInfo.asset as GameObject);
            ResourcesManager.Instance.RecycleLoader(loadInfo);
        }

        protected override void updateForBadResource(AsyncLoadInfo loadInfo)
        {
            if (loadInfo != m_loadInfo)
                return;
            m_loadInfo = null;
            Debug.LogError(string.Format("entity {0} created failed !", loadInfo.m_path));
            ResourcesManager.Instance.RecycleLoader(loadInfo);
            string defaultPath = DefaultResources.GetDefaultResPathByObjectType(m_objType);
            if (loadInfo.m_path != defaultPath)
            {
                m_loadInfo = ResourcesManager.Instance.AsyncLoadGameObject(defaultPath, loadInfo.m_loadPriority);
                WaitforResource(Singleton<AsyncObjectQueue>.instance, m_loadInfo);
            }
        }

        private void OnObjectLoaded(GameObject ori)
        {
            m_obj = GameObjectPool.Instance.Instantiate(ori);
            if (m_obj == null)
                return;
            m_obj.transform.position = m_position;
            m_obj.transform.rotation = m_rotation;
            m_isReady = true;
            afterCreateObject();
        }

        /// <summary>
        /// Called once the GameObject exists and stands at the entity's place.
        /// </summary>
        protected virtual void afterCreateObject()
        {
        }

        /// <summary>
        /// Drops the GameObject (or the load on its way) but keeps the entity and its place.
        /// </summary>
        public virtual void DestoryObject()
        {
            CancelAllWaitResources();
            if (m_loadInfo != null)
            {
                ResourcesManager.Instance.RecycleLoader(m_loadInfo);
                m_loadInfo = null;
            }
            if (m_obj != null)
            {
                m_position = m_obj.transform.position;
                m_rotation = m_obj.transform.rotation;
                GameObjectPool.Instance.Recycle(m_obj);
            }
            m_obj = null;
            m_isReady = false;
        }

        /// <summary>
        /// Finds the named child of the GameObject at any depth; the root stands in for an empty
        /// or unknown name. Null while the entity has no GameObject.
        /// </summary>
        public Transform GetMountPoint(string parentName, int tag, bool isLink)
        {
            if (m_obj == null)
                return null;
            Transform mount = string.IsNullOrEmpty(parentName) ? null : FindChild(m_obj.transform, parentName);
            return mount != null ? mount : m_obj.transform;
        }

        private static Transform FindChild(Transform t, string name)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (c.gameObject.name == name)
                    return c;
                c = FindChild(c, name);
                if (c != null)
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Plays an effect at the named mount point (the root for an empty or unknown name).
        /// </summary>
        public int PlayGfx(string path, string mountPt, int tag, Vector3 offset, Vector3 euler, float scale, float duration, bool isFollow, bool inheritRotation)
        {
            return GfxManager.Instance.PlayGfx(path, GetMountPoint(mountPt, tag, false), offset, euler, scale, duration, isFollow, inheritRotation);
        }

        /// <summary>
        /// Plays a sound at the entity for lifetime seconds; a following one moves with its object.
        /// </summary>
        public int PlaySound(string path, float lifetime, bool isFollow, float volume)
        {
            return AudioManager.Instance.Play3DSound(path, Position, volume, isFollow && m_obj != null ? m_obj.transform : null, lifetime);
        }

        /// <summary>
        /// Only characters play clips; for other entities these do nothing.
        /// </summary>
        public virtual void PlayAnimation(string anim, float fadeTime)
        {
        }

        public virtual void StopAnimation(string anim)
        {
        }

        public virtual string BuildRealAnimName(string anim)
        {
            return anim;
        }

        public void SetTarget(bool isTarget)
        {
            m_sceneNode.SetTarget(isTarget);
        }

        public void UpdateSceneNode()
        {
            m_sceneNode.UpdatePosition(Position);
        }

        /// <summary>
        /// Fills the pooled instance (or a new one of the same kind), places it where this entity
        /// stands and starts building its object.
        /// </summary>
        public Entity Clone(Entity obj, long newID)
        {
            if (obj == null)
                obj = (Entity)System.Activator.CreateInstance(GetType());
            obj.Init(newID, m_objType, _prefabPath, Position, Rotation, m_isVisitable);
            CloneTo(obj);
            obj.CreateObject(LoadPriority.eHigh);
            return obj;
        }

        protected virtual void CloneTo(Entity obj)
        {
        }

        public virtual void OnUpdate(float deltaTime)
        {
        }

        public virtual void OnLateUpdate(float deltaTime)
        {
            UpdateSceneNode();
        }

        /// <summary>
        /// Leaves the entity as a new one: no object, out of the scene grid, no id.
        /// </summary>
        public virtual void reset()
        {
            DestoryObject();
            m_sceneNode.RemoveFromScene();
            m_sceneNode.SetActive(false);
            m_sceneNode.SetActiveState(false);
            m_logicID = 0;
            _prefabPath = null;
            _prefabName = null;
            m_isVisitable = false;
            m_position = Vector3.zero;
            m_rotation = Quaternion.identity;
        }

        public void destory()
        {
            reset();
        }
    }
}
