using System;
using Xamarin.Forms;

namespace AldeTor
{
    /// <summary>
    /// A button that raises ClickedOnce once for a run of taps: taps that arrive while its handler
    /// still holds the main thread (a blocking server call) are dropped.
    /// </summary>
    public class ButtonEx : Button
    {
        bool _handling;

        public event EventHandler ClickedOnce;

        public string Tag { get; set; }

        public ButtonEx()
        {
            Clicked += (sender, e) =>
            {
                if (_handling)
                {
                    return;
                }
                _handling = true;
                try
                {
                    ClickedOnce?.Invoke(this, e);
                }
                finally
                {
                    // Runs after the taps queued while the handler blocked, so those are dropped.
                    Device.BeginInvokeOnMainThread(() => _handling = false);
                }
            };
        }
    }

    /// <summary>
    /// A ButtonEx that also tells a long press, and carries an object for its handlers.
    /// </summary>
    public class ButtonLongClick : ButtonEx
    {
        public object TagObject;

        public event EventHandler LongClicked;
    }

    public class EditorWithPlaceholder : Editor
    {
    }

    /// <summary>
    /// What each platform provides to the shared code through DependencyService.
    /// </summary>
    public interface IFormsSystemTools
    {
        void ResaveImageWithResizeRotate(string fileNameSrc, int width, int height, string fileNameDst);
        string GetDeviceStorageFolder();
        string GetDeviceExtenalStorageFolder();
        string GetMyPhoneNumber();
        bool IsInternetConnected();
        void DeleteFile(string path);
        void ToastMessage(string message, bool shortLength);
        string GetDeviceId();
        int GetOSVersion();
        System.Collections.Generic.List<ContactPhone> GetContactPhoneNumbers();
        int GetScreenWidth();
        int GetScreenHeight();
    }
}
