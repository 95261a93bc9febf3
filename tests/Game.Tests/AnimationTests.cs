/*
 * Each test writes the Files pairs into a data folder, starts the test world with a grid, and
 * spawns the hero model as an NPC through the object manager. It then moves time by running the
 * player loop in 0.1 s frames and checks which clips the Animation component holds, which ones
 * play, and at what weight. Sound and effect events are checked by counting live AudioSource
 * objects by name and live FxSetting objects. Dispose stops the world, clears the clip cache and
 * releases the anim set manager, so clips and sets loaded in one test are gone for the next.
 */
using System;
using FenreVio;
using FenreVio.AnimSet;
using UnityEngine;
using Xunit;

// Character animation, clip loading, animation events and anim sets, on a data folder each test writes.
public class AnimationTests : IDisposable
{
    /// <summary>
    /// The object manager is a process-wide singleton; every character in these tests is created
    /// and destroyed through it.
    /// </summary>
    C3DObjectManager om = C3DObjectManager.Instance;

    /// <summary>
    /// Entries come in pairs: a path under the data folder, then the text written there. The
    /// timings asserted below fit the first number of each .anim as its length in seconds:
    /// hero_kick at 0.5 has ended within six 0.1 s frames, and hero_attack_u at 1 still plays after
    /// 8 frames but not after 12. In animdb, hero_attack_u is additive, hero_idle_1 is the cluster
    /// default, and the preload list names hero_idle_1 and also hero_none, which has no file.
    /// </summary>
    static readonly string[] Files =
    {
        "Resources/models/hero.prefab", "UnityEngine.Animation\nBody/weapon:",
        "Resources/models/anim/hero/hero_idle_1.anim", "0.6 Loop",
        "Resources/models/anim/hero/hero_idle_2.anim", "1 Loop",
        "Resources/models/anim/hero/hero_run_1.anim", "1 Loop",
        "Resources/models/anim/hero/hero_rideTurnLeft_1.anim", "1 Loop",
        "Resources/models/anim/hero/hero_proneMove_1.anim", "1 Loop",
        "Resources/models/anim/hero/hero_prone_idle_1.anim", "1 Loop",
        "Resources/models/anim/hero/hero_attack_u.anim", "1",
        "Resources/models/anim/hero/hero_kick.anim", "0.5",
        "Resources/models/anim/hero/hero_cast_1.anim", "1",
        "Resources/fx/spark.prefab", "FenreVio.FxSetting",
        "Resources/sound/hit.ogg", "100",
        "Resources/sound/hit_2.ogg", "100",
        "Resources/sound/step.ogg", "100",
        "DataPool/animdb.dpc", @"{""animcluster"": [{""id"": 1, ""strategy"": [{""type"": 1, ""default"": ""hero_idle_1""}],
            ""anim"": [{""name"": ""hero_cast_1"", ""strategy"": 0}]}],
            ""initanimset"": [{""id"": 1, ""anim"": [""hero_idle_1"", ""hero_none""]}], ""additive"": [""hero_attack_u""]}",
        "DataPool/anim.dpc", @"{""animevent"": [{
            ""hero_attack_u"": {""anim"": [{""func"": ""PlaySound"", ""param"": ""PATH=sound/hit GRP=1"", ""time"": 0.2},
                {""func"": ""PlayGfx"", ""param"": ""PATH=fx/spark HH=weapon TIME=1"", ""time"": 0.1}]},
            ""hero_idle_1"": {""anim"": [{""func"": ""PlaySound"", ""param"": ""PATH=sound/step"", ""time"": 0.5}]}}]}",
        "DataPool/animset.dpc", @"{""animset"": [{""name"": ""common_hit"", ""anim_name"": ""kick"", ""anim"": [
            {""func"": ""PlayGfx"", ""param"": ""PATH=fx/spark TIME=0.5"", ""time"": 0.1},
            {""func"": ""PlaySound"", ""param"": ""PATH=sound/hit"", ""time"": 0.3}]}]}",
    };

    public AnimationTests()
    {
        TestData.Folder(Files);
        TestData.Start();
        TestData.Grid();
    }

    public void Dispose()
    {
        // Clearing the clip cache and the anim set manager after the stop keeps clips and sets
        // loaded here out of later tests, which share one world.
        TestData.Stop();
        AnimationClipCache.ClearCache(true);
        AnimSetMgr.Instance.Release();
    }

    /// <summary>
    /// With fixed 0.1 s frames, Frames(6) is 0.6 s of animation time, which is how the clip timings
    /// below are counted.
    /// </summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            PlayerLoop.RunFrame(0.1f);
    }

    // The preload list names a missing clip too: the character gets ready without it.
    C3DCharacter Spawn(string animSet = null)
    {
        C3DCharacter c = om.CreateCharacter(1, (int)ObjectType.e_Npc, "models/hero", Vector3.zero, 0, true, 1, animSet);
        // The character loads asynchronously: it gets at most 20 frames (2 s) to become ready, and
        // the test fails if it is still not ready after that.
        for (int i = 0; i < 20 && !c.isReady; i++)
            Frames(1);
        Assert.True(c.isReady);
        return c;
    }

    static int Sounds(string name)
    {
        // A sound counts for as long as its GameObject lives, not only on the frame it starts, so
        // the totals below can only grow while those objects stay alive.
        return Array.FindAll(UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)), s => ((AudioSource)s).gameObject.name == name).Length;
    }

    static int Effects()
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(FxSetting)).Length;
    }

    /// <summary>
    /// The weapon group adds the _1 or _2 suffix, and the stand state picks ride or prone variants.
    /// For example, group 1 standing still gives hero_idle_1, and group 2 gives hero_idle_2.
    /// </summary>
    [Fact]
    public void ClipsFollowStateStanceWeaponGroupAndTurnInTheirSlots()
    {
        C3DCharacter c = Spawn();
        AnimStateMachine asm = c.AnimStateMachine;
        Animation anim = c.gameObject.GetComponent<Animation>();
        asm.WeaponAnimGroup = 1;
        asm.ToState(CharStates.e_standStill);
        Assert.True(anim.IsPlaying("hero_idle_1"));
        // Three 0.1 s frames are enough for the idle clip to reach full weight.
        Frames(3);
        Assert.Equal(1f, anim["hero_idle_1"].weight);

        // The new state clip is loaded on demand and the old one fades out and is switched off.
        asm.ToState(CharStates.e_moving);
        Assert.True(anim.IsPlaying("hero_run_1"));
        // Within four frames the old clip fades to weight 0 and is stopped, while the run clip
        // reaches weight 1.
        Frames(4);
        Assert.False(anim.IsPlaying("hero_idle_1"));
        Assert.Equal(0f, anim["hero_idle_1"].weight);
        Assert.Equal(1f, anim["hero_run_1"].weight);

        asm.TurnDir = TURN_DIR.left;
        asm.RefreshMoveAnim();
        // A turn direction alone picks no turn clip while standing; it takes effect only when
        // riding, where TURN_DIR.left gives hero_rideTurnLeft_1.
        Assert.False(anim.IsPlaying("hero_rideTurnLeft_1"));
        asm.StandState = CharStandState.e_ride;
        asm.RefreshMoveAnim();
        Assert.True(anim.IsPlaying("hero_rideTurnLeft_1"));
        asm.TurnDir = TURN_DIR.none;
        asm.StandState = CharStandState.e_prone;
        asm.isRuning = false;
        asm.RefreshMoveAnim();
        Assert.True(anim.IsPlaying("hero_proneMove_1"));
        asm.ToState(CharStates.e_standStill);
        Assert.True(anim.IsPlaying("hero_prone_idle_1"));
        asm.StandState = CharStandState.e_standing;
        asm.WeaponAnimGroup = 2;
        asm.ToState(CharStates.e_standStill);
        Assert.True(anim.IsPlaying("hero_idle_2"));

        // An upper-body clip plays over the state clip until its time is up.
        asm.PlayAnimation("hero_attack_u", 0.1f);
        // Because animdb lists hero_attack_u as additive, the clip goes to layer 2 with additive
        // blending and does not replace the state clip.
        Assert.Equal(2, anim["hero_attack_u"].layer);
        Assert.Equal(AnimationBlendMode.Additive, anim["hero_attack_u"].blendMode);
        // At 0.8 s into its 1 s length the clip still plays over hero_idle_2; by 1.2 s it has
        // ended.
        Frames(8);
        Assert.True(anim.IsPlaying("hero_attack_u") && anim.IsPlaying("hero_idle_2"));
        Frames(4);
        Assert.False(anim.IsPlaying("hero_attack_u"));

        // A body clip replaces the state clip; stopping it (or its end) brings the state clip back.
        c.PlayAnimation("hero_kick", 0.1f);
        // After 0.2 s the kick clip has taken over, and the idle clip's weight is 0.
        Frames(2);
        Assert.True(anim.IsPlaying("hero_kick"));
        Assert.Equal(0f, anim["hero_idle_2"].weight);
        c.StopAnimation("hero_kick");
        Frames(4);
        Assert.True(anim.IsPlaying("hero_idle_2"));
        Assert.False(anim.IsPlaying("hero_kick"));
        // With fade 0 and a 0.5 s clip, six frames (0.6 s) run past its end, and hero_idle_2 plays
        // again without any stop call.
        c.PlayAnimation("hero_kick", 0);
        Frames(6);
        Assert.False(anim.IsPlaying("hero_kick"));
        Assert.True(anim.IsPlaying("hero_idle_2"));
    }

    /// <summary>
    /// SyncCreateCharacter is ready on return, with only the preload list's clips attached:
    /// hero_idle_1 is there, hero_run_1 is not.
    /// </summary>
    [Fact]
    public void ClipsLoadOnDemandSyncOrAsyncWithTheDefaultMeanwhile()
    {
        C3DCharacter c = om.SyncCreateCharacter(1, (int)ObjectType.e_Npc, "models/hero", Vector3.zero, 0, true, 1);
        Animation anim = c.gameObject.GetComponent<Animation>();
        Assert.True(c.isReady);
        Assert.NotNull(anim.GetClip("hero_idle_1"));
        Assert.Null(anim.GetClip("hero_run_1"));

        // The first request for a clip that is not attached starts its load and plays the default
        // hero_idle_1 meanwhile. Four frames later, the same request finds the clip and plays it.
        c.PlayAnimation("hero_cast_1", 0);
        Assert.True(anim.IsPlaying("hero_idle_1"));
        Assert.Null(anim.GetClip("hero_cast_1"));
        Frames(4);
        c.PlayAnimation("hero_cast_1", 0);
        Assert.True(anim.IsPlaying("hero_cast_1"));

        // hero_none has no file, so nothing is attached for it and the clip already playing is
        // left alone.
        c.PlayAnimation("hero_none", 0);
        Assert.Null(anim["hero_none"]);
        Assert.True(anim.IsPlaying("hero_cast_1"));

        // A character object that goes away gives its clips back to the cache.
        om.DestoryObj(c);
        // Destroying the character takes the clip off its Animation, while AnimationClipCache
        // still holds it.
        Assert.Null(anim.GetClip("hero_cast_1"));
        Assert.True(AnimationClipCache.Contains("hero_cast_1"));
    }

    /// <summary>
    /// AreaGroup 2 turns the GRP=1 hit sound at 0.2 s into sound/hit_2. Trace: no sound at 0.1 s;
    /// at 0.2 s one hit_2 and no plain hit; by 0.3 s the spark effect from 0.1 s is present.
    /// </summary>
    [Fact]
    public void ClipEventsFireAtTheirTimesEachLoopUntilTheClipStops()
    {
        C3DCharacter c = Spawn();
        c.AnimEventManager.AreaGroup = 2;
        c.PlayAnimation("hero_attack_u", 0);
        Frames(1);
        Assert.Equal(0, Sounds("sound/hit_2"));
        Frames(1);
        Assert.Equal(1, Sounds("sound/hit_2"));
        Assert.Equal(0, Sounds("sound/hit"));
        Frames(1);
        Assert.Equal(1, Effects());

        // hero_idle_1 loops every 0.6 s with a step event at 0.5 s, giving one step after 0.6 s
        // and two after 1.2 s. The run clip has no events, so 1.2 s of running adds none.
        c.AnimStateMachine.WeaponAnimGroup = 1;
        c.AnimStateMachine.ToState(CharStates.e_standStill);
        Frames(6);
        Assert.Equal(1, Sounds("sound/step"));
        Frames(6);
        Assert.Equal(2, Sounds("sound/step"));
        c.AnimStateMachine.ToState(CharStates.e_moving);
        Frames(12);
        Assert.Equal(2, Sounds("sound/step"));

        // The flag is static, so it is turned back on before the assert; a failing assert would
        // otherwise leave events off for later tests.
        AnimEventStaticManager.enableAnimEvent = false;
        c.AnimStateMachine.ToState(CharStates.e_standStill);
        Frames(6);
        AnimEventStaticManager.enableAnimEvent = true;
        Assert.Equal(2, Sounds("sound/step"));
    }

    /// <summary>
    /// Spawning with common_hit plays its kick as hero_kick. Within 0.4 s its effect (at 0.1 s) and
    /// its sound (at 0.3 s) have fired. By 0.8 s the one-shot set's player has left
    /// PlayerDictionary.
    /// </summary>
    [Fact]
    public void AnimSetsPlayOnceOrIterateUntilStopped()
    {
        C3DCharacter c = Spawn("common_hit");
        Animation anim = c.gameObject.GetComponent<Animation>();
        AnimSetDisplayerHolder holder = c.AnimSetHolder;
        Assert.True(anim.IsPlaying("hero_kick"));
        Assert.Single(holder.PlayerDictionary);
        Frames(4);
        Assert.Equal(1, Effects());
        Assert.Equal(1, Sounds("sound/hit"));
        Frames(4);
        Assert.Empty(holder.PlayerDictionary);

        // Each round's sound lasts a second, so one heard after 2.4 s is from a third round.
        int id = holder.PlayAnimSet("common_hit", 0, true);
        // Passing true makes the set repeat until StopAnimSet is called with the returned id.
        // Twelve frames after the stop, no hit sound object is left.
        Frames(24);
        Assert.NotEqual(0, Sounds("sound/hit"));
        holder.StopAnimSet(id);
        Frames(12);
        Assert.Equal(0, Sounds("sound/hit"));

        // An unknown set name gives -1 instead of an id.
        Assert.Equal(-1, holder.PlayAnimSet("none", 0));
    }
}
