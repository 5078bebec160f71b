/*
 * Static helpers shared by the Xamarin.Forms pages. They mask a leading numeric token in an
 * address, pick a color for each job service type, hex-encode bytes, and build styled navigation
 * pages, separators and label-plus-entry blocks. Local file work goes through PCLStorage's local
 * storage folder, and its async calls are often blocked on to give synchronous results. The
 * remaining members resolve the platform implementation of IFormsSystemTools from
 * DependencyService and forward to it, so they work only where a platform project has registered
 * one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.IO;
using System.Net.Http;

using System.Threading;
using TelbeDex;
using PCLStorage;

namespace AldeTor
{
    public static class FormsSystemTools
    {

        /// <summary>
        /// Hands the URI to the platform through Device.OpenUri; a string that is not a valid
        /// absolute URI makes the Uri constructor throw first.
        /// </summary>
        public static void OpenExternalWeb(string uri)
        {
            Device.OpenUri(new System.Uri(uri));

        }

        /// <summary>
        /// Masks the first token when it is an integer. For example, "123_Main St" splits into
        /// "123", "Main" and "St" and comes back as "*** Main St". Splitting on both '_' and ' '
        /// and joining with ' ' means any underscore comes out as a space.
        /// </summary>
        public static string HideLeadingNumbersOfAddress(string address)
        {
            string[] dispStr = address.Split('_', ' ');

            if (dispStr.Length > 0)
            {
                try
                {
                    // Used only as a test. An empty first token (from a leading separator) or a
                    // number outside Int32 range throws, and the token is left as it was. A signed
                    // token such as "-12" parses and is masked too.
                    Convert.ToInt32(dispStr[0]);
                    //num found
                    int cnt = dispStr[0].Length;
                    dispStr[0] = "";
                    // One asterisk per original character, so the masked token keeps its length.
                    for (int i = 0; i < cnt; i++)
                    {
                        dispStr[0] += "*";
                    }
                }
                catch (Exception)
                { }
            }
            return String.Join(" ", dispStr);
        }

        public static Color GetColorByJobServiceType(TelbeDex.EnumJobServiceType jobServiceType)
        {
            switch (jobServiceType)
            {
                case EnumJobServiceType.Unknown:
                    return Color.Aqua;

                case EnumJobServiceType.Mowing_X:
                    return Color.LightGreen;

                case EnumJobServiceType.Lawn_Mowing:
                    return Color.Green;
                case EnumJobServiceType.Leaf_Blowing:
                    return Color.SandyBrown;
                case EnumJobServiceType.Snow_Plowing:
                    return Color.DarkGray;
                case EnumJobServiceType.Driveway_Coating:
                    return Color.Gray;
            }
            // Any value with no case above falls through to White.
            return Color.White;
        }

        /// <summary>
        /// Extension method; each byte becomes exactly two hex digits, so {0x0A, 0xFF} gives
        /// "0aff", or "0AFF" with upperCase. The builder is sized to twice the byte count up front,
        /// so it never has to grow.
        /// </summary>
        public static string ToHex(this byte[] bytes, bool upperCase)
        {
            StringBuilder result = new StringBuilder(bytes.Length * 2);

            for (int i = 0; i < bytes.Length; i++)
                result.Append(bytes[i].ToString(upperCase ? "X2" : "x2"));

            return result.ToString();
        }

        /// <summary>
        /// Extension that makes the given page the root of a new NavigationPage with gray bar text,
        /// a lime green bar and a 50 height request; the caller decides where to show the returned
        /// page.
        /// </summary>
        public static NavigationPage CreateCustomNavigationPage(this Page newPage)
        {
            NavigationPage _masterDetailPlaceHolder = new NavigationPage(newPage);
            _masterDetailPlaceHolder.BarTextColor = Color.Gray;
            _masterDetailPlaceHolder.BarBackgroundColor = Color.LimeGreen;
            _masterDetailPlaceHolder.HeightRequest = 50;

            return _masterDetailPlaceHolder;
        }

        public static BoxView CreateSeperatorInFormViewVertical(int heightThickness = 1)
        {
            // With no arguments this gives a 1-high silver line.
            return CreateSeperatorInFormViewVertical(heightThickness, Color.Silver);
        }

        /// <summary>
        /// Horizontal rule that fills the available width; the thickness is its only vertical size.
        /// </summary>
        public static BoxView CreateSeperatorInFormViewVertical(int heightThickness, Color seperatorColor)
        {
            BoxView seperator = new BoxView();
            seperator.BackgroundColor = seperatorColor;
            seperator.HeightRequest = heightThickness;
            seperator.HorizontalOptions = LayoutOptions.Fill;
            return seperator;
        }

        /// <summary>
        /// Create a label and an entry layout for forms
        /// </summary>
        /// <param name="labelTitle">title label name</param>
        /// <param name="titleText">return title string</param>
        /// <param name="entry">return entry object</param>
        /// <param name="placeHolderText">entry place holder string</param>
        /// <param name="textHorizontalAlignment">Enter text alignment</param>
        /// <returns>a stack layout of label title and entry box</returns>
        public static StackLayout Create_Entry_StackLayout(Label labelTitle, string titleText, Entry entry, string placeHolderText, TextAlignment textHorizontalAlignment = TextAlignment.Start)
        {
            // The label and entry passed in are styled in place and put into the new layout, so
            // the caller keeps its own references and can read the entry's text later.
            labelTitle.Text = titleText;
            labelTitle.FontSize = 12;
            labelTitle.TextColor = Color.Gray;
            labelTitle.BackgroundColor = Color.White;
            labelTitle.HorizontalOptions = LayoutOptions.StartAndExpand;
            labelTitle.VerticalOptions = LayoutOptions.StartAndExpand;

            // Any text already in the entry is wiped on every call.
            entry.Text = "";
            entry.FontSize = 20;
            entry.TextColor = Color.Black;
            entry.BackgroundColor = Color.White;
            entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            entry.HorizontalTextAlignment = textHorizontalAlignment;
            entry.Placeholder = placeHolderText;
            entry.PlaceholderColor = Color.Gray;

            StackLayout _stackLayout = new StackLayout();
            _stackLayout.Orientation = StackOrientation.Vertical;
            _stackLayout.BackgroundColor = Color.White;
            // Thickness(4, 3) means 4 on the left and right and 3 on the top and bottom.
            _stackLayout.Margin = new Thickness(4, 3);
            _stackLayout.Children.Add(labelTitle);
            _stackLayout.Children.Add(entry);


            return _stackLayout;
        }

        #region local documents access

        public static string GetLocalRootFolder_PCLStorage()
        {
            // The trailing "/" lets callers append a file name directly.
            return FileSystem.Current.LocalStorage.Path + "/";
        }


        /// <summary>
        /// Delete local file with name specified
        /// </summary>
        /// <param name="file_name"></param>
        public static void DeleteLocalFile_PCLStorage(string file_name)
        {
            IFolder folder = FileSystem.Current.LocalStorage;
            // This token is never cancelled, so the existence check runs to completion.
            CancellationToken cancelTokenSrc = new CancellationToken(false);
            // Blocks the calling thread until the check finishes; only an existing file goes on to
            // deletion, and a missing one returns silently.
            var exist = folder.CheckExistsAsync(file_name, cancelTokenSrc).GetAwaiter().GetResult();
            if (exist == ExistenceCheckResult.FileExists)
            {
                // Errors while fetching or deleting are swallowed, so the caller cannot tell
                // whether the file is actually gone.
                try
                {
                    var file = folder.GetFileAsync(file_name).GetAwaiter().GetResult();
                    file.DeleteAsync().GetAwaiter().GetResult();
                }
                catch (Exception)
                {
                    //Do nothing
                }
            }
        }

        public static ImageSource GetFormsImageSourceFromFile(string file_path)
        {
            // Forms calls this factory whenever it loads the image, and each call opens a new read
            // stream over the named local-storage file, blocking until it is open.
            return ImageSource.FromStream(() =>
            {
                var _stream = GetImageStreamFromFileAsync(file_path).GetAwaiter().GetResult();

                return _stream;

            });
        }

        /// <summary>
        /// Synchronous counterpart of GetImageStreamFromFileAsync. Each .Result blocks, and any
        /// failure, such as a missing file, surfaces wrapped in an AggregateException. The returned
        /// stream is left open and belongs to the caller to dispose.
        /// </summary>
        public static Stream GetImageStreamFromFile(string file_path)
        {
            IFolder folder = FileSystem.Current.LocalStorage;
            var file = folder.GetFileAsync(file_path).Result;

            var streamTask = file.OpenAsync(PCLStorage.FileAccess.Read);

            Stream stream = streamTask.Result;
            stream.Flush();
            return stream;
        }

        /// <summary>
        /// The path is relative to the local storage folder; the open read stream is handed to the
        /// caller, who must dispose it.
        /// </summary>
        public static async Task<Stream> GetImageStreamFromFileAsync(string file_path)
        {
            IFolder folder = FileSystem.Current.LocalStorage;

            IFile file = await folder.GetFileAsync(file_path);
            Stream streamTask = await file.OpenAsync(PCLStorage.FileAccess.Read);

            await streamTask.FlushAsync();
            return streamTask;
        }

        public static void ResaveImageWithResizeRotate(string fileNameSrc, int width, int height, string fileNameDst)
        {
            // The resizing and rotation happen entirely in the platform implementation.
            DependencyService.Get<IFormsSystemTools>().ResaveImageWithResizeRotate(fileNameSrc, width, height, fileNameDst);
        }

        #endregion

        #region Native System tools insert

        /// <summary>
        /// This and each member below look the platform service up again on every call rather than
        /// caching it.
        /// </summary>
        public static string DeviceStorageFolder
        {
            get
            {
                return DependencyService.Get<IFormsSystemTools>().GetDeviceStorageFolder();
            }
        }

        public static string DeviceExtenalStorageFolder
        {
            get
            {
                return DependencyService.Get<IFormsSystemTools>().GetDeviceExtenalStorageFolder();
            }
        }

        public static string GetMyPhoneNumber()
        {
            return DependencyService.Get<IFormsSystemTools>().GetMyPhoneNumber();
        }

        public static bool IsInternetConnected()
        {
            return DependencyService.Get<IFormsSystemTools>().IsInternetConnected();
        }

        public static void DeleteFile(string path)
        {
            DependencyService.Get<IFormsSystemTools>().DeleteFile(path);
        }

        public static void ToastMessage(string message, bool shortLength = true)
        {
            DependencyService.Get<IFormsSystemTools>().ToastMessage(message, shortLength);
        }

        public static string GetDeviceId()
        {
            return DependencyService.Get<IFormsSystemTools>().GetDeviceId();
        }

        public static int GetOSVersion()
        {
            return DependencyService.Get<IFormsSystemTools>().GetOSVersion();
        }

        public static List<ContactPhone> GetContactPhoneNumbers()
        {
            // Returns whatever list the platform builds, as ContactPhone name and number pairs.
            return DependencyService.Get<IFormsSystemTools>().GetContactPhoneNumbers();
        }

        public static int GetScreenWidth()
        {
            return DependencyService.Get<IFormsSystemTools>().GetScreenWidth();
        }

        public static int GetScreenHeight()
        {
            return DependencyService.Get<IFormsSystemTools>().GetScreenHeight();
        }

        #endregion


    }
}
