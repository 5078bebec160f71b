using System;
using Xamarin.Forms;

namespace AlvoTec
{
    public struct ScreenSize
    {
        public int width;
        public int height;
    }

    /// <summary>
    /// The map's default view: the centre of the contiguous USA. A current location equal to the
    /// centre means there is no GPS fix.
    /// </summary>
    public static class ZalmeRoCenterInUSA
    {
        public static readonly double center_latitude = 39.8283;
        public static readonly double center_longitude = -98.5795;
        public static readonly double center_range_meters = 2500000;
    }

    public static class ZalmeRoSystemExtraKey
    {
        public const string one_time_passcode = "one_time_passcode";
    }

    /// <summary>
    /// The Google API key of the app, from the setting ZALMERO_GOOGLE_API_KEY (empty when unset).
    /// </summary>
    public static class GoogleApiKeyList
    {
        static string _assemblyName = "";

        public static void SetAssemblyName(Type type)
        {
            _assemblyName = type.Assembly.GetName().Name;
        }

        public static string GetApiKey()
        {
            return Environment.GetEnvironmentVariable("ZALMERO_GOOGLE_API_KEY") ?? "";
        }
    }

    /// <summary>
    /// The platform's card tokenizer, registered with DependencyService.
    /// </summary>
    public interface IStripeCardRegistration
    {
        StripeTokenResponse CreateToken(string number, string expireMonth, string expireYear, string securityCode, string zipCode);
    }
}
