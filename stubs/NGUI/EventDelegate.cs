// Stand-in for NGUI's EventDelegate (NGUI is not available here): a wrapper around a parameterless
// callback, kept in lists (UIInput.onChange, UITweener.onFinished, ...) that are run in order.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;
    /// <summary>Removed from its list when it has run once.</summary>
    public bool oneShot;

    public EventDelegate(Callback call) { mCallback = call; }

    public bool Execute()
    {
        if (mCallback == null) return false;
        mCallback();
        return true;
    }

    public override bool Equals(object obj) => obj is EventDelegate d && d.mCallback == mCallback;
    public override int GetHashCode() => mCallback == null ? 0 : mCallback.GetHashCode();

    /// <summary>Runs every delegate of the list in order (over a copy, so handlers may change the
    /// list); one-shot delegates are taken out of the list before they run.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var d in list.ToArray())
        {
            if (d == null) continue;
            if (d.oneShot) list.Remove(d);
            d.Execute();
        }
    }

    /// <summary>Adds the callback unless the list already holds it; returns its delegate.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        var ed = new EventDelegate(callback);
        int i = list.IndexOf(ed);
        if (i >= 0) return list[i];
        list.Add(ed);
        return ed;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list != null && ev != null && !list.Contains(ev)) list.Add(ev);
    }

    public static void Set(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return;
        list.Clear();
        if (ev != null) list.Add(ev);
    }
}
