using System;

namespace TelbeDex
{
    /// <summary>
    /// Where the app's server is and who the app is to it. The address is a setting
    /// (ZALMERO_SERVER); it points at this machine by default.
    /// </summary>
    public static class ServerInfo
    {
        public static readonly string IP_Address = (Environment.GetEnvironmentVariable("ZALMERO_SERVER") ?? "http://127.0.0.1:5080").TrimEnd('/');

        public static readonly string App_Name = "ZalmeRo";

        public static readonly string App_Version = "1.0.0";

        public static readonly int password_length = 8;
    }
}
