/*
 * Declares a single parameterless method, SetFromChildCamera, that returns nothing.
 */
namespace Cyvezo.ARFramework
{
    /// <summary>
    /// 在run环境下让cubemark成为camera的子目录
    /// 或者像追踪一样出现画面，便于调试
    /// </summary>
    public interface IEditorTrackableResultObject
    {
        void SetFromChildCamera();
    }
}
