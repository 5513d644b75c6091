using System;

namespace Assets.Scripts.Logicals.Hub.UI
{
    /// <summary>
    /// 【矩形按钮】UI内部资源：三个状态对应的图片
    /// </summary>
    [Serializable]
    public sealed class ProductUIResData
    {
        /// <summary>
        /// 产品正确名称（及激活加密用产品标识）
        /// </summary>
        public string nameIcon;
        /// <summary>
        /// 可激活的图片
        /// </summary>
        public string normalIcon;
        /// <summary>
        /// 已激活的图片
        /// </summary>
        public string disabledIcon;
    }
}
