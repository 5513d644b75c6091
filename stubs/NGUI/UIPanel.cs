// Stand-in for NGUI's UIPanel (NGUI is not available here): the root of a group of widgets. It keeps
// its alpha and depth; UIPanel.list holds the enabled panels of active objects (what a `look` at the
// screen reads). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public static List<UIPanel> list = new List<UIPanel>();

    static UIPanel() { EngineHost.OnReset += () => list.Clear(); }

    [SerializeField] float mAlpha = 1f;
    public int depth;

    public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }

    /// <summary>The camera that draws the panel: the first UICamera's camera.</summary>
    public Camera anchorCamera => UICamera.mainCamera;

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }
}
