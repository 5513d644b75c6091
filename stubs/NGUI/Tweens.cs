// Stand-in for NGUI's UITweener, TweenAlpha, TweenColor and TweenPosition (NGUI is not available
// here): a tween moves a value from `from` to `to` over `duration` seconds of game time (after
// `delay`), shaped by `method` and an optional animationCurve, in Update while the component is
// enabled. A Once tween stops at its end, disables itself and runs its onFinished list; Loop and
// PingPong run on. Values go to the object's widget/panel alpha, widget colour or local position.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    /// <summary>Applied to the eased factor when set and not empty.</summary>
    public AnimationCurve animationCurve;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    float mStartTime;
    float mFactor;
    int mDir = 1;

    public void PlayForward() => Play(true);
    public void PlayReverse() => Play(false);

    /// <summary>Runs on from the current factor in the given direction.</summary>
    public void Play(bool forward)
    {
        mDir = forward ? 1 : -1;
        if (!enabled) { enabled = true; mStarted = false; }
        Sample(mFactor, false);
    }

    /// <summary>Back to the start of the current direction (factor 0 forward, 1 in reverse), applied at once.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDir < 0 ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del) => EventDelegate.Set(onFinished, new EventDelegate(del));
    public void SetOnFinished(EventDelegate del) => EventDelegate.Set(onFinished, del);
    public void AddOnFinished(EventDelegate.Callback del) => EventDelegate.Add(onFinished, del);
    public void AddOnFinished(EventDelegate del) => EventDelegate.Add(onFinished, del);
    public void RemoveOnFinished(EventDelegate del) => onFinished.Remove(del);

    void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        if (!mStarted) { mStarted = true; mStartTime = now + delay; dt = 0f; }
        if (now < mStartTime) return;

        mFactor += (duration > 0f ? dt / duration : 1f) * mDir;
        if (style == Style.Loop)
        {
            if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDir = -mDir;
        }

        const float eps = 1e-4f;
        if (style == Style.Once && (mDir > 0 ? mFactor >= 1f - eps : mFactor <= eps))
        {
            mFactor = mDir > 0 ? 1f : 0f;
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else Sample(mFactor, false);
    }

    void Sample(float factor, bool isFinished)
    {
        float f = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn: f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f)); break;
            case Method.EaseOut: f = Mathf.Sin(0.5f * Mathf.PI * f); break;
            case Method.EaseInOut: f = f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI); break;
            case Method.BounceIn: f = 1f - Bounce(1f - f); break;
            case Method.BounceOut: f = Bounce(f); break;
        }
        if (animationCurve != null && animationCurve.length > 0) f = animationCurve.Evaluate(f);
        OnUpdate(f, isFinished);
    }

    static float Bounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Gets (or adds) the tween on the object and starts it forward from factor 0.
    /// A duration of 0 or less applies the end value at once.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T t = go.GetComponent<T>();
        if (t == null) t = go.AddComponent<T>();
        t.mStarted = false;
        t.mFactor = 0f;
        t.mDir = 1;
        t.duration = duration;
        t.enabled = true;
        return t;
    }

    protected static T Started<T>(T t) where T : UITweener
    {
        if (t.duration <= 0f) { t.Sample(1f, true); t.enabled = false; }
        return t;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect mRect;
    bool mLooked;
    float mAlpha = 1f;

    /// <summary>The alpha of the object's widget or panel (its own value when it has none).</summary>
    public float value
    {
        get
        {
            if (!mLooked) { mRect = GetComponent<UIRect>(); mLooked = true; }
            return mRect != null ? mRect.alpha : mAlpha;
        }
        set
        {
            if (!mLooked) { mRect = GetComponent<UIRect>(); mLooked = true; }
            if (mRect != null) mRect.alpha = value; else mAlpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        var t = Begin<TweenAlpha>(go, duration);
        t.from = t.value;
        t.to = alpha;
        return Started(t);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    Color mColor = Color.white;

    /// <summary>The colour of the object's widget (its own value when it has none).</summary>
    public Color value
    {
        get { var w = GetComponent<UIWidget>(); return w != null ? w.color : mColor; }
        set { var w = GetComponent<UIWidget>(); if (w != null) w.color = value; else mColor = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        var t = Begin<TweenColor>(go, duration);
        t.from = t.value;
        t.to = color;
        return Started(t);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value { get => transform.localPosition; set => transform.localPosition = value; }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var t = Begin<TweenPosition>(go, duration);
        t.from = t.value;
        t.to = pos;
        return Started(t);
    }
}
