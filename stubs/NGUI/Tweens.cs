// Stand-in for NGUI's tweens: after PlayForward (or PlayReverse) they move their value from `from` to `to`
// (or back) over `duration` seconds, unscaled by default, then run their finished callbacks.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();
    // as the inspector sets it: a method of a scene object's script, called by name
    public MonoBehaviour target;
    public string methodName;
    Callback callback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { callback = call; }
    public void Execute() { if (callback != null) callback(); else if (target != null) target.SendMessage(methodName); }
}

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    float factor;
    int direction = 1;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    public void AddOnFinished(EventDelegate.Callback callback) { onFinished.Add(new EventDelegate(callback)); }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    public void Play(bool forward)
    {
        direction = forward ? 1 : -1;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        factor = direction > 0 ? 0f : 1f;
        OnUpdate(factor);
    }

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        factor = Mathf.Clamp01(duration > 0f ? factor + direction * delta / duration : (direction > 0 ? 1f : 0f));
        OnUpdate(factor);
        if ((direction > 0 && factor >= 1f) || (direction < 0 && factor <= 0f))
        {
            enabled = false;
            foreach (EventDelegate callback in onFinished.ToArray()) callback.Execute();
        }
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void OnUpdate(float factor) { transform.localPosition = from + (to - from) * factor; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void OnUpdate(float factor) { transform.localScale = from + (to - from) * factor; }
}
