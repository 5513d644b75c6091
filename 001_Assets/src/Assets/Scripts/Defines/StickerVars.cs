namespace Assets.Scripts.Defines
{
    using System.IO;

    /// <summary>
    /// 魔法贴纸的路径：录音(db.bytes和每个贴纸一个录音文件)放在持久化目录下
    /// </summary>
    public class StickerVars
    {
        private const string MIC_RECORD_DIR = "sticker/record/";

        /// <summary>
        /// 录音目录，以'/'结尾(文件名直接接在后面)
        /// </summary>
        public static string MicRecordDir
        {
            get { return Path.Combine(FileVars.PersistentDataPath, MIC_RECORD_DIR); }
        }
    }
}
