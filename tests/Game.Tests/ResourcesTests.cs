/*
 * Checks the resource layer on loose files under Resources and on per-asset bundles. It covers
 * synchronous and async loads, the path caches of ResourcesManager and UIResourcesManager, the
 * GameObject and TUnityObject pools, reference-counted caching, the animation clip cache and scene
 * loading. The constructor makes a fresh data folder and hooks the log so that errors collect in
 * m_errors. Each test writes its assets before TestData.Start, since the start looks at the folder
 * to decide whether bundles are used. Dispose stops the game and restores the pool size and bundle
 * flags, because these managers are singletons shared by all tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using AssetBundleSystem;
using FenreVio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Loading, pooling and caching of assets and scene loading, on a data folder each test writes.
public class ResourcesTests : IDisposable
{
    readonly List<string> m_errors = new List<string>();

    public ResourcesTests()
    {
        TestData.Folder();
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        TestData.Stop();
        GameObjectPool.Instance.SetPoolSize(100);
        ResourcesManager.Instance.useABResources = false;
        UIResourcesManager.Instance.useABResources = false;
    }

    void OnLog(string text, string stack, LogType type)
    {
        if (type == LogType.Error)
            m_errors.Add(text);
    }

    static void Write(string rel, string text)
    {
        TestData.Write(Path.Combine(Application.dataPath, rel), text);
    }

    // A bundle holds one asset and is named the way GameUpdateManager.TransPath names it.
    void WriteBundle(string assetPath, string text)
    {
        // The bundle name is the lower-case hex MD5 of the lower-cased path's UTF-16 bytes; a hash
        // beginning "3f" puts the file at unpackedab/3f/<hash>.unity3d.
        string hash = Convert.ToHexString(MD5.HashData(Encoding.Unicode.GetBytes(assetPath.ToLower()))).ToLower();
        Write(Path.Combine("unpackedab", hash.Substring(0, 2), hash + ".unity3d"), text);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            PlayerLoop.RunFrame();
    }

    [Fact]
    public void SyncLoadFromResourcesCachesByPathAndFallsBackToInner()
    {
        // The prefab text lists a component per line, and a "Name: Component" line adds a child
        // with that component, as the Lens lookup below shows.
        Write("Resources/other/Cam.prefab", "MeshRenderer\nLens: Light\n");
        Write("Resources/inner/models/box.prefab", "");
        Write("Resources/inner/fx/spark.prefab", "");
        TestData.Start();
        ResourcesManager rm = ResourcesManager.Instance;
        GameObject cam = rm.LoadGameObject("other/Cam");
        Assert.NotNull(cam.GetComponent<MeshRenderer>());
        Assert.NotNull(cam.transform.Find("Lens").GetComponent<Light>());
        // A second load and GetCache return the same object, keyed by the path that was asked for.
        Assert.Same(cam, rm.LoadGameObject("other/Cam"));
        Assert.Same(cam, rm.GetCache("other/Cam"));
        // Only Resources/inner/models/box exists, so the load falls back to inner/ but is cached
        // under "models/box".
        GameObject box = rm.LoadGameObject("models/box");
        Assert.Equal("box", box.name);
        Assert.Same(box, rm.GetCache("models/box"));
        // Unloading drops the cache entry.
        rm.UnLoadResource(cam);
        Assert.Null(rm.GetCache("other/Cam"));
        // A path found nowhere gives null.
        Assert.Null(rm.LoadGameObject("other/none"));
        // An async load falls back to inner/ too.
        AsyncLoadInfo spark = rm.AsyncLoadGameObject("fx/spark", LoadPriority.eNormal);
        Frames(3);
        Assert.Equal("spark", spark.asset.name);
    }

    [Fact]
    public void LoadsFromBundlesUnloadAsTheirModeSays()
    {
        // Bundles are named from the full asset path under assets/resources with its extension,
        // while loads use the short path.
        WriteBundle("assets/resources/models/Tree.prefab", "MeshFilter");
        WriteBundle("assets/resources/ui/Panel.prefab", "");
        WriteBundle("assets/resources/fx/Smoke.prefab", "");
        WriteBundle("assets/resources/other/MainCamera.prefab", "Camera\nFenreVio.CMainCamera\n");
        WriteBundle("assets/resources/other/MiniMapCamera.prefab", "Camera\nFenreVio.CMiniMapCamera\n");
        TestData.Start();                                       // the bundles folder turns the bundles on
        ResourcesManager rm = ResourcesManager.Instance;
        // A bundled prefab builds its components from the same text format as a loose one.
        GameObject tree = rm.LoadGameObject("models/Tree");
        Assert.NotNull(tree.GetComponent<MeshFilter>());
        GameObject panel = UIResourcesManager.Instance.LoadUIGameObject("ui/Panel");
        Assert.Same(panel, UIResourcesManager.Instance.GetCache("ui/Panel"));
        AsyncLoadInfo smoke = rm.AsyncLoadGameObject("fx/Smoke", LoadPriority.eNormal, AssetBundleUnloadMode.Normal);
        AsyncLoadInfo none = rm.AsyncLoadGameObject("fx/none", LoadPriority.eNormal);
        Frames(2);
        // The finished async load is cached, so a later sync load returns the very same asset.
        Assert.Same(smoke.asset, rm.LoadGameObject("fx/Smoke"));
        // A path with no bundle fails within the two frames.
        Assert.Equal(LoadState.e_invalid, none.m_state);
        // An early-closed bundle leaves its asset alive; unloading a kept bundle destroys it.
        rm.UnLoadResource(tree);
        UIResourcesManager.Instance.UnLoadResource(panel);
        rm.UnLoadResource(smoke.asset);
        // Only the tree outlives its unload; the panel and the smoke asset are destroyed, which
        // Unity's overloaded == reports as null.
        Assert.True(tree != null);
        Assert.True(panel == null && smoke.asset == null);
        // The tree's cache entry is gone even though the object lives on.
        Assert.Null(rm.GetCache("models/Tree"));
    }

    [Fact]
    public void AsyncLoadsRunByPriorityUnderTheCapAndShareOneHandlePerPath()
    {
        foreach (string n in new[] { "a", "b" })
            Write("Resources/fx/" + n + ".prefab", "");
        TestData.Start();
        ResourcesManager rm = ResourcesManager.Instance;
        // The cap of 1 lets only one async load run at a time.
        rm.SetMaxSyncLoadingCnt(1);
        AsyncLoadInfo low = rm.AsyncLoadGameObject("fx/a", LoadPriority.eLow);
        AsyncLoadInfo high = rm.AsyncLoadGameObject("fx/b", LoadPriority.eHigh);
        AsyncLoadInfo bad = rm.AsyncLoadGameObject("fx/none", LoadPriority.eNormal);
        // Asking for a path already in flight returns its handle and adds a reference, whatever
        // priority is asked.
        Assert.Same(high, rm.AsyncLoadGameObject("fx/b", LoadPriority.eLow));
        Assert.Equal(2, high.m_refCount);
        // A sync load of fx/b returns null while the async load of that path is still in flight.
        Assert.Null(rm.LoadGameObject("fx/b"));
        Frames(2);
        Assert.Equal(LoadState.e_loaded, high.m_state);
        // high, asked for second, has run first under the cap, and bad is still waiting.
        Assert.Equal(LoadState.e_waiting, bad.m_state);
        Frames(3);                                              // a missing asset is looked for under inner/ too
        // bad takes three frames before failing, and low has waited all along, so order is by
        // priority: high, normal, low.
        Assert.Equal(LoadState.e_invalid, bad.m_state);
        Assert.Equal(LoadState.e_waiting, low.m_state);
        Frames(2);
        // low, asked for first, finishes last after 2 + 3 + 2 = 7 frames, and its asset is the
        // cached one.
        Assert.Same(rm.GetCache("fx/a"), low.asset);
        // The last holder's release pools the handle; a cache hit takes it from there, loaded.
        rm.RecycleLoader(high);
        // Two releases match the two references, so the handle is pooled on the next frame.
        rm.RecycleLoader(high);
        Frames(1);
        // A pooled handle has its path cleared.
        Assert.Null(high.m_path);
        AsyncLoadInfo hit = rm.AsyncLoadGameObject("fx/b", LoadPriority.eLow);
        Assert.Same(high, hit);
        // A cache hit needs no frame: the same pooled handle comes back already loaded.
        Assert.Equal(LoadState.e_loaded, hit.m_state);
    }

    [Fact]
    public void AsyncLoadReleasedWhileQueuedIsDroppedUnlessAskedForAgain()
    {
        Write("Resources/fx/a.prefab", "");
        Write("Resources/fx/b.prefab", "");
        TestData.Start();
        ResourcesManager rm = ResourcesManager.Instance;
        AsyncLoadInfo a = rm.AsyncLoadGameObject("fx/a", LoadPriority.eNormal);
        AsyncLoadInfo b = rm.AsyncLoadGameObject("fx/b", LoadPriority.eNormal);
        // Both handles drop to no references while still queued.
        rm.RecycleLoader(a);
        rm.RecycleLoader(b);
        // Asking again before any frame revives b's queued handle.
        Assert.Same(b, rm.AsyncLoadGameObject("fx/b", LoadPriority.eNormal));
        Frames(2);
        // a is dropped without loading, so nothing is cached for it, while b loads as usual.
        Assert.Null(rm.GetCache("fx/a"));
        Assert.Equal(LoadState.e_loaded, b.m_state);
        Assert.Same(b.asset, rm.GetCache("fx/b"));
    }

    [Fact]
    public void UIAssetsLoadThroughTheirOwnLoader()
    {
        Write("Resources/ui/icon.png", "");
        Write("Resources/ui/bag.prefab", "");
        TestData.Start();
        UIResourcesManager ui = UIResourcesManager.Instance;
        // A texture loads synchronously by path, without its .png extension.
        Assert.Equal("icon", ui.LoadUITexture("ui/icon").name);
        AsyncLoadInfo bag = ui.AsyncUILoadGameObject("ui/bag", LoadPriority.eNormal);
        Frames(2);
        Assert.Same(ui.GetCache("ui/bag"), bag.asset);
        // UI loads go to the UI manager's cache only.
        Assert.Null(ResourcesManager.Instance.GetCache("ui/bag"));
        ui.ReleaseCache();
        // ReleaseCache empties the UI cache, including the synchronously loaded texture.
        Assert.Null(ui.GetCache("ui/icon"));
    }

    [Fact]
    public void GameObjectPoolReusesInstancesByPathOrSource()
    {
        Write("Resources/fx/hit.prefab", "Child: MeshRenderer");
        TestData.Start();
        GameObjectPool pool = GameObjectPool.Instance;
        // The pool does not load sources itself: by path it returns null until ResourcesManager
        // has loaded the prefab.
        Assert.Null(pool.Instantiate("fx/hit"));
        GameObject src = ResourcesManager.Instance.LoadGameObject("fx/hit");
        GameObject a = pool.Instantiate("fx/hit");
        a.transform.Find("Child").gameObject.layer = 3;
        pool.Recycle(a);
        Assert.False(a.activeSelf);
        // Recycling deactivates the instance and resets its child's layer to 0.
        Assert.Equal(0, a.transform.Find("Child").gameObject.layer);
        // Instantiating by the source object finds the same pooled instance that the path lookup
        // made, reactivated and unparented.
        Assert.Same(a, pool.Instantiate(src));
        Assert.True(a.activeSelf);
        Assert.Null(a.transform.parent);
        // The pool is empty again, so the next request makes a new instance.
        Assert.NotSame(a, pool.Instantiate(src));
        // In release mode a recycled instance is destroyed and its source unloaded.
        pool.releaseResourcesFlag = true;
        pool.Recycle(a);
        pool.releaseResourcesFlag = false;
        Frames(1);
        // The destruction shows only after a frame, and the source's cache entry is gone as well.
        Assert.True(a == null);
        Assert.Null(ResourcesManager.Instance.GetCache("fx/hit"));
    }

    [Fact]
    public void GameObjectPoolFlushesPastItsCapAndStartsEmptyAfterARelease()
    {
        Write("Resources/fx/hit.prefab", "");
        TestData.Start();
        GameObjectPool pool = GameObjectPool.Instance;
        GameObject src = ResourcesManager.Instance.LoadGameObject("fx/hit");
        pool.SetPoolSize(1);
        GameObject[] gos = { pool.Instantiate(src), pool.Instantiate(src), pool.Instantiate(src) };
        foreach (GameObject go in gos)
            pool.Recycle(go);
        Frames(1);
        // After a frame, all three recycled instances are destroyed.
        Assert.True(gos[0] == null && gos[1] == null && gos[2] == null);
        // The same check runs once after ReleasePool and once after ReleaseAll.
        foreach (Action release in new Action[] { pool.ReleasePool, pool.ReleaseAll })
        {
            pool.Recycle(pool.Instantiate(src));
            pool.Recycle(pool.Instantiate(src));
            release();
            GameObject d = pool.Instantiate(src);
            pool.Recycle(d);
            Frames(1);
            // The pool still takes and hands back instances after either release.
            Assert.Same(d, pool.Instantiate(src));
        }
    }

    [Fact]
    public void TUnityObjectPoolReusesCopiesAndStartsEmptyAfterARelease()
    {
        Write("Resources/cfg/t.txt", "x");
        TestData.Start();
        TUnityObjectPool<TextAsset> pool = TUnityObjectPool<TextAsset>.instance;
        // The pool makes a copy of the text asset at cfg/t.txt, with the path and extension given
        // apart.
        TextAsset a = pool.InstantiateObject("cfg/t", ".txt");
        Assert.Equal("x", a.text);
        pool.Recycle(a);
        // A recycled copy comes back on the next request.
        Assert.Same(a, pool.InstantiateObject("cfg/t", ".txt"));
        List<TextAsset> all = new List<TextAsset>();
        // a is still out, so each of these 102 requests makes a new copy.
        for (int i = 0; i < 102; i++)
            all.Add(pool.InstantiateObject("cfg/t", ".txt"));
        all.ForEach(pool.Recycle);
        pool.ReleaseCache();
        TextAsset b = pool.InstantiateObject("cfg/t", ".txt");
        pool.Recycle(b);
        Frames(1);
        // ReleaseCache destroyed the 102 recycled copies once the frame ran, while b, recycled
        // after it, lives.
        Assert.True(all[0] == null && b != null);
        Assert.Same(b, pool.InstantiateObject("cfg/t", ".txt"));
        // The singleton pool is released again so it holds nothing into later tests.
        pool.ReleaseCache();
    }

    [Fact]
    public void CacheHandlerCountsReferencesAndClearsUnheldEntries()
    {
        Write("Resources/fx/a.prefab", "");
        Write("Resources/fx/b.prefab", "");
        TestData.Start();
        ResourcesCacheHandler h = ResourcesCacheHandler.instance;
        GameObject a = ResourcesManager.Instance.LoadGameObject("fx/a");
        GameObject b = ResourcesManager.Instance.LoadGameObject("fx/b");
        h.CacheRes("fx/a", a);
        h.CacheRes("fx/b", b);
        // Caching a path a second time keeps and returns the first entry, so b does not replace a.
        Assert.Same(a, h.CacheRes("fx/a", b).m_res);
        Assert.Equal(1, h.increaseReferenceCount("fx/a"));
        // The count is shared whether the entry is looked up by path or by object: 1, then 2, then
        // back to 1.
        Assert.Equal(2, h.increaseReferenceCount(a));
        Assert.Equal(1, h.decreaseReferenceCount(a));
        // An unknown path gives 0.
        Assert.Equal(0, h.increaseReferenceCount("fx/none"));
        // ClearCache(false) drops only unreferenced entries, here fx/b, together with its
        // ResourcesManager cache entry; fx/a, with count 1, stays.
        h.ClearCache(false);
        Assert.True(h.Contains("fx/a"));
        Assert.False(h.Contains("fx/b"));
        Assert.Null(ResourcesManager.Instance.GetCache("fx/b"));
        // ClearCache(true) drops referenced entries as well.
        h.ClearCache(true);
        Assert.Null(h.TryGetCache("fx/a"));
        Assert.Null(ResourcesManager.Instance.GetCache("fx/a"));
    }

    [Fact]
    public void AnimationClipsLoadIntoTheSharedCacheAndCountTheirPlayers()
    {
        // This clip's text ends with Loop, which shows as its wrap mode below.
        Write("Resources/models/anim/run.anim", "0.8 Loop");
        Write("Resources/models/anim/jump.anim", "1.2");
        TestData.Start();
        AnimationClipLoader loader = AnimationClipLoader.Instance;
        Assert.True(loader.SyncLoadAnim("models/anim/run", "run"));
        // A missing clip makes SyncLoadAnim return false.
        Assert.False(loader.SyncLoadAnim("models/anim/none", "none"));
        loader.AsyncLoadAnim("models/anim/jump", "jump");
        ResourcesWaiterHolder.Cancel();                             // a scene clear drops the wait; a new ask loads it
        loader.AsyncLoadAnim("models/anim/jump", "jump");
        // The repeated ask is async too, so jump appears only after frames.
        Assert.False(AnimationClipCache.Contains("jump"));
        Frames(2);
        Assert.True(AnimationClipCache.Contains("jump"));
        Animation p1 = new GameObject("p1").AddComponent<Animation>();
        Animation p2 = new GameObject("p2").AddComponent<Animation>();
        Assert.True(AnimationClipCache.TryAddClipTo("run", p1));
        // Adding the same clip to the same player twice counts that player once, so run ends with
        // count 2, for p1 and p2.
        Assert.True(AnimationClipCache.TryAddClipTo("run", p1));
        Assert.True(AnimationClipCache.TryAddClipTo("run", p2));
        Assert.True(AnimationClipCache.TryAddClipTo("jump", p2));
        Assert.False(AnimationClipCache.TryAddClipTo("none", p2));
        Assert.Equal(WrapMode.Loop, p1.GetClip("run").wrapMode);
        Assert.Contains("name: run count:2", AnimationClipCache.DebugInfo(false));
        // Recycling p2 takes its clips off it and out of their player counts.
        AnimationClipCache.RecycleClip(p2);
        Assert.Null(p2.GetClip("run"));
        AnimationClipCache.ClearCache(false);
        // ClearCache(false) drops jump, which no player holds now, and keeps run, which is still
        // on p1.
        Assert.False(AnimationClipCache.Contains("jump"));
        Assert.True(AnimationClipCache.Contains("run"));
        AnimationClipCache.ClearCache(true);
        Assert.False(AnimationClipCache.Contains("run"));
    }

    /// <summary>
    /// Builds an object with a MeshRenderer holding the given number of materials and a mesh of the
    /// given vertex count, keeping its local transform under the parent, or at the root for null.
    /// </summary>
    static MeshRenderer Mesh(string name, Transform parent, int materials, int vertices, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.transform.SetParent(parent, false);
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterials = new Material[materials];
        for (int i = 0; i < materials; i++)
            r.sharedMaterials[i] = new Material();
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh() { vertices = new Vector3[vertices] };
        return r;
    }

    [Fact]
    public void AsyncSceneLoadWaitsForActivationThenSetsTheLightAndBatchesArtroot()
    {
        GameEntry entry = TestData.Start();
        GameEngine.Instance.Ep = entry;
        GameObject old = new GameObject("old");
        Light light = null;
        MeshRenderer[] rs = null;
        // The scene's objects, as the scene brings them when it becomes active.
        Action<Scene, Scene> build = (prev, next) =>
        {
            GameObject sun = new GameObject("sun");
            sun.tag = "DirectionalLight";
            light = sun.AddComponent<Light>();
            Transform art = new GameObject("artroot").transform;
            // ok is the plain case; big has 500 vertices, two has two materials, keep is tagged
            // NoCombine, and out is not under artroot.
            rs = new[] { Mesh("ok", art, 1, 10), Mesh("big", art, 1, 500), Mesh("two", art, 2, 10),
                Mesh("keep", art, 1, 10, "NoCombine"), Mesh("out", null, 1, 10) };
        };
        SceneManager.activeSceneChanged += build;
        try
        {
            SceneLoader_LoadLevel loader = new SceneLoader_LoadLevel();
            bool called = false;
            // The callback runs once the scene has loaded, before the scene is allowed to become
            // active.
            loader.AsyncLoadScene("town", true, 100, () => called = true);
            Frames(3);
            Assert.True(called);
            Assert.Equal(LoadState.e_loaded, loader.state);
            // Until activation, objects from before the load remain.
            Assert.True(old != null);
            loader.AllowSceneActive();
            Frames(2);
            // Activation destroys the old objects, while the game entry survives.
            Assert.True(old == null && entry != null);
            // The light found by its DirectionalLight tag gets hard shadows.
            Assert.Equal(LightShadows.Hard, light.shadows);
            // Only ok is batched; each of the other four differs from it in one way set up in
            // build.
            Assert.Equal(new[] { true, false, false, false, false }, Array.ConvertAll(rs, r => r.isPartOfStaticBatch));
            loader.SetSceneQuality((int)SceneQualityLevel.Level_1);
            // Quality level 1 turns the light off.
            Assert.False(light.enabled);
        }
        finally
        {
            SceneManager.activeSceneChanged -= build;
        }
    }

    [Fact]
    public void SceneLoadsSynchronouslyAndFromItsBundle()
    {
        List<string> scenes = new List<string>();
        Action<Scene, Scene> seen = (prev, next) => scenes.Add(next.name);
        SceneManager.activeSceneChanged += seen;
        try
        {
            GameEngine.Instance.Ep = TestData.Start();
            WriteBundle("assets/art/Scene/map/cave.unity", "");   // after the start, which would read only bundles
            SceneLoader_LoadLevel loader = new SceneLoader_LoadLevel();
            // The synchronous load of town reports success.
            Assert.True(loader.LoadScene("town"));
            Frames(1);
            // With bundles turned on now, cave comes from the bundle written after the start.
            ResourcesManager.Instance.useABResources = true;
            // Passing AllowSceneActive as the callback activates cave as soon as it has loaded.
            loader.AsyncLoadScene("cave", false, 0, loader.AllowSceneActive);
            Frames(4);
            Assert.Equal(new[] { "town", "cave" }, scenes);
            // Neither load logged an error.
            Assert.Empty(m_errors);
        }
        finally
        {
            SceneManager.activeSceneChanged -= seen;
        }
    }
}
