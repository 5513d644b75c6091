namespace Cyvezo.ARFramework.Qualcomm
{
	/// <summary>
	/// Vuforia trackable,Editor 调试接口
	/// </summary>
	public interface IEditorVuforiaImageTEH
	{
		/// <summary>
		/// 设置成image target的行为
		/// </summary>
		void SetFromImageTargetBehavior();

		/// <summary>
		/// 设置追踪图依赖的目录
		/// </summary>
		/// <param name="dataset">Dataset.</param>
		void SetDataSetPath(string dataset);
	}
}
