namespace SolroRel.ABSystem
{
    /// <summary>
    /// STATE_NONE is 0, so a new entry starts out not yet loaded.
    /// </summary>
    public enum LoadState
    {
        /// <summary>
        /// 未加载
        /// </summary>
        STATE_NONE = 0,

        /// <summary>
        /// 加载中
        /// </summary>
        STATE_LOADING,

        /// <summary>
        /// 加载失败
        /// </summary>
        STATE_ERROR,

        /// <summary>
        /// 加载完成
        /// </summary>
        STATE_COMPLETED,

    }
}
