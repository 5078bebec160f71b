using System;
using System.Collections.Generic;
using System.Linq;
using Com.Fenretix;

namespace TelbeDex
{
    public static class SystemCrossTools
    {
        /// <summary>
        /// The login made from an email: trimmed and lower case, so one address gives one login
        /// however it is typed.
        /// </summary>
        public static string GetEmailSafeString(string email)
        {
            return (email ?? "").Trim().ToLowerInvariant();
        }

        /// <summary>
        /// The digits of a phone number, without spaces, dashes or brackets.
        /// </summary>
        public static string GetPhoneNumberSafeString(string phone)
        {
            return new string((phone ?? "").Where(c => c >= '0' && c <= '9').ToArray());
        }

        /// <summary>
        /// Month/day/year, e.g. 07/04/2026.
        /// </summary>
        public static string GetDateUSAString(DateTime date)
        {
            return date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when the text is empty or holds digits only, no more than maxLength of them.
        /// </summary>
        public static bool ValidateNumericText(string text, int maxLength)
        {
            text = text ?? "";
            return text.Length <= maxLength && text.All(c => c >= '0' && c <= '9');
        }
    }

    public enum YesNoAnswerEnum
    {
        NotAnswered,
        Yes,
        No,
    }

    public class GbSurveyor : Provider
    {
    }

    public class GbServicePriceRateRangeTable : FenretixMessageHead
    {
        public List<GbServicePrice> servicePriceList = new List<GbServicePrice>();
    }

    public class GbAdminCommandToServer : FenretixMessageHead
    {
        public string command = "";
    }
}
