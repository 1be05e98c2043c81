// Stand-in for NGUI's UITweener and the Tween* components: play from `from` to `to` in `duration` over the host's frames, then fire onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mDirection = 1f;
    float mWait;
    bool mStarted;

    void Update()
    {
        Step(ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
    }

    void Step(float dt)
    {
        if (!mStarted)
        {
            mStarted = true;
            mWait = delay;
            dt = 0f;
        }
        if (mWait > 0f)
        {
            mWait -= dt;
            return;
        }
        mFactor += duration > 0f ? mDirection * dt / duration : mDirection;
        if (style == Style.Loop)
        {
            if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 2f - mFactor;
                mDirection = -mDirection;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mDirection = -mDirection;
            }
        }
        mFactor = Mathf.Clamp01(mFactor);
        // The factor reaches OnUpdate unchanged, with no animation curve or easing method applied,
        // unlike NGUI's UITweener.
        OnUpdate(mFactor);
        if (style == Style.Once && (duration <= 0f || (mFactor == 1f && mDirection > 0f) || (mFactor == 0f && mDirection < 0f)))
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    public void PlayForward()
    {
        Play(1f);
    }

    public void PlayReverse()
    {
        Play(-1f);
    }

    void Play(float direction)
    {
        mDirection = direction;
        if (!enabled)
        {
            enabled = true;
            mStarted = false;
        }
        Step(0f);
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        OnUpdate(mFactor);
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        GetComponent<UIRect>().alpha = Mathf.Lerp(from, to, factor);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        GetComponent<UIWidget>().color = Color.Lerp(from, to, factor);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}
