namespace SolroRel.Updater.Model
{
    /// <summary>
    /// 版本：代码版本号(如"1.2.0")与资源版本号
    /// </summary>
    public class ResVersion
    {
        public ResVersion(string version, int resVer)
        {
            Version = version;
            ResVer = resVer;
        }

        public string Version { get; private set; }

        public int ResVer { get; private set; }

        public override string ToString()
        {
            return string.Format("{0},{1}", Version, ResVer);
        }
    }
}
