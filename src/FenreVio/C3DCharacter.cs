/*
 * Ties a character entity to its animation parts. After the base creates the object,
 * afterCreateObject hands the cluster id and prefab name to AnimIniter, which either reports its
 * clips ready, after a sync load when created through SyncCreateObject, or starts async loads
 * whose results return through updateForItem and updateForBadResource. OnAnimReady then adds the
 * clips to the Animation, sets up the state machine with the cluster, routes its events to the
 * event manager and marks the entity ready.
 */
using FenreVio.AnimSet;
using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// A character: the player, other players, NPCs, monsters and pets. Once its object exists it
    /// preloads its initial clips (the init set of its animation cluster, from the folder named
    /// after its prefab), then drives the object's Animation through its state machine, whose
    /// play, loop and stop events run the clips' effect and sound events, and plays initedAnimSet.
    /// </summary>
    public class C3DCharacter : Entity
    {
        public int m_animClusterID;
        public string initedAnimSet;

        private AnimStateMachine m_animStateMachine = new AnimStateMachine();
        private AnimEventManager m_animEventManager = new AnimEventManager();
        private AnimIniter m_animIniter = new AnimIniter();
        private AnimSetDisplayerHolder m_animSetHolder = new AnimSetDisplayerHolder();
        /// <summary>
        /// True only while SyncCreateObject runs, so afterCreateObject can choose a synchronous
        /// clip load.
        /// </summary>
        private bool m_syncCreate;

        public C3DCharacter()
        {
            // The event manager is bound to this character once, at construction; reset does not
            // rebind it.
            m_animEventManager.Init(this);
        }

        public AnimStateMachine AnimStateMachine { get { return m_animStateMachine; } }

        internal AnimEventManager AnimEventManager { get { return m_animEventManager; } }

        internal AnimationGetter AnimationGetter { get { return m_animStateMachine.AnimGetter; } }

        public AnimSetDisplayerHolder AnimSetHolder { get { return m_animSetHolder; } }

        public override void SyncCreateObject()
        {
            // The flag is visible only to code run inside the base call and is cleared right after
            // it.
            m_syncCreate = true;
            base.SyncCreateObject();
            m_syncCreate = false;
        }

        protected override void afterCreateObject()
        {
            m_animIniter.Init(m_animClusterID, _prefabName);
            if (m_syncCreate)
                m_animIniter.DoSyncLoad();
            // When nothing is left to load, the character is set up at once; otherwise the loads
            // report back to this entity.
            if (m_animIniter.CheckReady())
                OnAnimReady();
            else
                m_animIniter.DoAsyncLoad(this);
        }

        protected override void updateForItem(AsyncLoadInfo loadInfo)
        {
            AnimationClip ac = loadInfo.asset as AnimationClip;
            // Assets that are not clips go to the base handler.
            if (ac == null)
            {
                base.updateForItem(loadInfo);
                return;
            }
            m_animIniter.OnAnimClipLoaded(ac, loadInfo.m_path);
            // The loader is recycled once the clip has been handed to the initer.
            ResourcesManager.Instance.RecycleLoader(loadInfo);
            // A failed clip makes the same isProcessing check, so both paths end the same way.
            if (isProcessing)
                OnAnimReady();
        }

        /// <summary>
        /// A clip that fails to load is left out; the character starts once nothing is pending.
        /// </summary>
        protected override void updateForBadResource(AsyncLoadInfo loadInfo)
        {
            // Only paths under animRootPath count as clips; other failures are left to the base.
            if (!loadInfo.m_path.StartsWith(AnimationConst.animRootPath))
            {
                base.updateForBadResource(loadInfo);
                return;
            }
            Debug.LogError(string.Format("load anim {0} failed !", loadInfo.m_path));
            ResourcesManager.Instance.RecycleLoader(loadInfo);
            if (isProcessing)
                OnAnimReady();
        }

        private void OnAnimReady()
        {
            Animation anim = m_obj.GetComponentInChildren<Animation>();
            // The clips are added before the state machine is initialized, so it finds them on the
            // Animation.
            m_animIniter.AddAllClipToAnimation(anim);
            m_animStateMachine.Init(_prefabName, AnimDB.GetAnimCluster(m_animClusterID), anim);
            m_animStateMachine.AnimEventHolder = m_animEventManager.OnAnimEvent;
            m_isReady = true;
            // The holder gets its owner only when there is a set to play, and the set starts with
            // a 0.2 fade.
            if (!string.IsNullOrEmpty(initedAnimSet))
            {
                m_animSetHolder.Owner = this;
                m_animSetHolder.PlayAnimSet(initedAnimSet, 0.2f);
            }
        }

        public override void PlayAnimation(string anim, float fadeTime)
        {
            m_animStateMachine.PlayAnimation(anim, fadeTime);
        }

        public override void StopAnimation(string anim)
        {
            m_animStateMachine.StopAnim(anim);
        }

        public override string BuildRealAnimName(string anim)
        {
            return CharacterAnimStringCache.BuildRealAnimName(m_animStateMachine.prefix, anim);
        }

        public override void OnUpdate(float deltaTime)
        {
            // The state machine advances before the event manager in each frame.
            m_animStateMachine.OnUpdate(deltaTime);
            m_animEventManager.OnAnimUpdate(deltaTime);
        }

        public override void OnLateUpdate(float deltaTime)
        {
            base.OnLateUpdate(deltaTime);
            m_animSetHolder.LateTick(deltaTime);
        }

        public virtual void OnFixedUpdate(float deltaTime)
        {
        }

        public override void DestoryObject()
        {
            // Teardown runs from the anim set through the initer to the state machine before the
            // base destroys the object.
            m_animSetHolder.Release();
            m_animIniter.Reset();
            m_animStateMachine.OnOwnerDestory();
            base.DestoryObject();
        }

        protected override void CloneTo(Entity obj)
        {
            // Only the cluster id and initial set are copied; the animation parts are built fresh
            // for each character.
            C3DCharacter c = (C3DCharacter)obj;
            c.m_animClusterID = m_animClusterID;
            c.initedAnimSet = initedAnimSet;
        }

        public override void reset()
        {
            // Clears the character back to defaults so the entity can be reused.
            base.reset();
            m_animStateMachine.reset();
            m_animClusterID = 0;
            initedAnimSet = null;
        }
    }
}
