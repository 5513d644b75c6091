/*
 * Three parameterless calls that put a tracking display into initial, found or lost state.
 */
namespace Cyvezo.ARFramework
{
    /// <summary>
    /// run环境下打印触发状态文字连接
    /// </summary>
    public interface IEditorTEH
    {
        void InitState();

        void SetFound();

        void SetLost();
    }
}
