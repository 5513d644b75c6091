namespace Assets.Scripts.Test
{
	/// <summary>
	/// 动画相关的测试。
	/// </summary>
	class AnimatorEventTestEntry : AppEntryForTest
	{
	}
}
