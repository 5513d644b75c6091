// Stand-in for NGUI's NGUITools (NGUI is not available here): the hierarchy helpers the code calls –
// child objects, widgets, depth shifts, activation and destruction – done on the engine stand-in.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child of `parent` (same layer, local transform reset).</summary>
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject("GameObject");
        if (parent != null)
        {
            var t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>A new child holding a widget of type T, drawn above the widgets already under `go`.</summary>
    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        int depth = -1;
        foreach (var w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
        var child = AddChild(go);
        child.name = typeof(T).Name;
        var widget = child.AddComponent<T>();
        widget.depth = depth + 1;
        return widget;
    }

    /// <summary>Shifts the depth of the panels under `go` or, when there are none, of its widgets.</summary>
    public static void AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null) return;
        var panels = go.GetComponentsInChildren<UIPanel>(true);
        if (panels.Length > 0) foreach (var p in panels) p.depth += adjustment;
        else foreach (var w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    /// <summary>Destroys the object; a GameObject leaves its parent at once.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is GameObject go) go.transform.parent = null;
        Object.Destroy(obj);
    }
}
