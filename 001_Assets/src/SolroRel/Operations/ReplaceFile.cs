namespace SolroRel.Operations
{
    /// <summary>
    /// 用src替换dst(dst原有的文件在撤销时恢复)，行为同CopyFile
    /// </summary>
    public class ReplaceFile : CopyFile
    {
        public ReplaceFile()
        {
        }

        public ReplaceFile(string src, string dst) : base(src, dst)
        {
        }
    }
}
