// Stand-in for the Plugin.FirebasePushNotification package (not served here): the device's token
// is kept in firebase_token.txt in the phone's storage folder, made once from a new Guid.
using System;
using System.IO;
using StubPackages;

namespace Plugin.FirebasePushNotification
{
    public interface IFirebasePushNotification
    {
        string Token { get; }
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new StoredToken();

        private sealed class StoredToken : IFirebasePushNotification
        {
            private readonly object _lock = new object();

            public string Token
            {
                get
                {
                    lock (_lock)
                    {
                        string path = Path.Combine(Settings.StorageFolder, "firebase_token.txt");
                        if (!File.Exists(path) || File.ReadAllText(path).Trim() == "")
                        {
                            File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                        }
                        return File.ReadAllText(path).Trim();
                    }
                }
            }
        }
    }
}
