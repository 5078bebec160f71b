// Part of the phone stand-in: what Xamarin.Forms gets from the phone's platform: platform services
// (main thread, timers, named sizes, opening addresses, ...), system resources, device info, and the
// renderers' part of navigation (pages appearing and disappearing), focus and alerts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZalmeRoPhone
{
    internal sealed class PlatformServices : IPlatformServices
    {
        static readonly HttpClient _http = new HttpClient();

        public bool IsInvokeRequired => !MainThread.IsMainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is always Light, whereas Android reports dark or light from the system's night
        /// mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => MainThread.StartTimer(interval, callback);
        public Ticker CreateTicker() => new MainThreadTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input ?? ""));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Body: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

        /// <summary>
        /// The address is only written down as a note for the screen. On Android this would start
        /// another app to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Screen.AddNote("opened: " + uri);

        public void QuitApplication()
        {
            Screen.AddNote("app quit");
            // Only a flag is set for the program to read. Android would finish the activity here.
            Program.QuitRequested = true;
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // No drawing: a rough size from the text, enough for layouts that ask.
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView as Entry)?.Text ?? "";
            double width = Math.Max(40, text.Length * 8);
            if (!double.IsInfinity(widthConstraint))
            {
                width = Math.Min(width, widthConstraint);
            }
            // As a worked example, a Label with 10 characters gets a width of 80, or less if the
            // width constraint is smaller. A 3-character text still gets the floor of 40. The
            // height is always 40 and the minimum size is always 40 by 40, whatever the font.
            return new SizeRequest(new Size(width, 40), new Size(40, 40));
        }

        /// <summary>Animations: ticks on the main thread while some animation runs.</summary>
        sealed class MainThreadTicker : Ticker
        {
            bool _on;

            protected override void EnableTimer()
            {
                if (_on)
                {
                    return;
                }
                _on = true;
                // Signals come from a main-thread timer every 16 ms, about 60 a second, rather
                // than from the display's frames.
                MainThread.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (_on)
                    {
                        SendSignals();
                    }
                    return _on;
                });
            }

            protected override void DisableTimer()
            {
                _on = false;
            }
        }

        /// <summary>Application.Properties' store: a folder in the storage folder.</summary>
        sealed class IsolatedStorage : IIsolatedStorageFile
        {
            static string Full(string path)
            {
                string root = Path.Combine(FormsSystemToolsStandIn.StorageFolder, "isolated");
                Directory.CreateDirectory(root);
                return Path.Combine(root, path);
            }

            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// The dictionary is empty, so the named system styles (body, title and the like) are
        /// missing. Android's provider fills these in.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(FormsSystemToolsStandIn.ScreenWidth, FormsSystemToolsStandIn.ScreenHeight);
        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);
        /// <summary>
        /// The density is fixed, which makes the scaled screen about 411.4 by 731.4 (1080 / 2.625
        /// and 1920 / 2.625).
        /// </summary>
        public override double ScalingFactor => 2.625;
    }

    /// <summary>A pending alert or action sheet.</summary>
    internal sealed class PendingAlert
    {
        public AlertArguments Alert;
        public ActionSheetArguments Sheet;

        public string Title => Alert?.Title ?? Sheet?.Title;
        public string Message => Alert?.Message;

        /// <summary>The buttons in the order a phone shows them.</summary>
        public List<string> Buttons
        {
            get
            {
                var list = new List<string>();
                if (Alert != null)
                {
                    if (Alert.Accept != null) list.Add(Alert.Accept);
                    if (Alert.Cancel != null) list.Add(Alert.Cancel);
                }
                else
                {
                    if (Sheet.Destruction != null) list.Add(Sheet.Destruction);
                    if (Sheet.Buttons != null) list.AddRange(Sheet.Buttons.Where(b => b != null));
                    if (Sheet.Cancel != null) list.Add(Sheet.Cancel);
                }
                return list;
            }
        }

        public void Answer(string button)
        {
            if (Alert != null)
            {
                // An alert's result is true only for its Accept button. A null answer from the
                // back key gives false, as cancelling a dialog does.
                Alert.SetResult(button != null && button == Alert.Accept);
            }
            else
            {
                Sheet.SetResult(button);
            }
        }
    }

    /// <summary>
    /// The renderers' part: keeps the visible pages and sends them Appearing/Disappearing as they
    /// change, gives focus, and keeps the pending alerts.
    /// </summary>
    internal static class Platform
    {
        static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
        static readonly ConditionalWeakTable<Element, object> _hooked = new ConditionalWeakTable<Element, object>();
        static List<Page> _shown = new List<Page>();
        static bool _updating, _again;

        /// <summary>Alerts shown, the last on top.</summary>
        public static readonly List<PendingAlert> Alerts = new List<PendingAlert>();

        public static VisualElement FocusedView { get; private set; }

        public static void Init()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Platform), "Xamarin.SendAlert", (page, args) => Show(new PendingAlert { Alert = args }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Platform), "Xamarin.ShowActionSheet", (page, args) => Show(new PendingAlert { Sheet = args }));
            MainThread.AfterWork = Update;
        }

        static void Show(PendingAlert alert)
        {
            if (MainThread.IsMainThread)
            {
                // No dialog is drawn, unlike Android's alert dialog. The alert waits in Alerts,
                // and the page's DisplayAlert or DisplayActionSheet task stays pending until an
                // answer or back command removes it and sets the result.
                Alerts.Add(alert);
            }
            else
            {
                MainThread.Post(() => Alerts.Add(alert));
            }
        }

        public static void Attach(Application app)
        {
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "MainPage")
                {
                    ClearModals(app);
                    Update();
                }
            };
            app.ModalPushed += (s, e) => Update();
            app.ModalPopped += (s, e) => Update();
            app.DescendantAdded += (s, e) => Hook(e.Element);
        }

        /// <summary>A new main page replaces everything on screen, the modal pages too (as Android's platform does).</summary>
        static void ClearModals(Application app)
        {
            var field = typeof(NavigationProxy).GetField("_modalStack", BindingFlags.Instance | BindingFlags.NonPublic);
            var stack = ((Lazy<List<Page>>)field.GetValue(app.NavigationProxy)).Value;
            foreach (Page modal in stack)
            {
                modal.Parent = null;
            }
            stack.Clear();
        }

        /// <summary>The pages on screen, outermost first: the top modal page (or the main page) and the pages it shows.</summary>
        public static List<Page> VisiblePages()
        {
            var list = new List<Page>();
            Application app = Application.Current;
            if (app?.MainPage == null)
            {
                return list;
            }
            IReadOnlyList<Page> modals = app.MainPage.Navigation.ModalStack;
            AddShown(modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage, list);
            return list;
        }

        static void AddShown(Page page, List<Page> list)
        {
            if (page == null)
            {
                return;
            }
            list.Add(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    if (flyout.IsPresented)
                    {
                        AddShown(flyout.Flyout, list);
                    }
                    AddShown(flyout.Detail, list);
                    break;
                case IPageContainer<Page> container:
                    AddShown(container.CurrentPage, list);
                    break;
            }
        }

        /// <summary>The page the user looks at: the innermost shown page (the detail's, not the menu's).</summary>
        public static Page TopPage()
        {
            Page page = VisiblePages().FirstOrDefault();
            while (true)
            {
                if (page is FlyoutPage flyout)
                {
                    page = flyout.Detail;
                }
                else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                {
                    page = container.CurrentPage;
                }
                else
                {
                    return page;
                }
            }
        }

        /// <summary>Sends Disappearing to the pages no longer shown and Appearing to the pages newly shown.</summary>
        public static void Update()
        {
            if (_updating)
            {
                _again = true;
                return;
            }
            _updating = true;
            try
            {
                do
                {
                    _again = false;
                    List<Page> now = VisiblePages();
                    List<Page> before = _shown;
                    _shown = now;
                    for (int i = before.Count - 1; i >= 0; i--)
                    {
                        if (!now.Contains(before[i]))
                        {
                            Run(before[i].SendDisappearing);
                        }
                    }
                    foreach (Page page in now)
                    {
                        if (!before.Contains(page))
                        {
                            Hook(page);
                            page.IsPlatformEnabled = true;
                            Run(page.SendAppearing);
                        }
                    }
                }
                while (_again);
            }
            finally
            {
                _updating = false;
            }
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Screen.ReportError(e);
            }
        }

        /// <summary>Watches an element and its descendants: focus requests, and navigation of container pages.</summary>
        static void Hook(Element element)
        {
            if (element == null || _hooked.TryGetValue(element, out _))
            {
                return;
            }
            _hooked.Add(element, null);
            if (element is VisualElement visual)
            {
                visual.FocusChangeRequested += OnFocusChangeRequested;
            }
            if (element is ScrollView scroll)
            {
                ((IScrollViewController)scroll).ScrollToRequested += OnScrollToRequested;
            }
            if (element is NavigationPage || element is FlyoutPage || element is IPageContainer<Page>)
            {
                element.PropertyChanged += (s, e) => Update();
            }
            if (element is Page page)
            {
                page.DescendantAdded += (s, e) => Hook(e.Element);
            }
            foreach (Element child in ((IElementController)element).Descendants().ToList())
            {
                Hook(child);
            }
        }

        /// <summary>A scroll view's renderer: it scrolls there and reports the scroll finished (ScrollToAsync completes).</summary>
        static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var controller = (IScrollViewController)sender;
            if (e.Mode == ScrollToMode.Position)
            {
                double x = double.IsNaN(e.ScrollX) ? 0 : Math.Max(0, e.ScrollX);
                double y = double.IsNaN(e.ScrollY) ? 0 : Math.Max(0, e.ScrollY);
                controller.SetScrolledPosition(x, y);
            }
            // Scroll finished is posted at once, with no animation, even when an animated scroll
            // was asked for. So ScrollToAsync completes on the next turn of the main thread.
            MainThread.Post(controller.SendScrollFinished);
        }

        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var view = (VisualElement)sender;
            if (e.Focus)
            {
                e.Result = Focus(view);
            }
            else
            {
                if (FocusedView == view)
                {
                    FocusedView = null;
                }
                SetFocused(view, false);
                e.Result = true;
            }
        }

        /// <summary>Gives focus as a finger does: only to enabled input views; the previous one loses it.</summary>
        public static bool Focus(VisualElement view)
        {
            if (!(view is InputView) || !view.IsEnabled)
            {
                return false;
            }
            if (FocusedView == view && view.IsFocused)
            {
                return true;
            }
            Unfocus();
            FocusedView = view;
            SetFocused(view, true);
            return view.IsFocused;
        }

        /// <summary>The focused field (if any) loses focus: the keyboard closes.</summary>
        public static void Unfocus()
        {
            VisualElement old = FocusedView;
            FocusedView = null;
            if (old != null && old.IsFocused)
            {
                SetFocused(old, false);
            }
        }

        static void SetFocused(VisualElement view, bool focused)
        {
            if (view.IsFocused != focused)
            {
                ((IElementController)view).SetValueFromRenderer(IsFocusedKey, focused);
            }
        }
    }
}
