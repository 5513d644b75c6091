/*
 * Overall outcome of an update run, where UR_OK is zero.
 */
namespace SolroRel.Updater
{
    public enum UpdateResult:int
    {
        UR_OK = 0,                       // 更新成功
        UR_FAILED,                       // 更新失败
        UR_UPDATE_FROM_STORE_OPTIONAL    // 可选择更新
    }
}
