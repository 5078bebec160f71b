// Part of the phone stand-in: the device's side of the app's DependencyService interfaces,
// IFormsSystemTools (storage, device id, toasts, screen size, ...) and IStripeCardRegistration (billing).
using System;
using System.Collections.Generic;
using System.IO;
using AldeTor;
using AlvoTec;

namespace ZalmeRoPhone
{
    /// <summary>The device: storage folder from ZALMERO_STORAGE, a kept device id, a phone-sized screen, Internet on, no contacts.</summary>
    internal sealed class FormsSystemToolsStandIn : IFormsSystemTools
    {
        public const int ScreenWidth = 1080;
        public const int ScreenHeight = 1920;

        /// <summary>The same folder as PCLStorage's local storage (the setting ZALMERO_STORAGE).</summary>
        public static string StorageFolder
        {
            get { return PCLStorage.FileSystem.Current.LocalStorage.Path; }
        }

        public void ResaveImageWithResizeRotate(string fileNameSrc, int width, int height, string fileNameDst)
        {
            // No image work: the picture is kept as it is, under the new name (relative names are in the storage folder).
            string src = Path.GetFullPath(Path.Combine(StorageFolder, fileNameSrc));
            string dst = Path.GetFullPath(Path.Combine(StorageFolder, fileNameDst));
            if (src != dst)
            {
                File.Copy(src, dst, true);
            }
        }

        public string GetDeviceStorageFolder()
        {
            return StorageFolder;
        }

        public string GetDeviceExtenalStorageFolder()
        {
            string folder = Path.Combine(StorageFolder, "external");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public string GetMyPhoneNumber()
        {
            return "";
        }

        public bool IsInternetConnected()
        {
            return true;
        }

        public void DeleteFile(string path)
        {
            string full = Path.Combine(StorageFolder, path);
            if (File.Exists(full))
            {
                File.Delete(full);
            }
        }

        public void ToastMessage(string message, bool shortLength)
        {
            Screen.AddNote("toast: " + message);
        }

        public string GetDeviceId()
        {
            string file = Path.Combine(StorageFolder, "device_id.txt");
            lock (typeof(FormsSystemToolsStandIn))
            {
                if (File.Exists(file))
                {
                    string id = File.ReadAllText(file).Trim();
                    if (id != "")
                    {
                        return id;
                    }
                }
                string created = Guid.NewGuid().ToString();
                File.WriteAllText(file, created);
                return created;
            }
        }

        public int GetOSVersion()
        {
            return 28;
        }

        public List<ContactPhone> GetContactPhoneNumbers()
        {
            return new List<ContactPhone>();
        }

        public int GetScreenWidth()
        {
            return ScreenWidth;
        }

        public int GetScreenHeight()
        {
            return ScreenHeight;
        }
    }

    /// <summary>
    /// Billing: every card is declined, unless a test's own call sets AcceptCardsForTest (no
    /// argument, environment variable or file turns it on).
    /// </summary>
    public sealed class StripeStandIn : IStripeCardRegistration
    {
        public static bool AcceptCardsForTest { get; set; }

        public StripeTokenResponse CreateToken(string number, string expireMonth, string expireYear, string securityCode, string zipCode)
        {
            if (!AcceptCardsForTest)
            {
                return new StripeTokenResponse { error = "Your card was declined (billing stand-in).", token = "" };
            }
            string digits = (number ?? "").Trim();
            return new StripeTokenResponse
            {
                token = "tok_" + Guid.NewGuid().ToString("N"),
                creditCardNumberLast4Digits = digits.Length >= 4 ? digits.Substring(digits.Length - 4) : digits,
                creditcard_brand = "Visa",
                error = "",
            };
        }
    }
}
