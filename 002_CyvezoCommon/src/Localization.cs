/*
 * Locale of the app: the app's subclass picks it in Init; strings and localized asset paths use
 * the locale's name as a folder name.
 */
namespace Cyvezo.Common
{
    public enum Locale
    {
        zh,
        zhCN,
    }

    public class Localization
    {
        public const string DEFAULT_LOCALE_NAME = "zh";

        public static Locale Current { get; private set; }

        public virtual void Init()
        {
        }

        public void SetLocale(Locale locale)
        {
            Current = locale;
            CyvezoDebug.Log("Localization: 语言设为 {0}", locale);
        }
    }
}
