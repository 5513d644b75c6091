using UnityEngine;

namespace Cyvezo.ARFramework
{
    /// <summary>
    /// 标记锚物体的接口
    /// </summary>
    public interface ITrackableResultObject
    {
        /// <summary>
        /// 锚物体被发现时调用
        /// </summary>
        void OnTrackingFound();

        /// <summary>
        /// 当锚物体丢失时调用
        /// </summary>
        void OnTrackingLost();

        Transform Trans { get; }

        /// <summary>
        /// 被关联产品的函数
        /// </summary>
        void SetResource(GameObject res);

        /// <summary>
        /// 被用来清除产品的函数
        /// </summary>
        void OnClearRes();
    }
}
