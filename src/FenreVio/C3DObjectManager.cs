/*
 * Creates, tracks, finds and recycles the scene entities of one game world. These are characters,
 * dynamic objects, buildings, pickups, dead boxes, vehicles, sub-objects and a single cutscene
 * target, each kind held in its own dictionary keyed by logic ID. A factory first asks a shared
 * pool for an instance of the type and builds a new one if the pool gives nothing of the wanted
 * class. It then initialises the entity and either loads its model at once or, while a scene is
 * loading, queues that load. Init hooks the scene-load events that set and clear the loading flag,
 * and the finish event replays the queue. The destroy paths unregister an entity from the update
 * list, the queue and its dictionary before handing it back to the pool. VisiableEntiyListVisiter
 * walks the scene grid's active node set and yields only owners that are ready.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FenreVio
{
    public class C3DObjectManager : UpdateObjectManager
    {
        /// <summary>
        /// Per-kind registries keyed by logic ID. An ID is unique only within one dictionary, so
        /// the same number can name a character and a building at once. Entities are added here
        /// even while their creation is still queued, so lookups find them before their model
        /// exists.
        /// </summary>
        private Dictionary<long, C3DCharacter> m_charData = new Dictionary<long, C3DCharacter>();
        private Dictionary<long, C3DDynamicObject> m_DynamicData = new Dictionary<long, C3DDynamicObject>();
        private Dictionary<long, C3DCampObject> m_BuildingData = new Dictionary<long, C3DCampObject>();
        private Dictionary<long, C3DDynamicObject> m_PickupData = new Dictionary<long, C3DDynamicObject>();
        private Dictionary<long, C3DDynamicObject> m_DeadBoxData = new Dictionary<long, C3DDynamicObject>();
        private Dictionary<long, C3DVehicle> m_vehicleData = new Dictionary<long, C3DVehicle>();
        private Dictionary<long, C3DDynamicObject> m_subObjectData = new Dictionary<long, C3DDynamicObject>();
        private C3DCutsceneTargetObj mCutsceneTartObj = null;
        /// <summary>
        /// Pool indexed by the ObjectType value. Every factory asks it first, and every destroy
        /// path and ClearAll return entities to it.
        /// </summary>
        private ObjArrayPool s_ObjectPool = new ObjArrayPool(17, 50);

        /// <summary>
        /// True from the e_LoadScene event until e_LoadSceneFinished. While it is set, the
        /// factories that check it queue creation in m_CacheData instead of loading models.
        /// </summary>
        private bool m_needCache = false;
        public bool needCache
        {
            get
            {
                return m_needCache;
            }
        }

        /// <summary>
        /// One deferred creation: the entity, whether it joins the update list once created, and
        /// the load priority to create it with.
        /// </summary>
        private struct CreateCacheData
        {
            public Entity owner;
            public bool needBreath;
            public LoadPriority loadPriority;
        }
        /// <summary>
        /// A linked list keeps requests in call order for CreateCache and lets RemoveCache unlink a
        /// found node without shifting the rest.
        /// </summary>
        private LinkedList<CreateCacheData> m_CacheData = new LinkedList<CreateCacheData>();

        private C3DObjectManager() { }
        static private C3DObjectManager _instance = null;
        /// <summary>
        /// Created on first access; the private constructor makes this the only instance.
        /// </summary>
        public static C3DObjectManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new C3DObjectManager();
                }
                return _instance;
            }
        }

        [LuaInterface.NoToLua]
        public void Init()
        {
            // Without Init the loading flag is never set, so every factory creates objects at
            // once.
            GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadScene, new GlobalEventDispatcher.CommonEvent2(this.OnLoadScene));
            GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadSceneFinished, new GlobalEventDispatcher.CommonEvent2(this.OnLoadSceneFinished));
        }

        private void OnLoadScene()
        {
            m_needCache = true;
        }

        private void OnLoadSceneFinished()
        {
            // The flag is cleared before the queue is replayed, so anything created during replay
            // is built directly instead of queued again.
            m_needCache = false;

            CreateCache();
        }

        [LuaInterface.NoToLua]
        //根据实体缓存策略,显示/隐藏实体
        public void ShowObject(Entity entity, bool bShow)
        {
            // While a scene is loading, a show request does nothing at all; it is neither built
            // nor queued.
            if (bShow)
            {
                if (!m_needCache)
                {
                    entity.CreateObject(LoadPriority.eHigh);
                }
            }
            else
            {
                entity.DestoryObject();
            }
        }

        /// <summary>
        /// An ID already in m_charData returns the existing character unchanged, ignoring the new
        /// prefab, position and animation data. The int t is cast to ObjectType and also selects
        /// the pool slot. The as-cast yields null when the pool has nothing or holds another class,
        /// and a fresh object is then built. Only yaw is used, e.g. angleY 90 gives a rotation of
        /// 90 degrees about Y. Characters always join the update list, either now or when the queue
        /// is replayed.
        /// </summary>
        public C3DCharacter CreateCharacter(long logicID, int t, string prefabPath, Vector3 pos, float angleY, bool isVisitable, int animClusterID, string initedAnimSet = null)
        {
            C3DCharacter character = null;
            if (m_charData.TryGetValue(logicID, out character))
                return character;

            ObjectType objType = (ObjectType)t;

            character = s_ObjectPool.alloc((int)objType) as C3DCharacter;
            if (character == null)
            {
                character = new C3DCharacter();
            }
            Quaternion rot = Quaternion.Euler(0, angleY, 0);
            character.Init(logicID, objType, prefabPath, pos, rot, true);
            character.m_animClusterID = animClusterID;
            character.initedAnimSet = initedAnimSet;

            if (m_needCache)
            {
                AddCache(character, true);
            }
            else
            {
                character.CreateObject(LoadPriority.eHigh);
                //update
                addToUpdateList(character);
            }
            m_charData.Add(character.m_logicID, character);
            return character;
        }

        /// <summary>
        /// Same flow as CreateCharacter, except that outside loading it calls SyncCreateObject.
        /// During loading the character is queued and later built by CreateCache through
        /// CreateObject with eHigh, so the synchronous path is not used then.
        /// </summary>
        public C3DCharacter SyncCreateCharacter(long logicID, int t, string prefabPath, Vector3 pos, float angleY, bool isVisitable, int animClusterID, string initedAnimSet = null)
        {
            C3DCharacter character = null;
            if (m_charData.TryGetValue(logicID, out character))
                return character;

            ObjectType objType = (ObjectType)t;

            character = s_ObjectPool.alloc((int)objType) as C3DCharacter;
            if (character == null)
            {
                character = new C3DCharacter();
            }
            Quaternion rot = Quaternion.Euler(0, angleY, 0);
            character.Init(logicID, objType, prefabPath, pos, rot, true);
            character.m_animClusterID = animClusterID;
            character.initedAnimSet = initedAnimSet;

            if (m_needCache)
            {
                AddCache(character, true);
            }
            else
            {
                character.SyncCreateObject();
                //update
                addToUpdateList(character);
            }
            m_charData.Add(character.m_logicID, character);
            return character;
        }

        public C3DDynamicObject CreateDynamicObject(long logicID, int t, string prefabPath, Vector3 pos, float angleY, bool isVisitable, LuaInterface.LuaFunction afterCreate = null)
        {
            ObjectType objType = (ObjectType)t;

            C3DDynamicObject dynObj = null;
            // A duplicate ID is logged as an error, with both the new and the existing type and
            // prefab, and the existing object is returned.
            if (m_DynamicData.TryGetValue(logicID, out dynObj))
            {
                if (dynObj == null)
                {
                    UnityEngine.Debug.LogError(string.Format("sameKey id:{0} add :{1} {2}\t ori : null", logicID, objType, prefabPath));
                }
                else
                {
                    UnityEngine.Debug.LogError(string.Format("sameKey id:{0} add :{1} {2}\t ori : {3} {4}", logicID, objType, prefabPath, dynObj.m_objType, dynObj._prefabPath));
                }
                return dynObj;
            }
            // Dynamic objects load at eNormal and, with needBreath false, never join the update
            // list.
            dynObj = CreateObject<C3DDynamicObject>(logicID, objType, prefabPath, pos, angleY, LoadPriority.eNormal, false, isVisitable);

            if (dynObj != null)
            {
                // afterCreate is stored after CreateObject has already been called or queued.
                dynObj.m_afterCreate = afterCreate;
                m_DynamicData.Add(dynObj.m_logicID, dynObj);
            } 
            return dynObj;
        }

        public C3DCampObject CreateBuilding(long logicID, string prefabPath, Vector3 pos, float angleY, bool isVisitable, string name)
        {
            C3DCampObject building = null;
            if (m_BuildingData.TryGetValue(logicID, out building))
            {
                UnityEngine.Debug.LogError(string.Format("building {0} already exist. new:{1} old:{2}", logicID, prefabPath, building == null ? "null" : building._prefabPath));
                return building;
            }

            // Buildings load at eHigh (or are queued) and are not added to the update list.
            building = s_ObjectPool.alloc((int)ObjectType.e_Build) as C3DCampObject;
            if (building == null)
                building = new C3DCampObject();

            Quaternion rot = Quaternion.Euler(0, angleY, 0);
            building.Init(logicID, ObjectType.e_Build, prefabPath, pos, rot, isVisitable);
            building.CampObjName = name;

            if (m_needCache)
            {
                AddCache(building, false);
            }
            else
            {
                building.CreateObject(LoadPriority.eHigh);
            }
            m_BuildingData.Add(building.m_logicID, building);
            return building;
        }

        /// <summary>
        /// Wraps a GameObject that already exists instead of loading a prefab. The record gets an
        /// empty prefab path and the object's own transform. An existing ID reuses its record and
        /// only attaches the new GameObject. This path ignores the loading flag.
        /// </summary>
        public C3DCampObject AddBuilding(long logicID, GameObject obj, bool isVisitable)
        {
            C3DCampObject building = null;
            if (m_BuildingData.ContainsKey(logicID))
            {
               building = m_BuildingData[logicID];
            }
            else
            {
                building = s_ObjectPool.alloc((int)ObjectType.e_Build) as C3DCampObject;
                if (building == null)
                    building = new C3DCampObject();

                // Position and rotation are read from obj, so a null obj throws here for a new ID.
                building.Init(logicID, ObjectType.e_Build, string.Empty, obj.transform.position, obj.transform.rotation, isVisitable);

                m_BuildingData.Add(logicID, building);
            }
			
            building.SetGameObject(obj);
            return building;
        }

        /// <summary>
        /// If the ID already exists, the existing object is returned and nothing is created.
        /// </summary>
        public C3DDynamicObject CreatePickupObj(long logicID, string prefabPath, Vector3 pos, float angleY, bool isVisitable)
        {
            C3DDynamicObject produceObj = null;
            if (m_PickupData.TryGetValue(logicID, out produceObj))
                return produceObj;
            // Pickups take the shared path at eNormal with no update-list entry.
            produceObj = CreateObject<C3DDynamicObject>(logicID, ObjectType.e_Pickup, prefabPath, pos, angleY, LoadPriority.eNormal, false, isVisitable);
            if (produceObj != null)
            {
                m_PickupData.Add(produceObj.m_logicID, produceObj);
            }
            return produceObj;
        }

        public C3DDynamicObject CreateDeadBox(long logicID, string prefabPath, Vector3 pos, float angleY, bool isVisitable)
        {
            C3DDynamicObject deadboxObj = null;
            if (m_DeadBoxData.TryGetValue(logicID, out deadboxObj))
                return deadboxObj;
            // Dead boxes follow the same eNormal path with no update-list entry as pickups.
            deadboxObj = CreateObject<C3DDynamicObject>(logicID, ObjectType.e_DeadBox, prefabPath, pos, angleY, LoadPriority.eNormal, false, isVisitable);
            if (deadboxObj != null)
            {
                m_DeadBoxData.Add(deadboxObj.m_logicID, deadboxObj);
            }
            return deadboxObj;
        }

        /// <summary>
        /// Only one cutscene target is tracked. A new call destroys and recycles the previous one
        /// first. It is always created at once, even while a scene is loading.
        /// </summary>
        public C3DCutsceneTargetObj CreateCutsceneTarget(long logicID, Vector3 pos, float angleY, bool isVisitable, string name)
        {
            // The previous target is destroyed and recycled before the field is overwritten, so it
            // is never orphaned.
            DestoryCutsceneObj();
            mCutsceneTartObj = s_ObjectPool.alloc((int)ObjectType.e_CutsceneTarget) as C3DCutsceneTargetObj;
            if (null == mCutsceneTartObj)
                mCutsceneTartObj = new C3DCutsceneTargetObj();

            Quaternion rot = Quaternion.Euler(0, angleY, 0);
            mCutsceneTartObj.Init(logicID, ObjectType.e_CutsceneTarget, string.Empty, pos, rot, isVisitable);
            mCutsceneTartObj.CreateObject(LoadPriority.eHigh);
            addToUpdateList(mCutsceneTartObj);
         
            return mCutsceneTartObj;
        }

        /// <summary>
        /// No duplicate lookup is done, so a logicID already in m_vehicleData makes the final Add
        /// throw. That happens after the vehicle was set up and possibly created. initCB runs once
        /// with the initialised vehicle before creation or queueing, and is disposed right after.
        /// </summary>
        public C3DVehicle CreateVehicle(long logicID, string prefabPath, Vector3 pos, float angleY, LuaInterface.LuaFunction initCB, int animClusterID, bool enableRunBack = false)
        {
            C3DVehicle vehicle = s_ObjectPool.alloc((int)ObjectType.e_Vehicle) as C3DVehicle;
            if (vehicle == null)
            {
                vehicle = new C3DVehicle();
            }
            Quaternion rot = Quaternion.Euler(0, angleY, 0);
            vehicle.Init(logicID, ObjectType.e_Vehicle, prefabPath, pos, rot, true);
            vehicle.m_animClusterID = animClusterID;
            if (initCB != null)
            {
                initCB.Call(vehicle);
                initCB.Dispose();
            }

            if (m_needCache)
            {
                AddCache(vehicle, true);
            }
            else
            {
                vehicle.CreateObject(LoadPriority.eHigh);
                //update
                addToUpdateList(vehicle);
            }
            m_vehicleData.Add(vehicle.m_logicID, vehicle);
            return vehicle;
        }

        //创建子物体
        //子物体只能是静态模型
        //没有缓存，没有mesh合并
        public C3DDynamicObject CreateSubObject(long logicID, string prefabPath, Vector3 pos, float angleY)
        {
            // The ?? falls back to a new instance when the pool has none or returns another class.
            // Sub-objects ignore the loading flag and never join the update list.
            C3DDynamicObject subObj = (s_ObjectPool.alloc((int)ObjectType.e_SubObject) as C3DDynamicObject) ?? new C3DDynamicObject();
            Quaternion rot = Quaternion.Euler(0, angleY, 0);
            subObj.Init(logicID, ObjectType.e_SubObject, prefabPath, pos, rot, false);
            subObj.CreateObject(LoadPriority.eHigh);
            m_subObjectData.Add(subObj.m_logicID, subObj);

            return subObj;
        }

        /// <summary>
        /// The shared factory for the generic dynamic kinds. loadPriority is stored in the queue
        /// entry, so a deferred object is later built with the same priority, e.g. eNormal for
        /// pickups. needBreath decides whether it joins the update list, now or on replay. The
        /// caller registers the result.
        /// </summary>
        private T CreateObject<T>(long logicID, ObjectType ot, string prefabPath, Vector3 pos, float angleY, LoadPriority loadPriority, bool needBreath = false, bool isVisitable = true) where T : Entity, new()
        {
            T obj = s_ObjectPool.alloc((int)ot) as T;
            if (obj == null)
            {
                obj = new T();
            }

            Quaternion rot = Quaternion.Euler(0, angleY, 0);
            obj.Init(logicID, ot, prefabPath, pos, rot, isVisitable);
            if (m_needCache)
            {
                AddCache(obj, needBreath, loadPriority);
            }
            else
            {
                obj.CreateObject(loadPriority);
                if (needBreath)
                {
                    addToUpdateList(obj);
                }
            }

            return obj;
        }

        [LuaInterface.NoToLua]
        internal C3DBinder CreateBinder(string prefabPath, int customData)
        {
            // Binders get ID 0, the origin and no rotation, and are put in no dictionary or update
            // list. The caller owns them, and DestoryObj(Entity) matches no branch for e_Binder,
            // so it only drops the queue entry and recycles.
            C3DBinder obj = s_ObjectPool.alloc((int)ObjectType.e_Binder) as C3DBinder;
            if (obj == null)
            {
                obj = new C3DBinder();
            }

            Quaternion rot = Quaternion.identity;
            obj.Init(0, ObjectType.e_Binder, prefabPath, Vector3.zero, rot, false);
            obj._prefabPath = prefabPath;
            obj.m_customData = customData;
            if (m_needCache)
            {
                AddCache(obj, false);
            }
            else
            {
                obj.CreateObject(LoadPriority.eHigh);
            }

            return obj;
        }

        public Entity Clone(long newID, Entity src, bool needBreath)
        {
            // A pooled instance (or null) is handed to src.Clone, which returns the object
            // actually used. A null result is returned before anything is registered.
            Entity newObj = s_ObjectPool.alloc(src.ObjType) as Entity;
            newObj = src.Clone(newObj, newID);
            if (newObj == null)
                return null;
            // The registry is chosen by the clone's type. Cutscene targets and binders match no
            // branch and stay unregistered. Add throws if newID already exists in the chosen
            // dictionary.
            var objType = newObj.m_objType;
            if (newObj.isChar())
            {
                m_charData.Add(newObj.m_logicID, newObj as C3DCharacter);
            }
            else if (objType == ObjectType.e_dynamicObj)
            {
                m_DynamicData.Add(newObj.m_logicID, newObj as C3DDynamicObject);
            }
            else if (objType == ObjectType.e_DeadBox)
            {
                m_DeadBoxData.Add(newObj.m_logicID, newObj as C3DDynamicObject);
            }
            else if (objType == ObjectType.e_Build)
            {
                m_BuildingData.Add(newObj.m_logicID, newObj as C3DCampObject);
            }
            else if (objType == ObjectType.e_Pickup)
            {
                m_PickupData.Add(newObj.m_logicID, newObj as C3DDynamicObject);
            }
            else if (objType == ObjectType.e_Vehicle)
            {
                m_vehicleData.Add(newObj.m_logicID, newObj as C3DVehicle);
            }
            else if (objType == ObjectType.e_SubObject)
            {
                m_subObjectData.Add(newObj.m_logicID, newObj as C3DDynamicObject);
            }
            // A clone is never queued; needBreath only decides update-list membership, regardless
            // of the loading flag.
            if (needBreath)
            {
                addToUpdateList(newObj);
            }
            return newObj;
        }

        public C3DCharacter GetChar(long id)
        {
            // The main player's character is answered first, even if it is absent from m_charData.
            // MainPlayerController.Instance.GetChar() must not return null here, or this throws.
            if (id == MainPlayerController.Instance.GetChar().m_logicID)
            {
                return MainPlayerController.Instance.GetChar();
            }

            C3DCharacter character = null;
            if (m_charData.TryGetValue(id, out character))
                return character;

            return null;
        }

        public C3DDynamicObject GetObj(long id)
        {
            C3DDynamicObject dynobj = null;
            if (m_DynamicData.TryGetValue(id, out dynobj))
                return dynobj;

            return null;
        }

        public C3DCampObject GetBuilding(long id)
        {
            if (m_BuildingData.ContainsKey(id))
            {
                return m_BuildingData[id];
            }

            return null;
        }

        public C3DDynamicObject GetDeadBox(long id)
        {
            C3DDynamicObject deadboxobj = null;
            if (m_DeadBoxData.TryGetValue(id, out deadboxobj))
                return deadboxobj;

            return null;
        }

        public C3DVehicle GetVehicle(long id)
        {
            C3DVehicle vehicle = null;
            if (m_vehicleData.TryGetValue(id, out vehicle))
                return vehicle;

            return null;
        }

        /// <summary>
        /// Null when no target exists or after it was destroyed or cleared.
        /// </summary>
        public C3DCutsceneTargetObj GetCutsceneTarget()
        {
            return mCutsceneTartObj;
        }

        public C3DDynamicObject GetPickupObj(long id)
        {
            C3DDynamicObject pickupobj = null;
            if (m_PickupData.TryGetValue(id, out pickupobj))
                return pickupobj;

            return null;
        }

        public C3DDynamicObject GetSubObj(long id)
        {
            C3DDynamicObject subObject;
            if (m_subObjectData.TryGetValue(id, out subObject))
                return subObject;
            return null;
        }

        private void CreateCache()
        {
            // Replays requests in insertion order. Each entity's scene node is added to the scene
            // before its model is created with the stored priority, and entities flagged
            // needBreath then join the update list.
            var ie = m_CacheData.GetEnumerator();
            while (ie.MoveNext())
            {
                ie.Current.owner.SceneNode.AddToScene();
                ie.Current.owner.CreateObject(ie.Current.loadPriority);
                if (ie.Current.needBreath)
                {
                    addToUpdateList(ie.Current.owner);
                }                
            }
            // Disposed by hand because the enumerator is used directly rather than through
            // foreach.
            ie.Dispose();
        }

        /// <summary>
        /// A deferred object is later created with the priority given here; callers that pass none
        /// create theirs at once with eHigh.
        /// </summary>
        protected void AddCache(Entity owner, bool needBreath, LoadPriority loadPriority = LoadPriority.eHigh)
        {
            // The struct is copied into the list node, so later changes to data do not reach the
            // queue.
            CreateCacheData data = new CreateCacheData();
            data.owner = owner;
            data.needBreath = needBreath;            
            data.loadPriority = loadPriority;
            m_CacheData.AddLast(data);
        }

        /// <summary>
        /// Drops a destroyed entity's deferred creation, so CreateCache does not build it.
        /// </summary>
        private void RemoveCache(Entity owner)
        {
            // A linear search that removes only the first match. The factories queue an entity at
            // most once per creation, so one removal is enough.
            for (LinkedListNode<CreateCacheData> node = m_CacheData.First; node != null; node = node.Next)
            {
                if (node.Value.owner == owner)
                {
                    m_CacheData.Remove(node);
                    return;
                }
            }
        }

        /// <summary>
        /// Unregisters the entity by its own type and recycles it. A recycled cutscene target is
        /// no longer tracked.
        /// </summary>
        public void DestoryObj(Entity obj)
        {
            if (obj == null)
                return;

            // Update and queue entries are dropped first, so a recycled object is neither ticked
            // nor built by a later CreateCache.
            removeFromUpdateList(obj);
            RemoveCache(obj);

            ObjectType objType = obj.m_objType;
            // isChar is tested first, so every character type is handled here before the plain
            // type comparisons.
            if (obj.isChar())
            {
                m_charData.Remove(obj.m_logicID);
            }
            else if (objType == ObjectType.e_dynamicObj)
            {
                m_DynamicData.Remove(obj.m_logicID);
            }
            else if (objType == ObjectType.e_DeadBox)
            {
                m_DeadBoxData.Remove(obj.m_logicID);
            }
            else if (objType == ObjectType.e_Build)
            {
                m_BuildingData.Remove(obj.m_logicID);
            }
            else if (objType == ObjectType.e_Pickup)
            {
                m_PickupData.Remove(obj.m_logicID);
            }
            else if (objType == ObjectType.e_Vehicle)
            {
                m_vehicleData.Remove(obj.m_logicID);
            }
            else if (objType == ObjectType.e_CutsceneTarget)
            {
                //不用destory
                if (obj == mCutsceneTartObj)
                    mCutsceneTartObj = null;
            }
            else if (objType == ObjectType.e_SubObject)
            {
                m_subObjectData.Remove(obj.m_logicID);
            }
            // Types matching no branch, such as binders, are still recycled.
            s_ObjectPool.recycle(obj);
        }

        /// <summary>
        /// Destroys by ID and type code. The cutscene branch ignores the ID and destroys whichever
        /// target is tracked, and a null target is ignored by DestoryObj. A binder or unknown code
        /// does nothing.
        /// </summary>
        public void DestoryObj(long id, int t)
        {
            ObjectType objType = (ObjectType)t;

            if (Entity.isChar(objType))
            {
                DestoryEntity(id, m_charData);
            }
            else if (objType == ObjectType.e_dynamicObj)
            {
                DestoryEntity(id, m_DynamicData);
            }
            else if (objType == ObjectType.e_Build)
            {
                DestoryEntity(id, m_BuildingData);
            }
            else if (objType == ObjectType.e_Pickup)
            {
                DestoryEntity(id, m_PickupData);
            }
            else if (objType == ObjectType.e_DeadBox)
            {
                DestoryEntity(id, m_DeadBoxData);
            }
            else if (objType == ObjectType.e_Vehicle)
            {
                DestoryEntity(id, m_vehicleData);
            }
            else if (objType == ObjectType.e_CutsceneTarget)
            {
                DestoryObj(mCutsceneTartObj);
            }
            else if (objType == ObjectType.e_SubObject)
            {
                DestoryEntity(id, m_subObjectData);
            }
        }

        /// <summary>
        /// An ID missing from data is a no-op. Otherwise the entity leaves the dictionary, the
        /// update list and the queue before being recycled.
        /// </summary>
        private void DestoryEntity<T>(long id, Dictionary<long, T> data) where T : Entity, new()
        {
            T obj = null;
            if (!data.TryGetValue(id, out obj))
                return;
            data.Remove(id);
            removeFromUpdateList(obj);
            RemoveCache(obj);
            s_ObjectPool.recycle(obj);
        }

        /// <summary>
        /// Same steps as DestoryEntity, applied to the building registry.
        /// </summary>
        public void DestroyBuildingObj(long id)
        {
            Entity obj = null;
            if (m_BuildingData.ContainsKey(id))
            {
                obj = m_BuildingData[id];
                m_BuildingData.Remove(id);
            }
            else
            {
                return;
            }

            removeFromUpdateList(obj);
            RemoveCache(obj);
            s_ObjectPool.recycle(obj);
        }

        public void DestoryPickupObj(long id)
        {
            Entity obj = null;
            if (m_PickupData.ContainsKey(id))
            {
                obj = m_PickupData[id];
                m_PickupData.Remove(id);
            }
            else
            {
                return;
            }

            removeFromUpdateList(obj);
            RemoveCache(obj);
            s_ObjectPool.recycle(obj);
        }

        public void DestoryDeadBox(long id)
        {
            Entity deadboxObj = null;
            if (m_DeadBoxData.ContainsKey(id))
            {
                deadboxObj = m_DeadBoxData[id];
                m_DeadBoxData.Remove(id);
            }
            else
            {
                return;
            }

            removeFromUpdateList(deadboxObj);
            RemoveCache(deadboxObj);
            s_ObjectPool.recycle(deadboxObj);
        }

        /// <summary>
        /// The field is cleared, so a second call does nothing.
        /// </summary>
        public void DestoryCutsceneObj()
        {
            if (mCutsceneTartObj == null)
                return;

            // The model is destroyed explicitly before recycling. No queue entry needs removing
            // because CreateCutsceneTarget never queues.
            mCutsceneTartObj.DestoryObject();

            removeFromUpdateList(mCutsceneTartObj);
            s_ObjectPool.recycle(mCutsceneTartObj);
            mCutsceneTartObj = null;
        }

        /// <summary>
        /// Update registrations and pending cache entries are dropped before objects go back to the
        /// pool. This stops a later CreateCache from creating pooled objects. mCutsceneTartObj is
        /// recycled and cleared.
        /// </summary>
        public void ClearAll()
        {
            //清UpdateObjectManager
            clearUpdate();

            //清自己DICT
            m_CacheData.Clear();

            // Each dictionary is recycled in full and then cleared. Clearing after the loop avoids
            // changing the dictionary while foreach enumerates it. m_needCache is left as it was.
            foreach (var val in m_charData)
		        s_ObjectPool.recycle(val.Value);
            m_charData.Clear();

            foreach (var val in m_DynamicData)
		        s_ObjectPool.recycle(val.Value);
            m_DynamicData.Clear();

            foreach (var val in m_BuildingData)
		        s_ObjectPool.recycle(val.Value);
            m_BuildingData.Clear();

            foreach (var val in m_PickupData)
                s_ObjectPool.recycle(val.Value);
            m_PickupData.Clear();

            foreach (var val in m_DeadBoxData)
                s_ObjectPool.recycle(val.Value);
            m_DeadBoxData.Clear();

            foreach (var val in m_vehicleData)
                s_ObjectPool.recycle(val.Value);
            m_vehicleData.Clear();

            // The target is recycled without DestoryObject, unlike DestoryCutsceneObj.
            if (mCutsceneTartObj != null)
               s_ObjectPool.recycle(mCutsceneTartObj);
            mCutsceneTartObj = null;

            foreach (var val in m_subObjectData)
                s_ObjectPool.recycle(val.Value);
            m_subObjectData.Clear();
        }
    }

    /// <summary>
    /// A cursor over C3DSceneGrid's active scene node set that skips nodes whose owner is not yet
    /// ready.
    /// </summary>
    public class VisiableEntiyListVisiter
    {
        /// <summary>
        /// A mutable struct enumerator kept in a field, so MoveNext advances this stored copy in
        /// place. MoveToHead must assign it before the first MoveNext.
        /// </summary>
        private HashSet<SceneNodeComponent>.Enumerator m_e;

        public VisiableEntiyListVisiter()
        {            
        }

        public void MoveToHead()
        {
            // Restarts from the set's current contents. If the set changes after this, the next
            // MoveNext throws InvalidOperationException.
            m_e = C3DSceneGrid.instance.m_activeSceneNodeList.GetEnumerator();
        }

        public bool MoveNext()
        {
            // Not-ready owners are stepped over. For example, with three active nodes of which
            // only the second is ready, the first call returns true on the second and the next
            // call returns false.
            while(m_e.MoveNext())
            {
                if (m_e.Current.owner.isReady)
                    return true;
            }
            return false;
        }

        public int Count
        {
            get
            {
                // Counts every active node, ready or not, so it can exceed the number MoveNext
                // yields.
                return C3DSceneGrid.instance.m_activeSceneNodeList.Count;
            }
        }

        public Entity Current
        {
            get
            {
                // Valid only after MoveNext has returned true.
                return m_e.Current.owner;
            }
        }
    }
}
