/*
 * Picks the display locale in order: the saved LOCALE option, then the settings file's
 * Localization.Locale or DEFAULT_LOCALE_NAME, then Locale.zh, and hands it to the base class.
 */
using Cyvezo.Common;
using Cyvezo.Common.Platform;
using Cyvezo.Common.Utils;
namespace Assets.Scripts.Sys
{
    public class Localization : Cyvezo.Common.Localization
    {
        public static readonly OSPlatformDependentValue<bool> LOCALE_FROM_OPTIONS = new OSPlatformDependentValue<bool>()
        {
            iOS = true,
            Android = true,
            PC = false,
            Mac = false,
        };

        public Localization() { }

        public override void Init()
        {
            Locale localeEnum;
            Locale? locale = null;
            // locale stays null unless the saved option string parses as a Locale.
            if (LOCALE_FROM_OPTIONS != null && EnumUtils.TryGetEnum(Options.Instance.GetString(Option.LOCALE), out localeEnum))
            {
                locale = localeEnum;
            }
            if(locale == null)
            {
                string localeName = null;
                localeName = ClientConfigs.Get("Localization.Locale", DEFAULT_LOCALE_NAME);
                // Catches a misspelled settings value or a default name that isn't a Locale
                // member.
                if (EnumUtils.TryGetEnum(localeName, out localeEnum))
                    locale = localeEnum;
                else
                    locale = Locale.zh;
            }

            base.SetLocale(locale.Value);
        }
    }
}
