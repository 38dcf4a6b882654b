// Stand-in for LeanTween: float value tweens that run on the frame loop (EngineLoop.Update), eased, with update and complete callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only a few of LeanTween's ease types, while the library also has others, such as easeInQuad and
/// easeOutElastic.
/// </summary>
public enum LeanTweenType
{
    notUsed,
    linear,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeOutBounce,
    punch,
}

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget;
    internal float from;
    internal float to;
    internal float time;
    internal float delay;
    internal float passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action<float> onUpdate;
    internal Action onComplete;
    internal bool pingPong;
    internal bool ignoreTimeScale;
    internal bool cancelled;

    public int id { get; internal set; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    // Runs in real time, so it moves on while Time.timeScale is 0.
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        ignoreTimeScale = useUnScaledTime;
        return this;
    }

    // Back and forth between from and to for ever; never completes.
    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    // One frame: false when the tween has ended.
    internal bool Advance()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return true;
            dt = -delay;
            delay = 0f;
        }
        passed += dt;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        // A punch swings away from 'from' by 'to' and settles back on 'from'.
        float value = ease == LeanTweenType.punch ? from + to * LeanTween.Ease(ease, ratio) : from + (to - from) * LeanTween.Ease(ease, ratio);
        onUpdate?.Invoke(value);
        if (ratio < 1f || cancelled) return !cancelled;
        if (pingPong)
        {
            if (ease != LeanTweenType.punch) (from, to) = (to, from);
            passed = 0f;
            return true;
        }
        return false;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static int _nextId;

    static LeanTween()
    {
        EngineLoop.Update += Update;
        EngineLoop.Resetting += _tweens.Clear;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        // Ids count up from 1, and the list grows with no cap on how many tweens run at once,
        // while LeanTween takes its tweens from a pool of fixed size.
        var tween = new LTDescr
        {
            id = ++_nextId,
            target = gameObject,
            hasTarget = !ReferenceEquals(gameObject, null),
            from = from,
            to = to,
            time = time,
        };
        _tweens.Add(tween);
        return tween;
    }

    public static void cancel(GameObject gameObject)
    {
        cancel(gameObject, false);
    }

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        foreach (LTDescr tween in _tweens.ToArray())
        {
            if (tween.hasTarget && tween.target == gameObject) Cancel(tween, callOnComplete);
        }
    }

    public static void cancel(GameObject gameObject, int uniqueId)
    {
        LTDescr tween = _tweens.Find(t => t.id == uniqueId);
        if (tween != null && tween.hasTarget && tween.target == gameObject) Cancel(tween, false);
    }

    public static void cancel(int uniqueId)
    {
        LTDescr tween = _tweens.Find(t => t.id == uniqueId);
        if (tween != null) Cancel(tween, false);
    }

    private static void Cancel(LTDescr tween, bool callOnComplete)
    {
        tween.cancelled = true;
        _tweens.Remove(tween);
        if (callOnComplete) tween.onComplete?.Invoke();
    }

    // Once a frame: each tween that started before this frame moves on; a finished one calls its complete callback.
    private static void Update()
    {
        foreach (LTDescr tween in _tweens.ToArray())
        {
            if (tween.cancelled) continue;
            if (tween.hasTarget && tween.target == null)
            {
                // Its object was destroyed.
                _tweens.Remove(tween);
                continue;
            }
            if (tween.Advance()) continue;
            if (tween.cancelled) continue;
            _tweens.Remove(tween);
            tween.onComplete?.Invoke();
        }
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic:
                return t * t * t;
            case LeanTweenType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeOutBounce:
                return Bounce(t);
            case LeanTweenType.punch:
                // A damped swing: out, back past the start, and settled at 0 when t is 1.
                return Mathf.Sin(t * Mathf.PI * 4f) * (1f - t) * (1f - t);
            default:
                return t;
        }
    }

    // Falls to 1 and bounces three times, each bounce smaller.
    private static float Bounce(float t)
    {
        const float k = 7.5625f;
        if (t < 1f / 2.75f) return k * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }
}
