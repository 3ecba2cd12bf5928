/*
 * Returns the two-letter ISO language code of the culture current at first use; later culture
 * changes are not seen.
 */
using System.Globalization;

namespace Priralin.Core.Utils
{
    public static class LocaleUtil
    {

        private static CultureInfo _locale;

        private static CultureInfo Locale()
        {
            return _locale ??= CultureInfo.CurrentCulture;
        }

		public static string GetLanguage()
		{
			return Locale().TwoLetterISOLanguageName;
		}
	}
}
