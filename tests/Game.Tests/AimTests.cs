using UnityEngine;
using Xunit;
using static LuaGame;

// Issue 13: the aim reticle (AimController) on the NGUI stand-in.
public class AimTests
{
    // An entity standing for the aimed-at character: its object, or only a place.
    class AimTarget : FenreVio.Entity
    {
        public AimTarget(GameObject go, Vector3 pos)
        {
            m_obj = go;
            m_position = pos;
        }
    }

    [Fact]
    public void AimReticleFollowsSpreadsAndDances()
    {
        TestData.Folder();
        TestData.Start();
        Cameras();
        GameObject aim = new GameObject("aim");
        GameObject root = WithChildren("root", "1", "2", "3", "4", "5", "6", "7", "8");
        root.transform.SetParent(aim.transform);
        foreach (Transform part in root.transform)
            part.gameObject.AddComponent<UISprite>();
        TweenScale tween = root.AddComponent<TweenScale>();
        tween.enabled = false;
        tween.to = Vector3.one * 2;
        AimController ctrl = aim.AddComponent<AimController>();
        Transform reticle = root.transform;

        // A child named head with a skinned mesh gives its root bone as the aim point, no lift.
        GameObject body = WithChildren("body", "head_a", "head_b");
        body.transform.position = new Vector3(0, 0, 10);
        GameObject bone = new GameObject("bone");
        bone.transform.position = new Vector3(0, 2, 10);
        body.transform.GetChild(1).gameObject.AddComponent<SkinnedMeshRenderer>().rootBone = bone.transform;
        ctrl.Aim(new AimTarget(body, Vector3.zero));
        Assert.Same(bone, ctrl.m_target);
        Near(new Vector3(100, 2, 0), reticle.localPosition);

        // Without a head bone, or without an object, the reticle sits 60 above the body.
        GameObject plain = WithChildren("plain", "head_c");
        plain.transform.position = new Vector3(-1, 0, 10);
        ctrl.Aim(new AimTarget(plain, Vector3.zero));
        Assert.Same(plain, ctrl.m_target);
        Near(new Vector3(99, 60, 0), reticle.localPosition);
        ctrl.Aim(new AimTarget(null, new Vector3(0, 0, 10)));
        Assert.Null(ctrl.m_target);
        Near(new Vector3(100, 60, 0), reticle.localPosition);
        ctrl.Refresh(0.5f);
        Near(new Vector3(100, 60, 0), reticle.localPosition);

        // Refresh follows the target and spreads the arrows and corners with the miss rate.
        ctrl.Aim(new AimTarget(plain, Vector3.zero));
        plain.transform.position = new Vector3(1, 0, 10);
        ctrl.Hide(true);
        Assert.True(root.activeSelf);
        ctrl.Refresh(0.5f);
        Near(new Vector3(101, 60, 0), reticle.localPosition);
        Assert.Equal(90f, reticle.Find("1").localPosition.y);
        Assert.Equal(-90f, reticle.Find("3").localPosition.x);
        Near(new Vector3(-57.5f, 57.5f, 0), reticle.Find("8").localPosition);
        Near(new Vector3(57.5f, -57.5f, 0), reticle.Find("6").localPosition);
        Assert.False(root.activeSelf);
        ctrl.Hide(false);
        ctrl.RefreshPosition();
        Assert.True(root.activeSelf);

        ctrl.SetColor(Color.red);
        foreach (Transform part in reticle)
            Assert.Equal(Color.red, part.GetComponent<UISprite>().color);

        // Dancing plays the scale tween; stopping rewinds it.
        ctrl.Dance(true);
        PlayerLoop.RunFrame(0.5f);
        Near(Vector3.one * 1.5f, reticle.localScale);
        ctrl.Dance(false);
        PlayerLoop.RunFrame(0.5f);
        Near(Vector3.one, reticle.localScale);

        // Without a UI camera Refresh does nothing.
        UnityEngine.Object.Destroy(UICamera.currentCamera.gameObject);
        PlayerLoop.RunFrame();
        plain.transform.position = new Vector3(5, 0, 10);
        ctrl.Refresh(0f);
        Near(new Vector3(101, 60, 0), reticle.localPosition);
        PlayerLoop.Quit();
    }
}
