// Part of the phone stand-in: the text screen. It walks what is visible (page, toolbar, views in
// layout order, the open menu, alerts) into lines, and keeps the notes (toasts, opened addresses,
// errors) shown with the next screen. Commands.cs finds views among the same items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Refractored.XamForms.PullToRefresh;
using TelbeDex.Forms;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;
using XCheckBox = XLabs.Forms.Controls.CheckBox;
using XWebImage = XLabs.Forms.Controls.WebImage;

namespace ZalmeRoPhone
{
    /// <summary>
    /// Builds the screen text as a list of ScreenItem records, each holding a depth, a line, its
    /// view, the names a command may use and an optional tap closure that returns an error text or
    /// null. Render runs on the main thread. It takes the top page, then its toolbar items, then
    /// the page's views, then an open flyout menu, then alerts, and last the notes. It empties the
    /// notes under the same lock that AddNote uses, so each note is printed once. Walk recurses
    /// through the views. A label or image takes the tap of the nearest enclosing view that has a
    /// tap gesture. A layout with more than one child indents its children one step deeper.
    /// ListView rows are tapped through NotifyRowTapped with their index.
    /// </summary>
    internal enum ItemKind { Text, Tappable, Field }

    /// <summary>One line of the screen, and what a finger can do with it.</summary>
    internal sealed class ScreenItem
    {
        public int Depth;
        public string Line;
        public ItemKind Kind;
        public Element View;
        /// <summary>The texts a command may name it by.</summary>
        public List<string> Names = new List<string>();
        /// <summary>The tap (null when a tap does nothing), returning an error text or null.</summary>
        public Func<string> Tap;
    }

    internal static class Screen
    {
        static readonly object _notesLock = new object();
        static readonly List<string> _notes = new List<string>();

        public static void AddNote(string note)
        {
            lock (_notesLock)
            {
                _notes.Add(OneLine(note));
            }
        }

        public static void ReportError(Exception e)
        {
            while ((e is AggregateException || e is System.Reflection.TargetInvocationException) && e.InnerException != null)
            {
                e = e.InnerException;
            }
            AddNote("error: " + e.Message);
            Console.Error.WriteLine("error on the main thread: " + e);
        }

        /// <summary>Whitespace (line breaks too) folded to single spaces.</summary>
        public static string OneLine(string text)
        {
            return Regex.Replace(text ?? "", @"\s+", " ").Trim();
        }

        /// <summary>The screen's text; runs on the main thread.</summary>
        public static string Render()
        {
            var sb = new StringBuilder();
            sb.AppendLine("=== screen ===");
            Page page = Platform.TopPage();
            if (page == null)
            {
                sb.AppendLine("(no page)");
            }
            else
            {
                sb.AppendLine("page: " + page.GetType().Name);
                if (!string.IsNullOrWhiteSpace(page.Title))
                {
                    sb.AppendLine("title: " + OneLine(page.Title));
                }
                if (page.IsBusy)
                {
                    sb.AppendLine("(busy)");
                }
                foreach (ScreenItem item in ToolbarItems(page))
                {
                    sb.AppendLine(item.Line);
                }
                AppendItems(sb, PageItems(page));
            }
            FlyoutPage menuOwner = OpenMenuOwner();
            if (menuOwner != null)
            {
                sb.AppendLine("menu:");
                AppendItems(sb, PageItems(menuOwner.Flyout));
            }
            foreach (PendingAlert alert in Platform.Alerts)
            {
                sb.AppendLine("alert: " + OneLine(alert.Title));
                if (!string.IsNullOrWhiteSpace(alert.Message))
                {
                    sb.AppendLine("  " + OneLine(alert.Message));
                }
                foreach (string button in alert.Buttons)
                {
                    sb.AppendLine("  (" + OneLine(button) + ")");
                }
            }
            lock (_notesLock)
            {
                foreach (string note in _notes)
                {
                    sb.AppendLine(note);
                }
                _notes.Clear();
            }
            sb.Append("=== end ===");
            return sb.ToString();
        }

        /// <summary>The views' lines, indented two spaces and two more per nesting step.</summary>
        static void AppendItems(StringBuilder sb, List<ScreenItem> items)
        {
            int top = items.Count == 0 ? 0 : items.Min(i => i.Depth);
            foreach (ScreenItem item in items)
            {
                sb.Append(' ', 2 * (item.Depth - top + 1)).AppendLine(item.Line);
            }
        }

        /// <summary>The FlyoutPage (MasterDetailPage) whose menu is open, if any.</summary>
        public static FlyoutPage OpenMenuOwner()
        {
            return Platform.VisiblePages().OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented && f.Flyout != null);
        }

