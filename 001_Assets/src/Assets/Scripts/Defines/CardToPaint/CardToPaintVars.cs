namespace Assets.Scripts.Defines.CardToPaint
{
    using System.IO;

    /// <summary>
    /// 卡片涂色的存储位置(与PaintVars对应)：涂色记录color_record.bytes和截取的jpg放在RecordDir
    /// </summary>
    public static class CardToPaintVars
    {
        private const string PERSISTENT_DIRECTORY = "cardtopaint/";
        private const string RECORD_DIR = "record/";

        public static string RecordDir
        {
            get
            {
                return Path.Combine(FileVars.PersistentDataPath, PERSISTENT_DIRECTORY, RECORD_DIR);
            }
        }
    }
}
