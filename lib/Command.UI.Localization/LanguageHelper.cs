using System.Globalization;
using System.Threading;

namespace Command.UI.Localization
{
    public static class LanguageHelper
    {
        /// <summary>
        /// Takes the system's UI language, so that a translated Strings.&lt;culture&gt;.resx is used
        /// where one ships, and English otherwise.
        /// </summary>
        public static void Initialize()
        {
            CultureInfo culture = CultureInfo.InstalledUICulture;

            Strings.Culture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
