using System.Globalization;

namespace Com.Fenretix
{
    /// <summary>
    /// One text in English and Spanish; the device's language picks which one is shown.
    /// </summary>
    public class LocaleString
    {
        public string english = "";
        public string spanish = "";

        public LocaleString() { }

        public LocaleString(string english, string spanish)
        {
            this.english = english;
            this.spanish = spanish;
        }

        /// <summary>
        /// Spanish on a Spanish device when there is a Spanish text, else English.
        /// </summary>
        public string GetLocaleString()
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "es" && !string.IsNullOrEmpty(spanish))
            {
                return spanish;
            }
            return english ?? "";
        }
    }
}
