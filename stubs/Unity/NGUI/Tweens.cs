// Stand-in for NGUI 3 (Tasharen, global namespace): only the members the client scripts call; plain state, no rendering.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback in an NGUI list, such as a tween's onFinished.</summary>
public class EventDelegate
{
    public delegate void Callback();
    readonly Callback callback;

    public EventDelegate(Callback call) { callback = call; }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var d in list.ToArray()) d.callback();
    }
}

/// <summary>
/// Base of the tweens. Playing jumps to the end value at once (nothing is drawn); the duration only
/// decides when UIPlayTween reports the end.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1;

    /// <summary>Applies the start value.</summary>
    public void ResetToBeginning() { Apply(false); }

    /// <summary>Takes the current value as the start value.</summary>
    public virtual void SetStartToCurrentValue() { }

    /// <summary>Applies the end value (forward) or the start value.</summary>
    internal abstract void Apply(bool forward);
}

/// <summary>Moves the local position from one point to another.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from, to;
    public override void SetStartToCurrentValue() { from = transform.localPosition; }
    internal override void Apply(bool forward) { transform.localPosition = forward ? to : from; }
}

/// <summary>Changes the widget's width.</summary>
public class TweenWidth : UITweener
{
    public int from, to;
    public override void SetStartToCurrentValue() { from = GetComponent<UIWidget>().width; }
    internal override void Apply(bool forward) { GetComponent<UIWidget>().width = forward ? to : from; }
}

/// <summary>Changes the widget's height.</summary>
public class TweenHeight : UITweener
{
    public int from, to;
    public override void SetStartToCurrentValue() { from = GetComponent<UIWidget>().height; }
    internal override void Apply(bool forward) { GetComponent<UIWidget>().height = forward ? to : from; }
}

/// <summary>Changes the widget's or panel's alpha.</summary>
public class TweenAlpha : UITweener
{
    public float from, to = 1;
    public override void SetStartToCurrentValue() { from = GetComponent<UIRect>().alpha; }
    internal override void Apply(bool forward) { GetComponent<UIRect>().alpha = forward ? to : from; }
}

/// <summary>
/// Plays the tweens of a target (this object unless set) and its children, turning the target on
/// first, and runs onFinished once the longest tween's duration has passed.
/// </summary>
public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    public void Play(bool forward)
    {
        GameObject target = tweenTarget != null ? tweenTarget : gameObject;
        if (forward) target.SetActive(true);
        float longest = 0;
        Apply(target.transform, forward, ref longest);
        Invoke("Finished", longest);
    }

    static void Apply(Transform t, bool forward, ref float longest)
    {
        foreach (var tw in t.gameObject.GetComponents<UITweener>())
        {
            tw.Apply(forward);
            longest = Mathf.Max(longest, tw.duration);
        }
        foreach (var child in t.children.ToArray()) Apply(child, forward, ref longest);
    }

    void Finished() { EventDelegate.Execute(onFinished); }
}

/// <summary>Plays an animation clip; clips are editor assets, so it reports the end on the next frame.</summary>
public class UIPlayAnimation : MonoBehaviour
{
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    public void Play(bool forward, bool onlyIfDifferent) { Invoke("Finished", 0); }

    void Finished() { EventDelegate.Execute(onFinished); }
}
