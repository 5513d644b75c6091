/*
 * Anchors an NGUI widget's four edges to one reference transform in a single call.
 */
using UnityEngine;

namespace Cyvezo.NGUI
{
    public static class CyvezoNGUITools
    {
        public static void Align(UIWidget target, Transform reference, float relative, int absolute, UIRect.AnchorUpdate updateMode)
        {
            var temp = new UIRect.AnchorPoint();
            temp.target = reference;
            temp.relative = relative;
            temp.absolute = absolute;
            // All four sides receive the same target, relative and absolute values.
            target.leftAnchor = temp;
            target.topAnchor = temp;
            target.rightAnchor = temp;
            target.bottomAnchor = temp;
            // Anchors are reset and updated once before the update mode is set, so the widget
            // takes its new position at once.
            target.ResetAnchors();
            target.UpdateAnchors();
            target.updateAnchors = updateMode;
        }
    }
}
