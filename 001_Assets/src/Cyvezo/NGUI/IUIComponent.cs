/*
 * Common shape of an NGUI-based UI element: visibility, width and height, cached transform,
 * settable draw depth, and pivot.
 */
using UnityEngine;

namespace Cyvezo.NGUI
{
    public interface IUIComponent
    {
        bool Show { get; set; }

        float Width { get; }

        float Height { get; }

        Transform CachedTransform { get; }

        int Depth { get; set; }

        UIWidget.Pivot Pivot { get; }
    }
}
