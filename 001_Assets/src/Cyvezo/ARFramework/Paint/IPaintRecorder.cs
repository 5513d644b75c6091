using UnityEngine;

namespace Cyvezo.ARFramework.Paint
{
	/// <summary>
	/// 记录绘图纹理的接口
	/// </summary>
    public interface IPaintRecorder
	{
		/// <summary>
		/// 查询是否保存过草图
		/// </summary>
        bool HasRecord(string trackableName);

		/// <summary>
		/// 根据target name，查询数据
		/// </summary>
		/// <returns>The record.</returns>
		/// <param name="trackableName">Ar name.</param>
		RecordData GetRecord(string trackableName);

		/// <summary>
		/// 载入草图纹理，异步载入
		/// </summary>
        bool GetTexture(string trackableName, TextureRequestCallback callback);

		/// <summary>
		/// 保存当前视图中的绘制贴图
		/// </summary>
		/// <param name="trackableName">Target.</param>
        bool Save(string trackableName,
                  Texture2D texture,
                  Vector2   scale,
                  Matrix4x4 mvpMatrix);
	}
}
