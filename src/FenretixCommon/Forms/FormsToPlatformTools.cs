using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using AldeTor;

namespace FenretixCommon.Forms
{
    public static class FormsToPlatformTools
    {
        /// <summary>
        /// The SHA-1 of the text's UTF-8 bytes as 40 lower-case hex digits; what is stored and
        /// sent in place of a password.
        /// </summary>
        public static string EncryptorHash_CalculateSha1Hash(string text)
        {
            using (var sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).ToHex(false);
            }
        }
    }

    public static class EmailAddressValidator
    {
        static readonly Regex _email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]{2,}$");

        /// <summary>
        /// One @ with a name before it and a domain with a dot after it, and no spaces.
        /// </summary>
        public static bool EmailIsValid(string email)
        {
            return !string.IsNullOrEmpty(email) && _email.IsMatch(email.Trim());
        }
    }
}
