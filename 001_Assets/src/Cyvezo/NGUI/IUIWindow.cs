/*
 * A UI component that also raises a parameterless OnClose event.
 */
using System;

namespace Cyvezo.NGUI
{
    /// <summary>
    /// NGUI窗口模型的抽象接口
    /// </summary>
    public interface IUIWindow
        :IUIComponent
    {
        event Action OnClose;
    }
}
