namespace Common.Assets
{
    /// <summary>
    /// Where the assets of one family are found: format is the Resources path with {0} for the
    /// asset name; sourceDir and exts describe the source folder and file extensions.
    /// </summary>
    public class AssetFamilyPathInfo
    {
        public string format;
        public string sourceDir;
        public string[] exts;
    }
}
