namespace Cyvezo.ARFramework
{
    public enum CameraDirection : int
    {
        /// <summary>
        /// 前向摄像
        /// </summary>
        Front = 0,

        /// <summary>
        /// 后向摄像
        /// </summary>
        Back = 1,

        /// <summary>
        /// 未知状态
        /// </summary>
        Unknown = 2
    }
}
