/*
 * Base class for tracking result logic that PaintResultObject notifies through InternalShow
 * whenever it shows its painting.
 */
using Cyvezo.Common;

namespace Cyvezo.ARFramework.Paint
{
    /// <summary>
    /// 为涂色记录设计的Logic基类
    /// </summary>
    public abstract class PaintResultLogicAbstract : TrackableResultLogicAbstract
    {
        protected PaintResultLogicAbstract() : base()
        {
        }
 
        internal void InternalShow()
        {
            OnShow();
        }

        protected virtual void OnShow()
        {
        }
    }
}
