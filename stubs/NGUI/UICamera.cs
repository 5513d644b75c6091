// Stand-in for NGUI's UICamera (NGUI is not available here): the event camera of the UI. Nothing
// is ray-cast; the host says which object a touch hits and UICamera delivers the touch messages to
// that object's components the way NGUI does (SendMessage of OnPress/OnSelect/OnClick/OnDoubleClick,
// OnDragStart/OnDrag/OnDragEnd), which reach UIEventListener, UIButton and the app's own OnClick.
// Host entry points: HostTap(go) and HostDrag(go, delta).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The touch being delivered (null between deliveries).</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public GameObject current;
        public GameObject pressed;
    }

    public static BetterList<UICamera> list = new BetterList<UICamera>();
    public static MouseOrTouch currentTouch;
    public static UICamera current;
    public static GameObject hoveredObject;

    public LayerMask eventReceiverMask = -1;
    public float mouseClickThreshold = 10f;
    public float touchClickThreshold = 40f;

    Camera mCam;
    public Camera cachedCamera => mCam != null ? mCam : (mCam = GetComponent<Camera>());

    /// <summary>The first enabled UICamera: the one that handles the events.</summary>
    public static UICamera eventHandler => list.size > 0 ? list.buffer[0] : null;
    public static Camera mainCamera => eventHandler != null ? eventHandler.cachedCamera : null;

    /// <summary>True while a touch on a UI object is being delivered.</summary>
    public static bool isOverUI => currentTouch != null && currentTouch.current != null;

    static GameObject mSelected;

    // Engine reset (between tests): no cameras, no touch, no selection.
    static UICamera()
    {
        EngineHost.OnReset += () => { list = new BetterList<UICamera>(); End(); mSelected = null; mLastClick = null; };
    }

    /// <summary>The object with the keyboard focus; changing it sends OnSelect(false) / OnSelect(true).</summary>
    public static GameObject selectedObject
    {
        get => mSelected;
        set
        {
            if (mSelected == value) return;
            var old = mSelected;
            mSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    static void Notify(GameObject go, string message, object arg)
    {
        if (go == null || !go.activeInHierarchy) return;
        HutongGames.PlayMaker.FsmEventData.FromNGUI(go, arg); // the sender and value an FSM event sent from this message carries
        go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>As a ray-cast would: only active objects of visible panels are hit, and a button
    /// switched off with isEnabled = false has no hit area.</summary>
    static bool Hits(GameObject go, string what)
    {
        string why = go == null ? "no object" : !go.activeInHierarchy ? "object is not active"
            : InInvisiblePanel(go.transform) ? "its panel is invisible"
            : System.Array.Exists(go.GetComponents<UIButton>(), b => !b.hitAreaOn) ? "button is disabled" : null;
        if (why == null) return true;
        Debug.Log("UICamera: " + what + " on " + (go == null ? "null" : go.name) + " ignored: " + why);
        return false;
    }

    /// <summary>True under a panel of alpha 0, which NGUI neither draws nor hits.</summary>
    static bool InInvisiblePanel(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var panel = t.GetComponent<UIPanel>();
            if (panel != null && panel.alpha <= 0f) return true;
        }
        return false;
    }

    static float mLastClickTime = float.MinValue;
    static GameObject mLastClick;

    /// <summary>Host: a tap (press and release without moving) on `go`. Sends OnPress(true), selects
    /// the object (OnSelect), OnPress(false), OnClick, and OnDoubleClick when the previous tap hit the
    /// same object less than 0.35 s (game time) ago. A disabled button or inactive object gets nothing.</summary>
    public static void HostTap(GameObject go)
    {
        if (!Hits(go, "tap")) return;
        Begin(go, Vector2.zero);
        try
        {
            Notify(go, "OnPress", true);
            selectedObject = go;
            Notify(go, "OnPress", false);
            Notify(go, "OnClick", null);
            float now = Time.realtimeSinceStartup;
            if (mLastClick == go && now - mLastClickTime < 0.35f)
            {
                Notify(go, "OnDoubleClick", null);
                mLastClick = null;
            }
            else { mLastClick = go; mLastClickTime = now; }
        }
        finally { End(); }
    }

    /// <summary>Host: a drag that starts on `go` and moves by `delta` (pixels) before release. Sends
    /// OnPress(true), selects the object, OnDragStart, OnDrag(delta), OnDragEnd, OnPress(false); no click.</summary>
    public static void HostDrag(GameObject go, Vector2 delta)
    {
        if (!Hits(go, "drag")) return;
        Begin(go, delta);
        try
        {
            Notify(go, "OnPress", true);
            selectedObject = go;
            Notify(go, "OnDragStart", null);
            Notify(go, "OnDrag", delta);
            Notify(go, "OnDragEnd", null);
            Notify(go, "OnPress", false);
            mLastClick = null;
        }
        finally { End(); }
    }

    static void Begin(GameObject go, Vector2 delta)
    {
        currentTouch = new MouseOrTouch { current = go, pressed = go, delta = delta, pos = delta };
        current = eventHandler;
        hoveredObject = go;
    }

    static void End()
    {
        currentTouch = null;
        current = null;
        hoveredObject = null;
    }
}
