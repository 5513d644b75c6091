using UnityEngine;

namespace Cyvezo.ARFramework
{
    /// <summary>
    /// 全局的通用参数
    /// </summary>
    public interface ITouchControlGlobalParams
    {
        /// <summary>
        /// 滑动识别缩放触发手势的灵敏度，越小越明显
        /// </summary>
        float ScaleSensitive { get; }

        /// <summary>
        /// 滑动识别触发手势x轴旋转的灵敏度
        /// </summary>
        float RotationX_Sensitive { get; }

        /// <summary>
        /// 滑动识别触发手势y轴选旋转灵敏度
        /// </summary>
        float RotationY_Sensitive { get; }

        float MoveSpeed { get; }

        float ScaleSpeed { get; }

        float RotationX_Speed { get; }

        float RotationY_Speed { get; }
    }


    /// <summary>
    /// 每一个模型的缩放，移动，旋转查询参数
    /// </summary>
    public interface ITouchControlParam
    {
        /// <summary>
        /// 模型终点缩放倍率的最小值
        /// </summary>
        float MinScale { get; }

        /// <summary>
        /// 模型终点缩放倍率的最大值
        /// </summary>
        float MaxScale { get; }

        /// <summary>
        /// 模型Y轴旋转的下限
        /// </summary>
        float RotationY_Lowerlimit { get; }

        /// <summary>
        /// 模型Y轴旋转的上限
        /// </summary>
        float RotationY_Upperlimit { get; }

        /// <summary>
        /// 模型的初始化在父物体下的距离
        /// 背景为相机，那么该值就是相机与模型的距离
        /// </summary>
        float Start_Cam_Distance { get; }

        /// <summary>
        /// 模型初始化时绕Y轴的角度
        /// </summary>
        float Start_RotationY { get; }

        /// <summary>
        /// 模型初始化时绕x轴的角度
        /// </summary>
        float Start_RotationX { get; }

        /// <summary>
        /// 摄像机父物体的位置坐标
        /// </summary>
        Vector3 CameraRootPosition { get; }
    }
}
