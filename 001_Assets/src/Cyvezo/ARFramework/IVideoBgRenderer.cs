/*
 * External video background renderer contract with paired, parameterless Init and Deinit calls.
 */
namespace Cyvezo.ARFramework
{
    /// <summary>
    /// 接口：外部的背景渲染器
    /// </summary>
    public interface IVideoBgRenderer
    {
        void Init();

        void Deinit();
    }
}
