namespace Cyvezo.NGUI
{
    /// <summary>
    /// UI对话框出现后如何加显示
    /// DoNothing：不产生消失效果
    /// HideOther：让原来的窗口隐藏
    /// </summary>
    public enum UIWindowShowMode : int
    {
        DoNothing = 0,
        HideOther = 1
    }

    /// <summary>
    /// UI对话框的种类
    /// Normal：普通对话框
    /// Popup：从底部跳出的对话框
    /// </summary>
    public enum UIWindowType : int
    {
        Normal = 0,
        Popup  = 1
    }
}
