/*
 * Holds app-wide constants and small static helpers for social SDK keys, string-table files,
 * client version and RPC address, and UI panel depths. StringVars turns a numeric category into
 * its StringCategory name and builds the table path under the streaming-assets folder. Its OnReset
 * unloads every category and then reloads only the common one. SystemVars stores the RPC domain
 * with a trailing slash so that GetHttpRpcUri can append a method name directly.
 */
namespace Assets.Scripts.Defines
{
    public class SocialVars
    {

        public const string WechatAppId = "YOUR_WECHAT_APP_ID";
        public const string WechatAppSecret = "YOUR_WECHAT_APP_SECRET";

        #region ShareSDK Properties

        private const string SHARESDK_APPKEY = "YOUR_SHARESDK_APPKEY";

        /// <summary>
        /// The initializer leaves this empty, and the static constructor then overwrites it before
        /// the field is first read.
        /// </summary>
        public static readonly string SDK_APPKEY = string.Empty;

        #endregion

        #region UMeng SDK Properties

        private const string UMENG_APPKEY = "YOUR_UMENG_APPKEY";

        #endregion

        static SocialVars()
        {
            SDK_APPKEY = SHARESDK_APPKEY;
        }
    }

    public class StringVars : Cyvezo.Common.IStringSource
    {
        public const string FILE_EXTENSION = ".txt";

        public string GetAssetPath(Cyvezo.Common.Locale locale, int category)
        {
            // Produces "Strings/<locale>/<table name>.txt", so category GLOBAL ends in
            // "GLOBAL.txt", combined under the streaming-assets path.
            string assetName = string.Format("Strings/{0}/{1}{2}", locale, GetTableName(category), FILE_EXTENSION);

            return System.IO.Path.Combine(FileVars.StreamingAssetsPath, assetName);
        }

        public string GetTableName(int category)
        {
            // An int with no matching enum member still casts, and ToString then returns the
            // number as text, so category 7 would look for "7.txt".
            StringCategory stringType = (StringCategory)category;
            return stringType.ToString();
        }

        public static void OnReset()
        {
            // Every category is unloaded first, so after the reload below only the common table is
            // held.
            foreach (int v in System.Enum.GetValues(typeof(StringCategory)))
            {
                StringCategory stringCategory = (StringCategory)v;
                Cyvezo.Common.Singleton<Cyvezo.Common.Strings>.Instance.UnloadCategory((int)stringCategory);
            }

            Cyvezo.Common.Singleton<Cyvezo.Common.Strings>.Instance.LoadCategory((int)StringCategory.GLOBAL);
        }
    }

    public class SystemVars
    {
        /// <summary>
        /// The string has no offset, so it is parsed as local time and then converted, which makes
        /// the stored instant depend on the device's time zone.
        /// </summary>
        public static readonly System.DateTime PUBLISH_TIME = System.DateTime.Parse("2016-06-01 00:00:00").ToUniversalTime();

        public const int PUBLISH_CLIENT_VERSION = 120;

        public const string CLIENT_VERSION = "1.2.0";

        public static string CDN { get; set; }

        private static string s_httpRpcDomain = null;

        public static string HttpRpcDomain {
            get { return s_httpRpcDomain; }
            set
            {
                s_httpRpcDomain = value;
                // The value must not be null. Appending the slash means the domain "x" becomes
                // "x/", and GetHttpRpcUri("login") then gives "x/login".
                if (!s_httpRpcDomain.EndsWith("/"))
                    s_httpRpcDomain += "/";
            }
        }

        public static string GetHttpRpcUri(string method)
        {
            // Before HttpRpcDomain is set the domain is null, and string.Format renders it as
            // empty, so only the method name comes back.
            return string.Format("{0}{1}", s_httpRpcDomain, method);
        }
    }

    public class UIPanelDepths
    {
        /// <summary>
        /// LoadingScreen 使用此层级
        /// </summary>
        public const int LoadingScreen = 10;

        /// <summary>
        /// 警告框层级 
        /// </summary>
        public const int Alert = 98;

        /// <summary>
        /// Several values are shared: LoginRequest and ActiveProductRequest are both 99, and
        /// LoadingScreen and LoadingPic are both 10.
        /// </summary>
        public const int Main = 0;
        public const int Info = 1;

        /// <summary>
        /// 登陆界面
        /// </summary>
        public const int Login = 5;

        /// <summary>
        /// 登陆界面等待服务器返回界面
        /// </summary>
        public const int LoginRequest = 99;

        /// <summary>
        /// Requesting for active production before starting to play an avatar AR.
        /// </summary>
        public const int ActiveProductRequest = 99;

        public const int ARPlay_Main = 0;
        public const int ARPlay_Photograph = 1;
        public const int ARPlay_PhotoConfirm = 2;
        public const int LoadingPic = 10;
        public const int ARInitError = 5;
    }
}
