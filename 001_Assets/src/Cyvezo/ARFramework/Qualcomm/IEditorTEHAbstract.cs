/*
 * Declares setup calls for taking settings from an image target behaviour and for setting the
 * dataset file path.
 */
namespace Cyvezo.ARFramework.Qualcomm
{
    public interface IEditorTEHAbstract
    {
        void SetFromImageTargetBehavior();

        /// <summary>
        /// 设置数据集文件
        /// </summary>
        /// <param name="dataset"></param>
        void SetDataSetPath(string dataset);

    }

}
