using UnityEngine;

namespace Cyvezo.ARFramework
{
	public interface ARSdk
	{
        /// <summary>
        /// 强制触发聚焦
        /// </summary>
        void TriggerFocus();

        /// <summary>
        /// 持续聚焦
        /// </summary>
		void EnableContinuousAutoFocus();

        bool IsInitialized { get; }

        /// <summary>
        /// 设置聚焦模式
        /// </summary>
		bool SetFocusMode(byte mode);

        /// <summary>
        /// 将视频前景渲染寄存器设置默认状态
        /// </summary>
		void DefaultVideoBackground();

		/// <summary>
		/// 设置注册自定义视频渲染流程
		/// </summary>
		/// <param name="renderer">Custom video background renderer.</param>
		bool SetCustomVideoBgRenderer(IVideoBgRenderer renderer);

		/// <summary>
		/// 是否让背景视频产生镜像
		/// </summary>
		/// <param name="on">If set to <c>true</c> on.</param>
		void VideoBackgroundReflection(bool on);

		/// <summary>
		/// 视频背景镜像化的切换，当IOS下，两个镜像切换会导致画面错乱，
		/// 所以要维护镜像方向
		/// </summary>
		void ToggleVideoBgReflection();

        /// <summary>
        /// Enable the device tracker and the SDK platform
        /// </summary>
        void Enable();

        /// <summary>
        /// Disable the device tracker and the native SDK platform
        /// </summary>
        void Disable();

        /// <summary>
        /// Device Tracker State
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// 停止主摄像头追踪，但摄像头可以继续输出图像
        /// </summary>
        void StopTrack();

        /// <summary>
        /// 启动摄像头追踪
        /// </summary>
        void StartTrack();

        /// <summary>
        /// 关闭摄像头，无法追踪也无法输出图像
        /// </summary>
        void StopCamera();

        /// <summary>
        /// Start the capture device
        /// </summary>
        void StartCamera();

        /// <summary>
        /// 查询当前摄像头朝向
        /// </summary>
        CameraDirection GetCameraDirection();

        /// <summary>
        /// 设置摄像头朝向
        /// </summary>
        bool SetCameraDirection(CameraDirection direction);

        /// <summary>
        /// 转换摄像头朝向
        /// </summary>
        bool ToggleCameraDirection();

		/// <summary>
		/// Enable or disable the torch
		/// </summary>
		/// <param name='on'>the camera torch mode</param>
		/// <returns>Returns true if the operation is successful</returns>
		bool SetFlash(bool on);

		/// <summary>
		/// True when the device is tracking any target
		/// </summary>
		bool IsTrackActive();

		Camera Camera { get; }
	}
}
