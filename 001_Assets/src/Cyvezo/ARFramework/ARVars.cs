/*
 * Holds string constants for the model root name and the touch collider tag.
 */
using UnityEngine;

namespace Cyvezo.ARFramework
{
    /// <summary>
    /// AR方面的通用变量定义
    /// </summary>
    public class ARVars
    {
        public const string TOUCH_MODEL_CENTER = "_ModelRoot_";
        public const string TAG_TOUCH_COLLIDER = "_AR_TouchCollider";
    }
}
