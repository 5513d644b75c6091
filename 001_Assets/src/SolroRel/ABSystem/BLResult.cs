/*
 * Carries the outcome of one load: an error code, a message and the loader that produced it, all
 * set only through the constructor.
 */
namespace SolroRel.ABSystem
{
    /// <summary>
    /// BLResult
    /// </summary>
    public class BLResult   
	{
        /// <summary>
        /// Complete passes zero for success; any nonzero code makes OnComplete handlers receive
        /// null.
        /// </summary>
        public BLResult(short error,string message,AssetBundleLoader loader)
        {
            ErrorCode = error;
            Message = message;
            Loader = loader;
        }

        /// <summary>
        /// 错误值
        /// </summary>
        public short ErrorCode { get; private set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// 加载器
        /// </summary>
        public AssetBundleLoader Loader { get; private set; }
	}
}
