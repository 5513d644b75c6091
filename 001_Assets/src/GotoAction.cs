/*
 * Base for GotoFlag children. GotoFlag calls OnGoto directly each update until it returns AS_END.
 * This default ends at once.
 */
using System;
using Assets.Scripts.Sys.Storyboard;

/// <summary>
/// Goto事件的子事件执行者
/// 之所以设计这么一种事件是为了方便动画编辑
/// </summary>
public class GotoAction : Assets.Scripts.Sys.Storyboard.Action
{
    /// <summary>
    /// 跳转时执行
    /// </summary>
    /// <returns>动作的执行状态</returns>
    public virtual ActionStatus OnGoto()
    {
        return ActionStatus.AS_END;
    }
}
