// Part of the phone stand-in: the commands a test or a person types (tap, type, map, pull, menu,
// answer, back, wait, show), done as a finger and the phone's keys would, on the main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace ZalmeRoPhone
{
    internal static class Commands
    {
        public const string Help = "commands: show | tap TEXT [N] | type FIELD TEXT | map LAT LNG | pull | menu | answer BUTTON | back | wait SECONDS | quit";

        /// <summary>Runs one command line; returns an error line, or null when it went well.</summary>
        public static string Run(string line)
        {
            string trimmed = line.Trim();
            int space = trimmed.IndexOf(' ');
            string verb = (space < 0 ? trimmed : trimmed.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : trimmed.Substring(space + 1).Trim();
            switch (verb)
            {
                case "show":
                    return null;
                case "wait":
                    {
                        if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) || seconds < 0)
                        {
                            return "error: wait needs a number of seconds";
                        }
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                        return null;
                    }
                case "tap":
                    return MainThread.Invoke(() => Tap(rest));
                case "type":
                    return MainThread.Invoke(() => Type(rest));
                case "map":
                    return MainThread.Invoke(() => MapTap(rest));
                case "pull":
                    return MainThread.Invoke(Pull);
                case "menu":
                    return MainThread.Invoke(Menu);
                case "answer":
                    return MainThread.Invoke(() => Answer(rest));
                case "back":
                    return MainThread.Invoke(Back);
                default:
                    return "error: unknown command '" + verb + "'. " + Help;
            }
        }

        static string Norm(string text) => Screen.OneLine(text).ToLowerInvariant();

        /// <summary>Strips one pair of surrounding double quotes.</summary>
        static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }

        /// <summary>Items matching the name: exact matches if any, else those containing it.</summary>
        static List<ScreenItem> Match(IEnumerable<ScreenItem> items, string name)
        {
            string wanted = Norm(name);
            var list = items.ToList();
            var exact = list.Where(i => i.Names.Any(n => Norm(n) == wanted)).ToList();
            if (exact.Count > 0)
            {
                return exact;
            }
            return list.Where(i => i.Names.Any(n => Norm(n).Contains(wanted))).ToList();
        }

        static string AlertOpen()
        {
            return Platform.Alerts.Count > 0 ? "error: an alert is open ('" + Screen.OneLine(Platform.Alerts.Last().Title) + "'): use answer or back" : null;
        }

        /// <summary>What a finger can reach: the open menu only, or the page's toolbar and views.</summary>
        static List<ScreenItem> Reachable()
        {
            FlyoutPage menuOwner = Screen.OpenMenuOwner();
            if (menuOwner != null)
            {
                return Screen.PageItems(menuOwner.Flyout);
            }
            Page page = Platform.TopPage();
            if (page == null)
            {
                return new List<ScreenItem>();
            }
            return Screen.ToolbarItems(page).Concat(Screen.PageItems(page)).ToList();
        }

        static string Tap(string args)
        {
            string blocked = AlertOpen();
            if (blocked != null)
            {
                return blocked;
            }
            string name = args;
            int n = 1;
            string[] words = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 1 && int.TryParse(words[words.Length - 1], out int parsed) && parsed >= 1)
            {
                n = parsed;
                name = string.Join(" ", words.Take(words.Length - 1));
            }
            name = Unquote(name);
            if (name == "")
            {
                return "error: tap needs a text";
            }
            List<ScreenItem> found = Match(Reachable().Where(i => i.Kind == ItemKind.Tappable), name);
            if (found.Count < n)
            {
                return found.Count == 0 ? "error: nothing to tap shows '" + name + "'" : "error: only " + found.Count + " tappable views show '" + name + "'";
            }
            ScreenItem item = found[n - 1];
            // The finger leaves the field it typed in: the keyboard closes.
            Platform.Unfocus();
            string result = item.Tap();
            return result == null ? null : "error: " + item.Line + " is " + result;
        }

        static string Type(string args)
        {
            string blocked = AlertOpen();
            if (blocked != null)
            {
                return blocked;
            }
            List<ScreenItem> fields = Reachable().Where(i => i.Kind == ItemKind.Field).ToList();
            ScreenItem field = null;
            string text = null;
            args = args.Trim();
            if (args.StartsWith("\""))
            {
                int close = args.IndexOf('"', 1);
                if (close < 0)
                {
                    return "error: missing closing quote";
                }
                field = Match(fields, args.Substring(1, close - 1)).FirstOrDefault();
                text = args.Substring(close + 1);
            }
            else
            {
                // The longest run of first words that names a field (exactly, then contained).
                string[] words = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                foreach (bool exact in new[] { true, false })
                {
                    for (int k = words.Length; k >= 1 && field == null; k--)
                    {
                        string name = Norm(string.Join(" ", words.Take(k)));
                        field = fields.FirstOrDefault(f => f.Names.Any(x => exact ? Norm(x) == name : Norm(x).Contains(name)));
                        if (field != null)
                        {
                            text = string.Join(" ", words.Skip(k));
                            // Keep the text's own spacing: cut after the k-th word of the line.
                            int at = 0;
                            for (int w = 0; w < k; w++)
                            {
                                at = args.IndexOf(words[w], at, StringComparison.Ordinal) + words[w].Length;
                            }
                            text = args.Substring(at);
                        }
                    }
                    if (field != null)
                    {
                        break;
                    }
                }
            }
            if (field == null)
            {
                return "error: no field named '" + args + "'";
            }
            text = Unquote(text.Trim());
            var input = (InputView)field.View;
            if (!input.IsEnabled || input.IsReadOnly)
            {
                return "error: " + field.Line + " cannot be typed in";
            }
            if (!Platform.Focus(input))
            {
                return "error: " + field.Line + " does not keep the focus";
            }
            if (input.MaxLength >= 0 && text.Length > input.MaxLength)
            {
                text = text.Substring(0, input.MaxLength);
            }
            // The whole text arrives in one assignment, so the view gets a single change to the
            // final value. A phone keyboard instead changes the text one keystroke at a time,
            // raising TextChanged for each character.
            input.Text = text;
            return null;
        }

        static T Find<T>() where T : Element
        {
            Page page = Platform.TopPage();
            return page == null ? null : Screen.PageItems(page).Select(i => i.View).OfType<T>().FirstOrDefault()
                ?? ((IElementController)page).Descendants().OfType<T>().FirstOrDefault(v => IsShown(v as VisualElement));
        }

        static bool IsShown(VisualElement view)
        {
            for (Element e = view; e != null; e = e.Parent)
            {
                if (e is VisualElement v && !v.IsVisible)
                {
                    return false;
                }
            }
            return view != null;
        }

        static string MapTap(string args)
        {
            string blocked = AlertOpen();
            if (blocked != null)
            {
                return blocked;
            }
            string[] parts = args.Replace(",", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng))
            {
                return "error: map needs LAT LNG";
            }
            var map = Find<Xamarin.Forms.GoogleMaps.Map>();
            if (map == null)
            {
                return "error: no map on the screen";
            }
            Platform.Unfocus();
            map.SendMapClicked(new Position(lat, lng));
            return null;
        }

        static string Pull()
        {
            string blocked = AlertOpen();
            if (blocked != null)
            {
                return blocked;
            }
            var layout = Find<PullToRefreshLayout>();
            if (layout == null)
            {
                return "error: nothing to pull on the screen";
            }
            if (layout.IsRefreshing || !layout.IsEnabled)
            {
                return "error: the page is already refreshing";
            }
            Platform.Unfocus();
            layout.Refresh();
            return null;
        }

        static string Menu()
        {
            string blocked = AlertOpen();
            if (blocked != null)
            {
                return blocked;
            }
            FlyoutPage owner = Platform.VisiblePages().OfType<FlyoutPage>().FirstOrDefault();
            if (owner == null)
            {
                return "error: no side menu on this page";
            }
            Platform.Unfocus();
            owner.IsPresented = !owner.IsPresented;
            return null;
        }

        static string Answer(string args)
        {
            if (Platform.Alerts.Count == 0)
            {
                return "error: no alert is open";
            }
            PendingAlert alert = Platform.Alerts.Last();
            string wanted = Norm(Unquote(args));
            string button = alert.Buttons.FirstOrDefault(b => Norm(b) == wanted)
                ?? (wanted == "" ? null : alert.Buttons.FirstOrDefault(b => Norm(b).Contains(wanted)));
            if (button == null)
            {
                return "error: the alert has no button '" + args + "'";
            }
            Platform.Alerts.Remove(alert);
            alert.Answer(button);
            return null;
        }

        /// <summary>The Android back key.</summary>
        static string Back()
        {
            if (Platform.Alerts.Count > 0)
            {
                // A dialog is cancelled.
                PendingAlert alert = Platform.Alerts.Last();
                Platform.Alerts.Remove(alert);
                alert.Answer(null);
                return null;
            }
            FlyoutPage menuOwner = Screen.OpenMenuOwner();
            if (menuOwner != null && menuOwner.CanChangeIsPresented)
            {
                // The open side menu (a drawer) closes.
                menuOwner.IsPresented = false;
                return null;
            }
            Application app = Application.Current;
            if (app?.MainPage == null)
            {
                return null;
            }
            IReadOnlyList<Page> modals = app.MainPage.Navigation.ModalStack;
            Page top = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
            // If the top page leaves the key unhandled and no modal page is open, nothing happens
            // here. On Android, Xamarin.Forms' activity would pass the key on to the system, which
            // leaves the app. The modal pop is started but not awaited.
            if (!top.SendBackButtonPressed() && modals.Count > 0)
            {
                top.Navigation.PopModalAsync();
            }
            return null;
        }
    }
}
