/*
 * Kinds of version change detected: none, incremental, a required store upgrade, or an optional
 * store upgrade.
 */
namespace SolroRel.Updater
{
    // 版本更新状态
    public enum UpdateState : int
    {
        US_NOT_CHANGE = 0,            // 已经是最新，无更新
        US_UPDATE,                    // 版本增量升级
        US_UPDATE_FROM_STORE,         // 商店完整升级
        US_UPDATRE_FROM_STORE_OPTIONAL//商店选择性升级
    }
}
