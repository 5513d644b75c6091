namespace SolroRel.ABSystem
{
    /// <summary>
    /// Values are bit flags, so RootAsset is 1|2 = 3; Standalone (4) is kept separate from that
    /// combination.
    /// </summary>
    public enum AssetBundleExportType
    {
        /// <summary>
        /// 只导出Asset资源
        /// </summary>
        Asset = 1,

        /// <summary>
        /// 只导出Root资源
        /// </summary>
        Root = 2,


        /// <summary>
        /// 导出仅依赖Asset资源的Root资源
        /// </summary>
        Standalone = 4,


        //导出Asset+Root资源 本质是为了解决Asset被Root共享或重复引用的问题.
        RootAsset = Root | Asset,

    }
}
