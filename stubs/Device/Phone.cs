// Stand-in for the phone's screen and touch: shows the shown page as text (title, tabs, visible
// labels, entries, buttons, tappable pictures, list rows, alerts, toasts, notifications) and takes
// the user's input as a renderer would hand it to Xamarin.Forms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AndroidHost = Android.App.AndroidHost;
using AlertArguments = Xamarin.Forms.Internals.AlertArguments;
using MainLoop = Android.App.MainLoop;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Device
{
    public class Phone
    {
        readonly List<(string Text, Action Act, Element Target)> items = new List<(string, Action, Element)>();
        int toastsSeen;
        bool inRow;

        public static Phone Start()
        {
            AndroidHost.Launch(typeof(TelviVex.Droid.MainActivity).Assembly);
            var phone = new Phone();
            phone.Pump();
            return phone;
        }

        public static MainLoop Loop => AndroidHost.Loop;
        public Page Shown => HeadlessPlatform.Current.FindShownPage();
        AlertArguments Alert => AndroidHost.Alerts.FirstOrDefault();
        TabbedPage Tabs => Shown?.Parent?.Parent as TabbedPage ?? Shown?.Parent as TabbedPage;

        public void Pump(int quietMs = 300) => Loop.Pump(quietMs);
        public bool WaitFor(Func<bool> condition, int timeoutMs = 10000) => Loop.PumpUntil(condition, timeoutMs);

        /// <summary>The screen as text; interactive items are numbered for tap and type.</summary>
        public string Screen()
        {
            items.Clear();
            var text = new StringBuilder();
            var page = Shown;
            text.AppendLine("== " + page?.Title + " ==");
            var tabs = Tabs;
            if (tabs != null)
            {
                // Tabs that are not selected show as "(icon)" unless labels are forced on, however
                // few tabs there are, unlike Material's auto mode, which labels every tab when
                // there are three or fewer.
                var labeled = HeadlessPlatform.TabBar(tabs)?.LabelVisibilityMode == Google.Android.Material.BottomNavigation.LabelVisibilityMode.LabelVisibilityLabeled;
                text.AppendLine("Tabs: " + string.Join("  ", tabs.Children.Select(t => t == tabs.CurrentPage ? "[" + t.Title + "]" : labeled ? t.Title : "(icon)")));
            }
            if (page != null)
            {
                var titleView = NavigationPage.GetTitleView(page);
                if (titleView != null)
                    Walk(titleView, text, "  ");
                foreach (var item in page.ToolbarItems)
                    Add(text, "  ", "Toolbar " + item.Text, () => ((IMenuItemController)item).Activate(), item);
                Walk(page, text, "");
            }
            if (Alert != null)
                text.AppendLine($"ALERT {Alert.Title}: {Alert.Message}  [{string.Join("/", new[] { Alert.Accept, Alert.Cancel }.Where(b => b != null))}]");
            foreach (var toast in AndroidHost.Toasts.Skip(toastsSeen))
                text.AppendLine("TOAST " + toast);
            toastsSeen = AndroidHost.Toasts.Count;
            foreach (var n in AndroidHost.Notifications.Values)
                text.AppendLine("NOTIFICATION " + n);
            return text.ToString();
        }

        void Add(StringBuilder text, string indent, string label, Action act, Element target)
        {
            items.Add((label, act, target));
            text.AppendLine($"{indent}[{items.Count}] {label}");
        }

        void Walk(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View view)
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                    Add(text, indent, "(tap " + Describe(view) + ")", () => tap.SendTapped(view), view);
            switch (element)
            {
                case Label label:
                    var shown = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(shown))
                        text.AppendLine(indent + shown);
                    return;
                case Image image when inRow:
                    text.AppendLine(indent + "<" + Describe(image) + ">");
                    return;
                case Entry entry:
                    Add(text, indent, $"Entry <{entry.Placeholder}>: {entry.Text}", null, entry);
                    return;
                case SearchBar bar:
                    Add(text, indent, $"Search <{bar.Placeholder}>: {bar.Text}", () => bar.OnSearchButtonPressed(), bar);
                    return;
                case Button button:
                    Add(text, indent, "(" + button.Text + ")" + (button.IsEnabled ? "" : " disabled"), () => button.SendClicked(), button);
                    return;
                case ImageButton imageButton:
                    Add(text, indent, "(" + Describe(imageButton) + ")", () => ((IButtonController)imageButton).SendClicked(), imageButton);
                    return;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var index = i;
                        var cell = cells[i];
                        var row = new StringBuilder();
                        inRow = true;
                        if (cell is ViewCell viewCell)
                            Walk(viewCell.View, row, indent + "    ");
                        inRow = false;
                        Add(text, indent, "Row " + (i + 1) + ": " + string.Join(" | ", row.ToString().Split('\n').Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("["))),
                            () => list.NotifyRowTapped(index, cell), list);
                        foreach (var line in row.ToString().Split('\n').Where(l => l.Trim().StartsWith("[")))
                            text.AppendLine(line.TrimEnd());
                    }
                    return;
                case TableView table:
                    foreach (var cell in table.Root.SelectMany(s => s).OfType<ViewCell>())
                        Walk(cell.View, text, indent);
                    return;
                case PanCardView.CardsView cards:
                    Add(text, indent, "Carousel " + (cards.SelectedIndex + 1) + "/" + (cards.ItemsSource?.Cast<object>().Count() ?? 0) + " (swipe next|prev)", null, cards);
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, text, indent);
        }

        static string Describe(View view) => view switch
        {
            Image image => image.Source is FileImageSource f ? f.File : image.Source?.ToString(),
            ImageButton b => b.Source is FileImageSource f ? f.File : "image",
            Label label => label.Text,
            _ => string.Join(" ", ((IElementController)view).LogicalChildren.OfType<View>().Select(Describe).Where(d => !string.IsNullOrEmpty(d)))
        };

        int Find(string what, int nth)
        {
            Screen();
            if (int.TryParse(what, out var number))
                return number - 1;
            var matches = items.Select((item, index) => (item, index)).Where(x => x.item.Text.Contains(what, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count <= nth)
                throw new InvalidOperationException($"Nothing to act on called '{what}' on this screen:\n{Screen()}");
            return matches[nth].index;
        }

        /// <summary>Taps the item numbered so, or the nth whose text holds the words.</summary>
        public void Tap(string what, int nth = 0)
        {
            var item = items[Find(what, nth)];
            if (item.Target is VisualElement v && !v.IsEnabled)
                return;
            item.Act?.Invoke();
            Pump();
        }

        /// <summary>Types into the entry or search bar numbered so, or whose placeholder holds the words.</summary>
        public void Type(string field, string text)
        {
            // Sets the text in one step even when the field is disabled, unlike Tap, which skips
            // disabled targets, and unlike a device, where a disabled field takes no typing.
            switch (items[Find(field, 0)].Target)
            {
                case Entry entry:
                    entry.Text = text;
                    break;
                case SearchBar bar:
                    bar.Text = text;
                    break;
                default:
                    throw new InvalidOperationException(field + " is not a text field");
            }
            Pump();
        }

        /// <summary>The hardware back key; false when Android would close the activity.</summary>
        public bool Back()
        {
            var root = HeadlessPlatform.Current.ShownRoot;
            var handled = root.SendBackButtonPressed() || root != Application.Current.MainPage;
            Pump();
            return handled;
        }

        public void Answer(bool yes)
        {
            var alert = Alert ?? throw new InvalidOperationException("No alert is shown");
            AndroidHost.Alerts.Remove(alert);
            alert.SetResult(yes && alert.Accept != null);
            Pump();
        }

        public void SelectTab(string title)
        {
            var tabs = Tabs ?? (TabbedPage)Application.Current.MainPage;
            tabs.CurrentPage = tabs.Children.First(t => t.Title.Equals(title, StringComparison.OrdinalIgnoreCase));
            Pump();
        }

        public void Swipe(bool next)
        {
            Screen();
            items.Select(i => i.Target).OfType<PanCardView.CardsView>().Last().Swipe(next);
            Pump();
        }
    }
}
