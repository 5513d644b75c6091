using UnityEngine;

namespace Cyvezo.ARFramework.Paint
{
	/// <summary>
	/// 绘画提示条
	/// </summary>
	public interface IPaintTipbox
	{
		/// <summary>
		/// 初始化，添加到parent父物体下
		/// </summary>
		/// <param name="parent">parent属性</param>
		void Init(Transform parent, Vector2 size);

		/// <summary>
		/// 重设显示状态，每次识别时调用
		/// </summary>
		void Reset();

		/// <summary>
		/// 消失
		/// </summary>
		void Fadeout();

		/// <summary>
		/// 当识别达到要求时执行
		/// </summary>
		void DoOnQualified();
	}
}
