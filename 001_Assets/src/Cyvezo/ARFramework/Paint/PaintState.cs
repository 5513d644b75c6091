namespace Cyvezo.ARFramework.Paint
{
	/// <summary>
	/// 绘图识别状态
	/// </summary>
	public enum PaintState
	{
		Found,     // 不满足标准但找到识别物
		Qualified, // 达到标准的识别
		ResReady,  // 涂料资源准备完毕
		Lost       // 丢失，与开始追踪状态相同
	}
}
