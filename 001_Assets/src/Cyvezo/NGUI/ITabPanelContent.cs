/*
 * Tab panel content exposes a visibility flag plus gameObject and transform, which a MonoBehaviour
 * already provides by those names.
 */
using UnityEngine;

namespace Cyvezo.NGUI
{
    /// <summary>
    /// 在UIAutoTabPanel里的UI组件要实现的接口
    /// </summary>
    public interface ITabPanelContent
    {
        bool PanelVisible { get; set; }

        GameObject gameObject { get; }

        Transform transform { get; }
    }
}
