using System.Globalization;

namespace com.mivenia.framework.common
{
    public static class Converter
    {
        /// <summary>
        /// The culture the programs show dates and names in: the user's UI culture.
        /// </summary>
        public static CultureInfo MyCultureInfo
        {
            get { return CultureInfo.CurrentUICulture; }
        }
    }
}
