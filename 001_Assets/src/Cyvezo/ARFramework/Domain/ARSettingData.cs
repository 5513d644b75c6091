using System;

namespace Cyvezo.ARFramework.Domain
{
    /// <summary>
    /// Stored as JSON by ARSettings, so renaming a field loses saved values.
    /// </summary>
    [Serializable]
    public class ARSettingData
    {
        /// <summary>
        /// 0 自动
        /// 1 无限远模式
        /// 2 微距模式
        /// </summary>
        public byte focusMode = 0; 
    }
}
