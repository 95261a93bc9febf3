/*
 * Plays particle effects by id and drives each effect's lifetime from late update. PlayGfx takes a
 * GfxPlayer from the pool or creates one, gives it a new id and calls Init. Init either
 * instantiates the prefab at once or waits on an async load. The player is then registered in both
 * the id dictionary and the update list. StopGfx and OnDisplayerStop only start a fade.
 * OnLateUpdate removes a player and recycles it only once its fade timer has run out, while
 * ClearAll removes and resets every player at once. PlayGfx refuses new effects between the
 * scene-load and load-finished events.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenreVio
{
    public class GfxManager
    {
        /// <summary>
        /// The instance is created lazily on the first read of Instance.
        /// </summary>
        private static GfxManager _instance = null;
        public static GfxManager Instance {
            get {
                if (_instance == null)
                {
                    _instance = new GfxManager();
                }
                return _instance;
            }
        }

        private GfxManager() { }

        /// <summary>
        /// Its ids become dictionary keys through Add, so they must be unique among live players.
        /// </summary>
        private IDAllocer_Int32 m_IDAllocer = new IDAllocer_Int32(1);
        private StackObjPool s_pool = new StackObjPool(50);
        /// <summary>
        /// The dictionary is for lookup by id and the list is for per-frame iteration. Both hold
        /// the same players, and every removal updates both.
        /// </summary>
        private Dictionary<int, GfxPlayer> m_dicQuery = new Dictionary<int, GfxPlayer>();
        private List<GfxPlayer> m_updateList = new List<GfxPlayer>();

        /// <summary>
        /// Only IsFull compares against this ceiling. PlayGfx does not check it.
        /// </summary>
        public int m_ceiling = 100;
        
        public bool IsFull
        {
            get
            {
                return m_updateList.Count >= m_ceiling;
            }
        }

        /// <summary>
        /// The level is passed to FxSetting.ApplyFx on each new effect, and Stop lets particles
        /// fade only when it is above 0.
        /// </summary>
        private int mFxLevel = 2;
        public int fx_level
        {
            get { return mFxLevel; }
            set { mFxLevel = value; }
        }

        [LuaInterface.NoToLuaAttribute]
        public void Setup()
        {
            // Without this subscription sceneLoadingState never changes, and PlayGfx never returns
            // -1.
            GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadScene, OnLoadScene);
            GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadSceneFinished, OnLoadSceneFinished);
        }

        /// <summary>
        /// Holds the player last handed out by PlayGfx. The other methods use locals of the same
        /// name.
        /// </summary>
        private GfxPlayer player;
        private bool sceneLoadingState;
        private void OnLoadScene() 
        {
            sceneLoadingState=true;
        }
        private void OnLoadSceneFinished() 
        {
            sceneLoadingState=false;
        }
        /// <summary>
        /// 播放特效
        /// </summary>
        /// <param name="path">特效路径</param>
        /// <param name="bindTo">绑定到的transform上</param>
        /// <param name="offset">相对位置偏移值</param>
        /// <param name="euler">欧拉角旋转偏移</param>
        /// <param name="scale">缩放比例</param>
        /// <param name="length">特效存活时间，<0代表永久</param>
        /// <param name="isFollow">true:每帧跟随绑定点刷新位置</param>
        /// <param name="inheritRotation">绑定父节点时是否继承其转向</param>
        /// <returns>特效句柄id</returns>
        public int PlayGfx(string path, Transform bindTo, Vector3 offset, Vector3 euler, float scale, float length, bool isFollow, bool inheritRotation)
        {
            if(sceneLoadingState)
            {
                // During scene loading nothing is created and -1 is returned; StopGfx(-1) then
                // finds nothing.
                return -1;
            }
            player = s_pool.alloc() as GfxPlayer;
            if (player == null)
            {
                player = new GfxPlayer();
            }
            // A recycled player still gets a fresh id, so a stale id held by a caller cannot reach
            // the reused object.
            player.id = m_IDAllocer.AllocID();
            player.Init(path, bindTo, offset, euler, scale, length, isFollow, inheritRotation);
            m_dicQuery.Add(player.id, player);
            m_updateList.Add(player);
            return player.id;
        }

        public void StopGfx(int id)
        {
            GfxPlayer player = null;
            if (m_dicQuery.TryGetValue(id, out player))
            {
                // Stopping only begins the fade, and the entry stays registered until OnLateUpdate
                // sees the fade end. An unknown or expired id is ignored.
                player.Stop();
            }
        }

        /// <summary>
        /// 针对绑点进行了stop方法，因为绑点不会消失
        /// </summary>
        /// <param name="gfxID"></param>
        [LuaInterface.NoToLuaAttribute]
        public void OnDisplayerStop(int gfxID)
        {
            GfxPlayer player = null;
            if (m_dicQuery.TryGetValue(gfxID, out player))
            {
                player.OnDisplayerStop();
            }
        }

        [LuaInterface.NoToLuaAttribute]
        public void OnLateUpdate(float deltaTime)
        {
            // The loop walks backwards so that RemoveAt does not shift entries that are still to
            // be visited.
            for (int i = m_updateList.Count - 1; i >= 0; i--)
            {
                GfxPlayer player = m_updateList[i];
                if (player.OnLateUpdate(deltaTime))
                {
                    m_updateList.RemoveAt(i);
                    m_dicQuery.Remove(player.id);
                    s_pool.recycle(player);
                }
            }
        }

        [LuaInterface.NoToLuaAttribute]
        public void ClearAll()
        {
            for (int i = m_updateList.Count - 1; i >= 0; i--)
            {
                GfxPlayer player = m_updateList[i];
                // This skips the fade: every player is reset and recycled at once, whatever its
                // state.
                player.destory();
                m_updateList.RemoveAt(i);
                m_dicQuery.Remove(player.id);
                s_pool.recycle(player);
            }
        }

    }

    /// <summary>
    /// A pooled effect instance. After Init it plays until its time runs out or Stop is called. It
    /// then fades for m_limitLife seconds, after which OnLateUpdate resets it and reports it
    /// finished. reset returns it to the state Init expects.
    /// </summary>
    public class GfxPlayer : IAsyncObject, INoKeyPoolObj
    {
        private GameObject m_obj;
        private Transform m_bindRoot;
        private Vector3 m_offset = Vector3.zero;
        private Vector3 m_RotatEuler = Vector3.zero;
        private float m_scale = 1.0f;
        private float m_suriveTime;
        /// <summary>
        /// m_length keeps the requested length, while m_suriveTime counts down from it.
        /// </summary>
        private float m_length;
        private bool m_isFadeoutting;
        private float m_limitLife;
        private bool m_bInfinite;
        private bool  m_isFollow;
        private bool m_inheritRotation = true;
        public int id;
        private bool m_bScaled = false;
        private ParticleSystem[] _particles=null;
        /// <summary>
        /// At or below 20 FPS, Stop does not stop the particles; the effect just runs its fade
        /// timer.
        /// </summary>
        const float GFX_FADE_FPS = 20.0f;
        const float INFINITE_FADE_TIME = 0.2f;
        public GfxPlayer() { }

        public void Init(string path, Transform bindTo, Vector3 offset, Vector3 euler, float scale, float length, bool isFollow,  bool inheritRotation)
        {
            m_bindRoot = bindTo;
            m_offset = offset;
            m_RotatEuler = euler;
            
            m_length = length;
            m_suriveTime = length;
            // Any length of 0 or less makes the effect infinite, so only Stop ends it.
            m_bInfinite = m_suriveTime <= 0;
            m_isFollow = isFollow;
            m_inheritRotation = inheritRotation;
            // The clamp keeps the division in reset from dividing by zero; a scale of 0 or below
            // becomes 0.0001.
            m_scale = Mathf.Max(scale, 0.0001f);
            
            m_obj = GameObjectPool.Instance.Instantiate(path);
            if (m_obj != null)
            {
                m_isReady = true;
                BindTo();
            }
            else
            {
                // When the pool has no instance, the player waits on an async load. updateForItem
                // or updateForBadResource finishes the job later, and m_obj stays null until then.
                AsyncLoadInfo loadInfo = ResourcesManager.Instance.AsyncLoadGameObject(path, LoadPriority.eLow, AssetBundleSystem.AssetBundleUnloadMode.Early, false);
                WaitforResource(Singleton<AsyncObjectQueue>.instance, loadInfo);
            }
        }

        protected override void updateForItem(AsyncLoadInfo loadInfo)
        {
            m_obj = GameObjectPool.Instance.Instantiate(loadInfo.asset as GameObject);
            m_isReady = true;
            BindTo();
            ResourcesManager.Instance.RecycleLoader(loadInfo);
        }

        protected override void updateForBadResource(AsyncLoadInfo loadInfo)
        {
            Debug.LogError(string.Format("entity {0} created failed !", loadInfo.m_path));
            ResourcesManager.Instance.RecycleLoader(loadInfo);
            // A failed load resets the player, so it stays empty, and it ends after its fade like
            // any other.
            this.destory();
        }

        public bool OnLateUpdate(float deltaTime)
        {
            if (m_isFadeoutting)
            {
                // Worked example: an effect of length 2 stopped with 1.5 s left gets min(0.2 × 2,
                // 1.5) = 0.4 s of fade before it returns true.
                m_limitLife -= deltaTime;
                if (m_limitLife <= 0)
                {
                    destory();
                    return true;
                }
            }
            else if(!m_bInfinite)
            {
                m_suriveTime -= deltaTime;
                if(m_suriveTime<=0)
                {
                    // When time runs out naturally, m_suriveTime is 0 or less, so Stop sets a fade
                    // of 0 or less and the next frame ends the effect. Returning false here keeps
                    // removal for that frame.
                    Stop();
                    return false;
                }
            }
            
            // Unity's bool test on the Transform is false once the bind target is destroyed, so
            // following stops. The effect also does not follow until its load is done.
            if (m_bindRoot && isReady && m_isFollow)
            {
                RefreshBind();
            }

            return false;
        }

        private void BindTo()
        {
            var fx = m_obj.GetComponent<FxSetting>();
            if (fx != null)
            {
                fx.ApplyFx(GfxManager.Instance.fx_level);
            }
            if (m_scale != 1.0f)
            {
                // The particle array is cached so that fadeout and reset work on the same
                // transforms that were scaled.
                _particles=m_obj.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < _particles.Length; ++i)
                {
                    _particles[i].transform.localScale *= m_scale;
                }
                m_bScaled = true;
            }
            if (m_bindRoot != null)
            {
                RefreshBind();
            }
            else
            {
                // With no bind target, the offset is a world position and the euler angles are a
                // world rotation.
                m_obj.transform.position = m_offset;
                m_obj.transform.rotation = Quaternion.Euler(m_RotatEuler);
            }
        }

        private void RefreshBind()
        {
            m_obj.transform.position = m_bindRoot.position;

            if (m_inheritRotation)
            {
                m_obj.transform.rotation = m_bindRoot.rotation;
            }
            // Translate and Rotate default to the object's own space, so the offset and rotation
            // apply after the bind position and optional rotation are copied.
            m_obj.transform.Translate(m_offset);
            m_obj.transform.Rotate(m_RotatEuler);
        }

        public void Stop()
        {
            if(m_obj)
            {
                // Particles are told to stop only when the effect is cut short or is infinite. A
                // natural expiry skips this.
                if(m_bInfinite || m_suriveTime>0)
                {
                    if (CFps.FPS > GFX_FADE_FPS && GfxManager.Instance.fx_level > 0)
                    {
                        fadeout(m_obj.transform);
                    }
                }
            }
            m_isFadeoutting = true;
            // Infinite effects fade for 0.2 s. Timed effects fade for 0.2 × length, capped at the
            // time they had left.
            m_limitLife = m_bInfinite ? INFINITE_FADE_TIME : Mathf.Min(INFINITE_FADE_TIME * m_length, m_suriveTime);
        }

        /// <summary>
        /// 针对绑点进行了stop方法，因为绑点不会消失
        /// </summary>
        public void OnDisplayerStop()
        {
            // Only bound effects respond; an unbound effect ignores this stop.
            if (m_bindRoot != null)
            {
                Stop();
            }
        }

        private void fadeout(Transform t)
        {
            if (_particles == null) 
                _particles = t.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < _particles.Length; ++i)
            {
                _particles[i].Stop();
            }
        }

        public void reset()
        {
            // CancelAllWaitResources runs before any field is cleared.
            this.CancelAllWaitResources();
            if (m_obj)
            {
                if (m_bScaled)
                {
                    for (int i = 0; i < _particles.Length; ++i)
                    {
                        // Dividing by the same m_scale undoes the multiply done in BindTo, so the
                        // pooled GameObject is recycled at its original size.
                        _particles[i].transform.localScale /= m_scale;
                    }
                }
                GameObjectPool.Instance.Recycle(m_obj);
            }
            m_bScaled = false;
            _particles = null;
            m_obj = null;
            m_bindRoot = null;
            m_offset = Vector3.zero;
            m_RotatEuler = Vector3.zero;
            m_scale = 1.0f;
            m_suriveTime = 0.0f;
            m_isFadeoutting = false;
            m_limitLife = 0.0f;
            m_bInfinite = false;
            m_isFollow = false;
            m_inheritRotation = true;
        }

        public void destory()
        {
            this.reset();
        }
    }
}
