/*
 * Holds Vuforia start-up options as plain fields with no logic: the license key, delayed dataset
 * loading, camera mode and direction, image and object tracking limits, background mirroring and
 * world-centre setup.
 */
using UnityEngine;
using Vuforia;

namespace Cyvezo.ARFramework.Qualcomm {
	public class VuforiaSettings {
		public string vuforiaLicenseKey;// vuforia的license key
		public bool delayedLoadingObjectDatasets = false;//是否延迟加载 目标数据集
		public CameraDevice.CameraDeviceMode cameraDeviceMode; // vuforia初始化的相机质量
		public CameraDevice.CameraDirection cameraDirection = CameraDevice.CameraDirection.CAMERA_DEFAULT;

		public int maxTrackedImages = 1;		// 最大识别图片数量
		public int maxTrackedObjects = 1;	// 最大识别物体数量

		public VuforiaRenderer.VideoBackgroundReflection mirrorVideoBackground;
		public VuforiaAbstractBehaviour.WorldCenterMode worldCenterMode;
		public TrackableBehaviour worldCenter;
	}
}
