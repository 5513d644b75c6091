// Stand-in for NGUI's UIEventListener (NGUI is not available here): a component that turns the
// touch messages UICamera sends to its object (OnClick, OnDoubleClick, OnDragStart, OnDrag,
// OnDragEnd) into delegate calls.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;

    void OnClick() { onClick?.Invoke(gameObject); }
    void OnDoubleClick() { onDoubleClick?.Invoke(gameObject); }
    void OnDragStart() { onDragStart?.Invoke(gameObject); }
    void OnDrag(Vector2 delta) { onDrag?.Invoke(gameObject, delta); }
    void OnDragEnd() { onDragEnd?.Invoke(gameObject); }

    /// <summary>The listener of the object, added if it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        var l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }
}