        /// <summary>Toolbar items of the page and of the navigation and flyout pages it is in.</summary>
        public static List<ScreenItem> ToolbarItems(Page page)
        {
            var items = new List<ScreenItem>();
            for (Element e = page; e is Page p; e = e.Parent)
            {
                foreach (ToolbarItem tool in p.ToolbarItems)
                {
                    string name = !string.IsNullOrEmpty(tool.Text) ? tool.Text : ImageName(tool.IconImageSource);
                    var item = new ScreenItem { Kind = ItemKind.Tappable, View = tool, Line = "toolbar: " + Button(name, tool.IsEnabled) };
                    item.Names.Add(OneLine(name));
                    item.Tap = () =>
                    {
                        if (!tool.IsEnabled) return "disabled";
                        ((IMenuItemController)tool).Activate();
                        return null;
                    };
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>The page's visible views in layout order.</summary>
        public static List<ScreenItem> PageItems(Page page)
        {
            var items = new List<ScreenItem>();
            if (page is ContentPage content)
            {
                Walk(content.Content, 0, null, items);
            }
            else if (page != null)
            {
                foreach (Element child in ((IElementController)page).LogicalChildren)
                {
                    if (!(child is Page))
                    {
                        Walk(child, 0, null, items);
                    }
                }
            }
            return items;
        }

        static string Button(string text, bool enabled)
        {
            text = OneLine(text);
            return "(" + (text == "" ? "no text" : text) + (enabled ? "" : ", disabled") + ")";
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File ?? "";
                case UriImageSource uri: return uri.Uri?.ToString() ?? "";
                case null: return "";
                default: return "image";
            }
        }

        static TapGestureRecognizer Tapper(View view)
        {
            return view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
        }

        /// <summary>A finger's tap on a view with a tap gesture.</summary>
        static Func<string> GestureTap(View view)
        {
            return () =>
            {
                if (!view.IsEnabled) return "disabled";
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                // When every tap recognizer on the view needs two or more taps, this still fires
                // the first one. A single real tap would not trigger a recognizer whose
                // NumberOfTapsRequired is greater than one.
                foreach (TapGestureRecognizer tap in taps.Where(t => t.NumberOfTapsRequired <= 1).DefaultIfEmpty(taps.First()))
                {
                    tap.SendTapped(view);
                }
                return null;
            };
        }

        static ScreenItem Add(List<ScreenItem> items, int depth, string line, Element view, Func<string> tap, params string[] names)
        {
            var item = new ScreenItem { Depth = depth, Line = line, View = view, Tap = tap, Kind = tap != null ? ItemKind.Tappable : ItemKind.Text };
            item.Names.AddRange(names.Where(n => !string.IsNullOrWhiteSpace(n)).Select(OneLine));
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Walks one element. tapOwner is the nearest enclosing view with a tap gesture (a tap on
        /// a label or image inside it reaches it, as a finger's does).
        /// </summary>
        static void Walk(Element element, int depth, View tapOwner, List<ScreenItem> items)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
            {
                return;
            }
            if (element is View view && Tapper(view) != null)
            {
                tapOwner = view;
            }
            Func<string> ownerTap = tapOwner != null ? GestureTap(tapOwner) : null;
            switch (element)
            {
                case TitleBar bar:
                    Add(items, depth, "titlebar: " + OneLine(bar.Title), bar, null, bar.Title);
                    foreach (ImageButton button in new[] { bar.BtnBack, bar.BtnLeft, bar.BtnRightRight })
                    {
                        Walk(button, depth + 1, tapOwner, items);
                    }
                    return;
                case XCheckBox box:
                    {
                        string shown = box.Checked ? box.CheckedText : box.UncheckedText;
                        string caption = OneLine(string.IsNullOrEmpty(shown) ? box.DefaultText : shown);
                        Add(items, depth, (box.Checked ? "[x] " : "[ ] ") + caption, box, GestureTap(box), caption);
                        return;
                    }
                case Xamarin.Forms.CheckBox box:
                    Add(items, depth, box.IsChecked ? "[x]" : "[ ]", box, () =>
                    {
                        if (!box.IsEnabled) return "disabled";
                        box.IsChecked = !box.IsChecked;
                        return null;
                    }, box.IsChecked ? "[x]" : "[ ]");
                    return;
                case Xamarin.Forms.GoogleMaps.Map map:
                    WalkMap(map, depth, items);
                    return;
                case ListView list:
                    WalkList(list, depth, items);
                    return;
                case PullToRefreshLayout refresh:
                    if (refresh.IsRefreshing)
                    {
                        Add(items, depth, "(refreshing)", refresh, null);
                    }
                    Walk(refresh.Content, depth, tapOwner, items);
                    return;
                case WebView web:
                    {
                        string source = web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource html ? OneLine(html.Html) : "";
                        Add(items, depth, "web: " + source, web, null, source);
                        return;
                    }
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Add(items, depth, "(working)", indicator, null);
                    }
                    return;
                case Label label:
                    {
                        string text = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            Add(items, depth, OneLine(text), label, ownerTap, text);
                        }
                        return;
                    }
                case InputView input:
                    WalkField(input, depth, items);
                    return;
                case Xamarin.Forms.Button button:
                    {
                        string text = !string.IsNullOrWhiteSpace(button.Text) ? button.Text : ImageName(button.ImageSource);
                        Add(items, depth, Button(text, button.IsEnabled), button, () => Press(button, button), text);
                        return;
                    }
                case ImageButton button:
                    {
                        string text = ImageName(button.Source);
                        Add(items, depth, Button(text, button.IsEnabled), button, () => Press(button, button), text, System.IO.Path.GetFileNameWithoutExtension(text));
                        return;
                    }
                case Image image:
                    {
                        string name = image is XWebImage web && !string.IsNullOrEmpty(web.ImageUrl) ? web.ImageUrl : ImageName(image.Source);
                        if (name != "")
                        {
                            Add(items, depth, "<" + name + ">", image, ownerTap, name, System.IO.Path.GetFileNameWithoutExtension(name));
                        }
                        return;
                    }
                case BoxView _:
                    return;
            }
            // A layout or a content view: its children in order; a layout of several views nests one step.
            var children = ((IElementController)element).LogicalChildren.ToList();
            int childDepth = element is Layout && children.Count > 1 && !(element is ContentView) ? depth + 1 : depth;
            if (element is Page)
            {
                childDepth = depth;
            }
            foreach (Element child in children)
            {
                Walk(child, childDepth, tapOwner, items);
            }
        }

        /// <summary>A finger's press, release and click on a button or image button.</summary>
        static string Press(VisualElement view, IButtonController controller)
        {
            if (!view.IsEnabled) return "disabled";
            controller.SendPressed();
            controller.SendReleased();
            controller.SendClicked();
            return null;
        }

        static void WalkField(InputView input, int depth, List<ScreenItem> items)
        {
            string placeholder = input.Placeholder ?? "";
            string label = "";
            // The label just before the field in the same layout names it.
            if (input.Parent is Layout<View> layout)
            {
                int index = layout.Children.IndexOf((View)(object)input);
                for (int i = index - 1; i >= 0; i--)
                {
                    if (layout.Children[i] is Label before && before.IsVisible && !string.IsNullOrWhiteSpace(before.Text))
                    {
                        label = OneLine(before.Text);
                        break;
                    }
                    if (layout.Children[i] is InputView)
                    {
                        break;
                    }
                }
            }
            string name = label != "" ? label : placeholder != "" ? OneLine(placeholder) : input.GetType().Name;
            string text = input.Text ?? "";
            if (input is Entry entry && entry.IsPassword)
            {
                text = new string('*', text.Length);
            }
            // An empty field shows its placeholder, greyed on a phone, when a label names it.
            if (text == "" && label != "" && placeholder != "" && placeholder != label)
            {
                text = "(" + OneLine(placeholder) + ")";
            }
            string state = !input.IsEnabled ? ", disabled" : input.IsReadOnly ? ", read-only" : "";
            var item = Add(items, depth, "[" + name + ": " + OneLine(text) + state + "]", input, null, label, placeholder);
            item.Kind = ItemKind.Field;
        }

        static void WalkMap(Xamarin.Forms.GoogleMaps.Map map, int depth, List<ScreenItem> items)
        {
            string F(double d) => d.ToString("0.######", CultureInfo.InvariantCulture);
            MapSpan region = map.VisibleRegion;
            string line = region == null ? "map: (no region)"
                : "map: centre " + F(region.Center.Latitude) + "," + F(region.Center.Longitude) + " radius " + F(region.Radius.Meters) + " m";
            Add(items, depth, line, map, null, "map");
            foreach (Pin pin in map.Pins.ToList())
            {
                Add(items, depth + 1, ("pin: " + OneLine(pin.Label)).TrimEnd() + " (" + F(pin.Position.Latitude) + "," + F(pin.Position.Longitude) + ")", map, null, pin.Label);
            }
            foreach (Polyline line2 in map.Polylines.ToList())
            {
                Add(items, depth + 1, "polyline: " + line2.Positions.Count + " points", map, null);
            }
            foreach (Polygon polygon in map.Polygons.ToList())
            {
                Add(items, depth + 1, "polygon: " + polygon.Positions.Count + " points", map, null);
            }
        }

        static void WalkList(ListView list, int depth, List<ScreenItem> items)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < templated.Count; i++)
            {
                int index = i;
                Cell cell = templated[i];
                string text = CellText(cell);
                if (text == "")
                {
                    text = OneLine(cell.BindingContext?.ToString());
                }
                Add(items, depth, "- " + text, list, () =>
                {
                    if (!list.IsEnabled || !cell.IsEnabled) return "disabled";
                    list.NotifyRowTapped(index, cell);
                    return null;
                }, text);
            }
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell text:
                    return OneLine(text.Text + (string.IsNullOrEmpty(text.Detail) ? "" : " | " + text.Detail));
                case SwitchCell sw:
                    return OneLine(sw.Text + (sw.On ? " [on]" : " [off]"));
                case EntryCell entry:
                    return OneLine("[" + entry.Label + ": " + entry.Text + "]");
                case ViewCell view:
                    {
                        var inner = new List<ScreenItem>();
                        Walk(view.View, 0, null, inner);
                        return OneLine(string.Join(" ", inner.Select(x => x.Line)));
                    }
                default:
                    return "";
            }
        }
    }
}
