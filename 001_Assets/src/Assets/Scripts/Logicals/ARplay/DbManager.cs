using Cyvezo.Common;

namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// 数据表：ARPlay包配置PACKAGE.bytes（FileVars.GetDbfRootPath()下，Json格式），由其Load读取
    /// </summary>
    public static class DbManager
    {
        private static ARPlayPackageResDbf s_packages;

        public static ARPlayPackageResDbf Packages
        {
            get { return s_packages ?? (s_packages = new ARPlayPackageResDbf()); }
        }
    }
}
