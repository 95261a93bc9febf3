// Stand-in for NGUI's UITweener: runs a tween over duration seconds on the frames while enabled,
// played once (then disables itself), looped, or back and forth.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float duration = 1f;

    float mFactor;
    float mDirection = 1f;

    public void ResetToBeginning()
    {
        mFactor = 0f;
        mDirection = 1f;
        OnUpdate(0f);
    }

    public void PlayForward()
    {
        mDirection = 1f;
        enabled = true;
    }

    void Update()
    {
        mFactor += mDirection * Time.deltaTime / duration;
        if (style == Style.Loop && mFactor > 1f)
        {
            mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = -mDirection;
        }
        OnUpdate(Mathf.Clamp01(mFactor));
        if (style == Style.Once && mFactor >= 1f)
            enabled = false;
    }

    protected abstract void OnUpdate(float factor);
}
