// Stand-in for NGUI's UITweener: runs a tween once over duration seconds on the frames while
// enabled, then disables itself. Style only names NGUI's play styles for the bindings.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public float duration = 1f;

    float mFactor;

    public void ResetToBeginning()
    {
        mFactor = 0f;
        OnUpdate(0f);
    }

    public void PlayForward()
    {
        enabled = true;
    }

    void Update()
    {
        mFactor += Time.deltaTime / duration;
        OnUpdate(Mathf.Clamp01(mFactor));
        if (mFactor >= 1f)
            enabled = false;
    }

    protected abstract void OnUpdate(float factor);
}
