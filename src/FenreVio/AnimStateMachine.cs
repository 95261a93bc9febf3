/*
 * Drives a Unity legacy Animation component for one character and tracks at most one clip in each
 * of three channels: whole body, upper body and lower body. ToState picks a state clip from the
 * character state, stand state and the fighting, lean, running and turn flags. PlayAnimation lays
 * action clips over the state clips on a higher layer. Both paths resolve names through
 * GetRealAnim and end in pushAnim, which fades out the channel's previous clip and returns its
 * proxy to a static pool. Init must run before playback, and with no component every playback call
 * returns early. OnUpdate must run every frame to retire finished clips, fall back to the state
 * clip and clear fade-outs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace FenreVio
{
    public class AnimStateMachine
    {
        /// <summary>
        /// Signature of the listener held in AnimEventHolder. speed is the AnimationState speed for
        /// play and loop events, and 1 for stop events.
        /// </summary>
        internal delegate void OnAnimEvent( AnimEvent evt, string anim, float speed );

        /// <summary>
        /// The value indexes m_currentAnim, so e_body must stay 0 and e_low last. The array is
        /// sized e_low+1, and the loops treat index 0 as body and indexes 1 and up as overlays.
        /// </summary>
        enum AnimType
        {
            e_body,
            e_up,
            e_low,
        }
        
        Animation m_animPlayer;
        AnimationGetter m_animGetter = new AnimationGetter();

        int m_WeaponAnimGroup;          //武器资源动作组
        CharStates m_currentState;      //状态
        CharStandState m_standState;    //站立状态
        TURN_DIR m_turnDir;
        bool m_isFighting;              //战斗
        /// <summary>
        /// Starts true, so a fresh machine sent to e_moving picks the run clips until this is
        /// cleared.
        /// </summary>
        bool m_isRuning = true;
		
        /// <summary>
        /// Bookkeeping for one clip that occupies a channel. Instances come from s_animPool and go
        /// back to it when their clip is replaced or retired.
        /// </summary>
        class AnimStateProxy : INoKeyPoolObj
        {
			public float m_rate = 0;
			
            public AnimType animType;
            /// <summary>
            /// Seconds left before the clip counts as finished: clip length divided by its rate,
            /// counted down by OnUpdate.
            /// </summary>
            public float suriveTime;
            public float fadeTime;
            public bool isLooping;
            /// <summary>
            /// Set only by PlayStateAnim. OnUpdate never retires a body clip marked this way, and
            /// StopAnim refuses to stop it.
            /// </summary>
            public bool isState;
            public string name;

            public AnimStateProxy() { }

            public void reset()
            {
                name = null;
                suriveTime = 0;
                fadeTime = 0;
                isState = false;
                isLooping = false;
            }
            public void destory() { }
        }
     
        /// <summary>
        /// One slot per AnimType. Null means nothing is tracked on that channel.
        /// </summary>
        AnimStateProxy[] m_currentAnim = new AnimStateProxy[(int)AnimType.e_low+1];
        /// <summary>
        /// Names of clips blending toward zero weight. OnUpdate disables and resets each one once
        /// its weight reaches 0.
        /// </summary>
        List<string> m_fadeoutAnims = new List<string>();

        /// <summary>
        /// Static, so every machine shares one pool of proxies.
        /// </summary>
        static StackObjPool s_animPool = new StackObjPool(100);

        /// <summary>
        /// walkAnimRate and runAnimRate become the playback speed of the walking and running state
        /// clips chosen in PlayStateAnim.
        /// </summary>
        public float walkAnimRate = 1;
        public float runAnimRate = 1;
        public float prowl_RateParam = 1;       //潜行时动作慢放
        public string prefix = string.Empty;
        public float BASE_SPEED_RUN = 4;
        public float BASE_SPEED_WALK = 2;

        public AnimStateMachine()
        {
            IsLeanOn = false;
        }

        internal AnimationGetter AnimGetter
        {
            get
            {
                return m_animGetter;
            }
        }
        internal AnimationCluster AnimCluster
        {
            get
            {
                return m_animGetter.m_animCluster;
            }
        }
        /// <summary>
        /// Clears the component's default clip so nothing plays before the first state. It then
        /// hands the cluster, prefix and player to the getter, which attaches the cached clips the
        /// cluster lists. A null anim leaves the machine silent.
        /// </summary>
        internal void Init(string prefixName, AnimationCluster animCluster, Animation anim)
        {
            m_animPlayer = null;
            if (anim != null)
            {
                m_animPlayer = anim;
                m_animPlayer.clip = null;
            }
            prefix = prefixName;
            m_animGetter.Init(animCluster, prefix, m_animPlayer);
        }

        public int WeaponAnimGroup
        {
            set
            {
                // Clamps to at least 1, so 0 or -3 becomes 1.
                m_WeaponAnimGroup = Mathf.Max(value, 1);
            }	
            get 
            {
                return m_WeaponAnimGroup;
            }
        }
        public bool isFighting
        {
            set { m_isFighting = value; }
            get { return m_isFighting; }
        }
		
        public bool IsLeanOn{get; set;}
        public CharStandState StandState
        {
            get { return m_standState; }
            set { m_standState = value; }
        }
        public TURN_DIR TurnDir
        {
            set { m_turnDir = value; }
            get { return m_turnDir; }
        }

        public bool isRuning 
        { 
            set 
            {
                m_isRuning = value; 
            } 
            get { return m_isRuning; }
        }
        /// <summary>
        /// Re-picks the moving clip after the run, stand-state or turn flags change. If the chosen
        /// name is already the body clip, PlayStateAnim(string) returns early, so a new rate alone
        /// does not change the playing speed.
        /// </summary>
        public void RefreshMoveAnim()
        {
            if (m_currentState == CharStates.e_moving)
            {
                ToState(m_currentState);
            }
        }
        /// <summary>
        /// 人物状态切换，同时配套的播放动作. 包括人物站立，站立战斗，人物死亡等功能。
        /// </summary>
        /// <param name="eState"></param>
        public void ToState(CharStates eState)
        {
            // The state is stored even with no player, so later fallbacks in OnUpdate and StopAnim
            // use it.
            m_currentState = eState;

            if (m_animPlayer == null)
            {
                return;
            }
			
            PlayStateAnim(eState);
        }
		
        /// <summary>
        /// Records the state without playing anything. The next fallback to the state clip uses it.
        /// </summary>
        public void SetState(CharStates eState)
        {
            m_currentState = eState;
        }
		
        /// <summary>
        /// Replaces an exact zero with 0.001, so (0, 5) stores walk 0.001 and run 5. Negative
        /// values pass through unchanged.
        /// </summary>
        public void SetBaseSpeed(float walk_speed, float run_speed)
        {
	        if (walk_speed == 0)
	        {
	            walk_speed = 0.001f;
	        }
	        if (run_speed == 0)
	        {
	            run_speed = 0.001f;
	        }
	        BASE_SPEED_WALK = walk_speed;
	        BASE_SPEED_RUN = run_speed;
        }
        public void SetSpeed(float speed, bool isRun)
        {
        }

        private void updateAnimStateSpeed(string animName, float new_speed)
        {
	        if (m_animPlayer == null)
	        {
	            return ;
	        }
	        AnimationState state = m_animPlayer[animName];
	        state.speed = new_speed;
        }

        /// <summary>
        /// Falls back to a new proxy when the pool yields nothing or an object of another type,
        /// since the as cast then gives null.
        /// </summary>
        private static AnimStateProxy alloc()
        {
            AnimStateProxy asp = s_animPool.alloc() as AnimStateProxy;
            if (asp == null)
            {
                asp = new AnimStateProxy();
            }
            return asp;
        }

        /// <summary>
        /// Reads the channel from the last two characters. "_u"/"_U" selects upper body and
        /// "_l"/"_L" lower body. Anything else, such as "jump_up" ending in "up", selects whole
        /// body. The name needs at least two characters, or indexing throws.
        /// </summary>
        AnimType getAnimType(string anim)
        {
            AnimType type = AnimType.e_body;
            char one = anim[anim.Length - 2];
            if (one == '_')
            {
                char two = anim[anim.Length - 1];
                if (two == 'u' || two == 'U')
                {
                    type = AnimType.e_up;
                }	
                else if (two == 'l' || two == 'L')
                {
                    type = AnimType.e_low;
                }
            }
			
            return type;
        }
		
        /// <summary>
        /// Plays an action clip on layer 2, above the layer-0 state clips, in the channel its
        /// suffix names. The lifetime is trimmed by 0.1 s before scaling: a 2.1 s clip at rate 2
        /// lives (2.1 - 0.1) / 2 = 1.0 s. OnUpdate then starts its 0.1 s fade-out that much before
        /// the clip's end.
        /// </summary>
        public void PlayAnimation(string anim, float fadeTime, float rate=1.0f)
        {
            if (m_animPlayer == null)
            {
                return;
            }

			string realAnim = GetRealAnim(anim);
			if(realAnim == null)
				return;
			anim = realAnim;
            if (m_animPlayer.IsPlaying(anim))			//如果正在播放，重放
            {
                // Stop rewinds the clip. Removing the name from m_fadeoutAnims keeps OnUpdate from
                // disabling the clip while it plays again.
                m_animPlayer.Stop(anim);

                m_fadeoutAnims.Remove(anim);
            }

            AnimType type = getAnimType(anim);

            AnimStateProxy asp = alloc();
			
            AnimationClip clip = m_animPlayer.GetClip(anim);
            AnimationState state = m_animPlayer[anim];
            state.speed = rate;
            state.layer = 2;                        //上身动作层次
            state.blendMode = AnimDB.GetBlendMode(anim);
            asp.animType = type;
            asp.name = anim;
            asp.fadeTime = fadeTime;
            asp.suriveTime = (clip.length - 0.1f) / rate;
            // Looping overlays never time out in OnUpdate. They stay until StopAnim or another
            // clip on the same channel replaces them.
            asp.isLooping = clip.wrapMode == WrapMode.Loop;

            pushAnim(asp);
        }

        /// <summary>
        /// Fades out the channel's previous clip over the new clip's fadeTime and recycles its
        /// proxy. It then enables the new clip and blends it up to full weight. Blend changes only
        /// the named clip, so clips on other channels keep playing.
        /// </summary>
        void pushAnim(AnimStateProxy asp)
        {
            //top anim
            int type = (int)asp.animType;

            AnimStateProxy topAsp = m_currentAnim[type];
            if (topAsp != null)
            {
                LimitLive(topAsp, asp.fadeTime);
                s_animPool.recycle(topAsp);
            }
            m_currentAnim[type] = asp;
            AnimationState state = m_animPlayer[asp.name];
            state.enabled = true;
            m_animPlayer.Blend(asp.name, 1f, asp.fadeTime);
            FireAnimEvent(AnimEvent.e_PlayAnim, asp.name, state.speed);
        }
		
        /// <summary>
        /// Plays a state clip in the body channel on layer 0, with a fixed 0.2 s cross-fade.
        /// </summary>
        public void PlayStateAnim(string anim,float animRate = 1f)
        {
            if (m_animPlayer == null)
            {
                return;
            }
            string realAnim = GetRealAnim(anim);
            if (realAnim == null)
                return;
            anim = realAnim;
            if (m_animPlayer.IsPlaying(anim))			//如果正在播放，重放
            {
                // A repeat request for the clip already in the body slot is ignored. Repeated
                // ToState calls therefore do not restart a running idle or run loop.
                AnimStateProxy old = m_currentAnim[(int)(AnimType.e_body)];
                if (old != null && old.name == anim)     //重复踢出
                {
                    return;
                }
                else
                {
                    m_animPlayer.Stop(anim);
                    m_fadeoutAnims.Remove(anim);
                }
            }

            AnimationClip clip = m_animPlayer.GetClip(anim);
            AnimStateProxy asp = alloc();
            AnimationState state = m_animPlayer[anim];
            state.speed = animRate;
            state.layer = 0;                        //膝盖以下所有层次，避免join state
            state.blendMode = AnimDB.GetBlendMode(anim);
            asp.animType = AnimType.e_body;
            asp.name = anim;
            asp.fadeTime = 0.2f;
            // The full clip length is used, with no trim: a 1.2 s clip at rate 0.6 lasts 2 s,
            // which is also the interval between loop events.
            asp.suriveTime = clip.length / animRate;
            asp.isLooping = clip.wrapMode  == WrapMode.Loop;
            asp.isState = true;
			
            pushAnim(asp);
        }

		/// <summary>
		/// Maps the state to a StateAnimNames entry, then builds the prefixed,
		/// weapon-group-specific clip name. States other than standing still, moving and death
		/// return without playing, but ToState has already recorded them.
		/// </summary>
		private void PlayStateAnim(CharStates eState)
		{
			StateAnimNames stateNames;
			float playSpeed = 1;
			if (CharStates.e_standStill == eState)
			{
				if (m_standState == CharStandState.e_standing)
				{
					stateNames = m_isFighting ? StateAnimNames.combat_idle : StateAnimNames.idle;
				}
				else if (m_standState == CharStandState.e_ride)
				{
					stateNames = StateAnimNames.ride_idle;
				}
				else
				{
					if (IsLeanOn)
						stateNames = StateAnimNames.blindage_idle;
					else
						stateNames = (StateAnimNames)m_standState; 
				}
			}	
			else if (eState == CharStates.e_moving)
			{
				if (m_isRuning)
                {
                    playSpeed = runAnimRate;
                    // While running mounted, a turn direction picks the riding turn clips.
                    if (m_standState == CharStandState.e_ride && m_turnDir == TURN_DIR.left)
                    {
                        stateNames = StateAnimNames.rideTurnLeft;
                    }
                    else if (m_standState == CharStandState.e_ride && m_turnDir == TURN_DIR.right)
                    {
                        stateNames = StateAnimNames.rideTurnRight;
                    }
                    else
                    {
                        stateNames = StateAnimNames.run;
                        if (m_standState == CharStandState.e_supine)
                        {
                            stateNames = StateAnimNames.supineMoveFast;
                        }
                        else if (m_standState == CharStandState.e_prone)
                        {
                            stateNames = StateAnimNames.proneMoveFast;
                        }
                        else if (m_standState == CharStandState.e_ride)
                        {
                            stateNames = StateAnimNames.rideRun;
                        }
                        else if (m_standState == CharStandState.e_prowl)
                        {
							// Prowling uses the walk rate and the prowl clip even while running.
							playSpeed = walkAnimRate;
							stateNames = StateAnimNames.prowlWalk;
                        }
                    }
				}
				else
				{
					stateNames = StateAnimNames.walk;
					if (m_standState == CharStandState.e_supine)
					{
						stateNames = StateAnimNames.supineMove;
					}
					else if (m_standState == CharStandState.e_prone)
					{
						stateNames = StateAnimNames.proneMove;
					}
					else if (m_standState == CharStandState.e_ride)
					{
						stateNames = StateAnimNames.rideWalk;
					}
					else if (m_standState == CharStandState.e_prowl)
					{
						stateNames = StateAnimNames.prowlWalk;
					}

					// Every walking variant, including prowl, plays at walkAnimRate. Death clips
					// keep speed 1.
					playSpeed = walkAnimRate;
				}
			}
			else if (CharStates.e_death == eState)
			{
				stateNames = StateAnimNames.die;
				if (m_standState == CharStandState.e_prone)
				{
					stateNames = StateAnimNames.proneDie;
				}
				else if (m_standState == CharStandState.e_supine)
				{
					stateNames = StateAnimNames.supineDie;
				}
				else if (m_standState == CharStandState.e_ride)
				{
					stateNames = StateAnimNames.rideDie;
				}
			}
			else
			{
				return;
			}
			
			string animName = CharacterAnimStringCache.BuildRealAnimName(prefix, AnimDB.GetAnimName(stateNames, m_WeaponAnimGroup));
			PlayStateAnim(animName, playSpeed);
		}

        /// <summary>
        /// Keeps the name if the component already has that clip. Otherwise it asks the getter,
        /// which may attach the clip from the cache, load it, or answer with a default clip name or
        /// null. Callers have already checked that m_animPlayer is not null.
        /// </summary>
        private string GetRealAnim(string anim)
        {
            AnimationClip clip = m_animPlayer.GetClip(anim);
            if (clip == null)
            {
                return m_animGetter.GetAnimation(anim);
            }

            return anim;
        }
		
        /// <summary>
        /// Searches the overlay channels first and clears a match at once. A state body clip is
        /// never stopped here. A non-state body clip is replaced by replaying the current state,
        /// which fades it out over pushAnim's 0.2 s and ignores fadeout. A name found in no slot is
        /// only faded or stopped.
        /// </summary>
        public void StopAnim(string anim, float fadeout = 0)
        {
            if (m_animPlayer == null || !m_animPlayer.IsPlaying(anim))
            {
                return;
            }
            for (int i = 1; i < m_currentAnim.Length; ++i)
            {
                if (m_currentAnim[i] == null)
                {
                    continue;
                }
                if (m_currentAnim[i].name == anim)
                {
                    LimitLive(m_currentAnim[i], fadeout);
                    s_animPool.recycle(m_currentAnim[i]);
                    m_currentAnim[i] = null;
                    return;
                }
            }
            //body
            AnimStateProxy asp = m_currentAnim[0];
            if (asp == null)
            {
                Debug.LogError("StopAnim,body null,"+anim);
                return;
            }
            if (asp.name == anim)
            {
                if (asp.isState)
                {
                    return;
                }
				
                PlayStateAnim(m_currentState);		
            }
            else
            {
                LimitLive(anim, fadeout);
            }            
        }
        /// <summary>
        /// Order matters: finished fade-outs are cleaned up first, then the body countdown runs,
        /// then the overlay countdowns.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            if (m_animPlayer == null)
            {
                return;
            }
            // Walks backwards so that RemoveAt does not shift entries that are still to be
            // visited.
            for (int i = m_fadeoutAnims.Count-1; i >= 0; --i)
            {
                AnimationState anim = m_animPlayer[m_fadeoutAnims[i]];
                if (anim != null && anim.weight <= 0)
                {
                    anim.enabled = false;
                    m_fadeoutAnims.RemoveAt(i);
                    // Restores default speed, layer, time and blend mode, so the next play of this
                    // name starts clean.
                    resetAnimState(anim);
                }
            }

            AnimStateProxy asp = m_currentAnim[0];
            if (asp != null)
            {
                asp.suriveTime -= deltaTime;
                if (asp.suriveTime <= 0)
                {
                    // Re-arms the countdown to one cycle at the current speed and fires
                    // e_AnimLoop. A 1 s clip at speed 0.5 reports every 2 s. A non-looping state
                    // clip stays in the slot once its time has run out.
                    if (asp.isLooping)
                    {
                        AnimationState animState = m_animPlayer[asp.name];
                        asp.suriveTime = (animState.length / animState.speed);
                        FireAnimEvent(AnimEvent.e_AnimLoop, asp.name, animState.speed);
                    }
                    else if (!asp.isState)
                    {
                        // A finished action clip on the body channel fades out over 0.1 s, and the
                        // clip for m_currentState takes the slot.
                        LimitLive(asp, 0.1f);
                        s_animPool.recycle(asp);
                        m_currentAnim[0] = null;
                        PlayStateAnim(m_currentState);
                    }
                }
                
            }

            // Only non-looping overlays count down here.
            for (int i = 1; i < m_currentAnim.Length; ++i)
            {
                if (m_currentAnim[i] == null)
                {
                    continue;
                }
                if (!m_currentAnim[i].isLooping)
                {
                    m_currentAnim[i].suriveTime -= deltaTime;
                    if (m_currentAnim[i].suriveTime <= 0)
                    {
                        LimitLive(m_currentAnim[i], 0.1f);

                        s_animPool.recycle(m_currentAnim[i]);
                        m_currentAnim[i] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Fires e_AnimStop, then fades the clip to zero weight and queues it for cleanup in
        /// OnUpdate. It stops the clip at once instead when fadeTime is 0 or less, or when the clip
        /// already has no weight. Without a matching AnimationState it returns without firing.
        /// </summary>
        void LimitLive(AnimStateProxy asp, float fadeTime)
        {
            if (m_animPlayer == null)
            {
                return;
            }
            AnimationState state = m_animPlayer[asp.name];
            if (state == null)
            {
                return;
            }
            FireAnimEvent(AnimEvent.e_AnimStop, asp.name, 1);
            if (fadeTime > 0)
            {
                if (state.weight > 0)
                {
                    m_animPlayer.Blend(asp.name, 0f, fadeTime);
                    if (!m_fadeoutAnims.Contains(asp.name))
                    {
                        m_fadeoutAnims.Add(asp.name);
                    }
                }
                else
                {
                    m_animPlayer.Stop(asp.name);
                }
            }
            else
            {
                m_animPlayer.Stop(asp.name);
                state.weight = 0;
            }
        }		
		/// <summary>
		/// Name-only variant used by StopAnim when the clip occupies no slot.
		/// </summary>
		void LimitLive(string anim, float fadeTime)
        {
            if (m_animPlayer == null)
            {
                return;
            }
            FireAnimEvent(AnimEvent.e_AnimStop, anim, 1);
            if (fadeTime > 0)
            {
                AnimationState state = m_animPlayer[anim];
                if (state.weight > 0)
                {
                    m_animPlayer.Blend(anim, 0f, fadeTime);
                    if (!m_fadeoutAnims.Contains(anim))
                    {
                        m_fadeoutAnims.Add(anim);
                    }
                }
                else
                {
                    m_animPlayer.Stop(anim);
                }
            }
            else
            {
                m_animPlayer.Stop(anim);
                AnimationState state = m_animPlayer[anim];
                state.weight = 0;
            }
        }

        /// <summary>
        /// Puts the state back to the values a freshly added clip would have.
        /// </summary>
        public void resetAnimState(AnimationState animState)
        {
            animState.speed = 1;
            animState.weight = 0;
            animState.layer = 0;
            animState.time = 0;
            animState.enabled = false;
            animState.blendMode = AnimationBlendMode.Blend;
        }

        /// <summary>
        /// Detaches all clips from the component through the cache, which lowers their reference
        /// counts. It then forgets the slots, fade list, listener and player. Playback calls do
        /// nothing until Init runs again.
        /// </summary>
        public void OnOwnerDestory()
        {
            AnimationClipCache.RecycleClip(m_animPlayer);

            m_currentAnim[(int)AnimType.e_body] = null;
            m_currentAnim[(int)AnimType.e_up] = null;
            m_currentAnim[(int)AnimType.e_low] = null;            
            m_fadeoutAnims.Clear();
			
			AnimEventHolder = null;
			
            m_animPlayer = null;
            m_animGetter.Reset();
        }

        /// <summary>
        /// Also resets the weapon group to 0, turn direction, fighting flag and stand state. The
        /// group is written directly, so the setter's clamp to 1 does not apply. m_currentState,
        /// IsLeanOn and m_isRuning keep their values.
        /// </summary>
        public void reset()
        {
            OnOwnerDestory();

            m_WeaponAnimGroup = 0;
            m_turnDir = TURN_DIR.none;
            m_isFighting = false;
            m_standState = CharStandState.e_standing;
        }
		
        /// <summary>
        /// Needs a non-null player. It logs and returns the tracked slots followed by every
        /// AnimationState on the component.
        /// </summary>
        public string DebugOutPut()
        {
            string info = "----------------------\n";
            info += string.Format("state : {0} stand {1} runing {2} \n", m_currentState, m_standState, m_isRuning);
            for (int i = 0; i < m_currentAnim.Length; ++i)
            {
                if (m_currentAnim[i] != null)
                {
                    info += string.Format("\tcurrent idx{0} , name {1}  weight {2} enable {3}\n", i, m_currentAnim[i].name,
                        m_animPlayer[m_currentAnim[i].name].weight, m_animPlayer[m_currentAnim[i].name].enabled);
                }
            }
            foreach (AnimationState ii in m_animPlayer)
            {
                info += string.Format("\t\tname {0} weight {1} layer {2} enable {3}\n", ii.name, ii.weight, ii.layer,ii.enabled);
            }
            Debug.Log(info);
            return info;
        }
		
		
		void FireAnimEvent(AnimEvent evt, string anim, float speed = 1)
		{
			if (AnimEventHolder != null)
			{
				AnimEventHolder( evt, anim, speed );
			}
		}

        /// <summary>
        /// Holds a single listener. OnOwnerDestory clears it.
        /// </summary>
        internal OnAnimEvent AnimEventHolder;
    }
}
