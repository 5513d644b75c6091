/*
 * What FileUtils.Read hands its callback: the outcome of one FileReader read.
 */
namespace Cyvezo.Common.Files
{
    public class FileReadResult
    {
        private readonly FileReader m_reader;

        public FileReadResult(FileReader reader, bool success, object userData)
        {
            m_reader = reader;
            Success = success;
            UserData = userData;
            Path = reader.Path;
        }

        public bool Success { get; private set; }
        public string Path { get; private set; }
        public object UserData { get; private set; }

        public byte[] ReadAllFromStream()
        {
            return m_reader.Bytes;
        }
    }
}
