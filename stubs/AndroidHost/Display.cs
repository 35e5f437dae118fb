// Stands in for the Android system and the phone screen: reads the shown Forms page into text lines, each with what a finger can do to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace AndroidHost
{
    /// <summary>One line of the screen and what tap, toggle and type do to it.</summary>
    public sealed class Shown
    {
        public int Number;
        public int Depth;
        public bool RowStart;
        /// <summary>The text that TEXT of a command is matched against (null: not a target).</summary>
        public string Text;
        /// <summary>A second text that matches, e.g. the placeholder of an entry that holds text.</summary>
        public string Alt;
        /// <summary>The printed line without indent (null: not printed, e.g. a toolbar item).</summary>
        public string Line;
        public Action Tap;
        /// <summary>The element on the line, which a hold presses (null: a row, cell or dialog line).</summary>
        public VisualElement Element;
        public Action Toggle;
        public Action<string> Type;
    }

    /// <summary>A finger that found nothing to do: printed as an error line.</summary>
    public sealed class HostError : Exception
    {
        public HostError(string message) : base(message) { }
    }

    /// <summary>Walks the visible page like a phone screen shows it.</summary>
    internal sealed class Display
    {
        readonly Func<VisualElement, string> _native;
        readonly ConditionalWeakTable<Cell, object> _appeared = new ConditionalWeakTable<Cell, object>();
        List<Shown> _items;
        int _number;
        Action _row;

        /// <summary>Set when a read made new cells: their content may still be loading.</summary>
        public bool Created;

        public Display(Func<VisualElement, string> native)
        {
            _native = native;
        }

        /// <summary>The visible page: the top modal page, else the root; inside it the presented menu or the detail, the current page of a navigation or tabbed page.</summary>
        public static List<Page> VisibleChain(Page root)
        {
            var chain = new List<Page>();
            var modal = root?.Navigation.ModalStack.LastOrDefault();
            var page = modal ?? root;
            while (page != null)
            {
                chain.Add(page);
                // An open side menu replaces the detail entirely here, while on a phone a strip of
                // the detail stays visible beside the drawer.
                if (page is MasterDetailPage mdp)
                    page = mdp.IsPresented ? mdp.Master : mdp.Detail;
                else if (page is NavigationPage nav)
                    page = nav.CurrentPage;
                else if (page is TabbedPage tabs)
                    page = tabs.CurrentPage;
                else if (page is CarouselPage carousel)
                    page = carousel.CurrentPage;
                else
                    break;
            }
            return chain;
        }

        public List<Shown> Read(Page root)
        {
            _items = new List<Shown>();
            _number = 0;
            _row = null;
            if (root == null)
            {
                Add(0, null, "(no page)");
                return _items;
            }

            var chain = VisibleChain(root);
            var navIndex = chain.FindLastIndex(p => p is NavigationPage);
            var titled = navIndex >= 0 && navIndex + 1 < chain.Count ? chain[navIndex + 1] : chain.Last();
            Add(0, null, "=== " + titled.Title + " ===");

            // A closed side menu shows as one line of its entries, as the drawer edge hints at it.
            if (chain.OfType<MasterDetailPage>().FirstOrDefault(m => !m.IsPresented)?.Master is ContentPage menu)
            {
                var entries = new Display(_native).Read(menu).Where(e => e.RowStart).Select(e => e.Line);
                Add(0, null, "menu (closed): " + string.Join(" | ", entries));
            }

            var toolbar = chain.SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
            {
                Add(0, null, "toolbar: " + string.Join(" ", toolbar.Select(t => "[" + t.Text + "]")));
                foreach (var item in toolbar)
                    _items.Add(new Shown { Text = item.Text, Tap = () => ActivateMenuItem(item) });
            }

            foreach (var multi in chain.OfType<MultiPage<Page>>())
                ShowTabs(multi.Children, multi.CurrentPage, p => multi.CurrentPage = p);
            foreach (var carousel in chain.OfType<CarouselPage>())
                ShowTabs(carousel.Children, carousel.CurrentPage, p => carousel.CurrentPage = (ContentPage)p);

            if (chain.Last() is ContentPage content && content.Content != null)
            {
                var first = _items.Count;
                Walk(content.Content, 0);
                var body = _items.Skip(first).Where(s => s.Line != null).ToList();
                var least = body.Count > 0 ? body.Min(s => s.Depth) : 0;
                foreach (var s in body)
                    s.Depth -= least;
            }
            return _items;
        }

        void ShowTabs(IEnumerable<Page> pages, Page current, Action<Page> select)
        {
            var list = pages.ToList();
            Add(0, null, "tabs: " + string.Join(" | ", list.Select(p => p == current ? "*" + p.Title + "*" : p.Title)));
            foreach (var page in list)
                _items.Add(new Shown { Text = page.Title, Tap = () => select(page) });
        }

        static void ActivateMenuItem(MenuItem item)
        {
            if (!((IMenuItemController)item).IsEnabled)
                throw new HostError("'" + item.Text + "' is disabled");
            ((IMenuItemController)item).Activate();
        }

        Shown Add(int depth, Element element, string line, string text = null, string prefix = "", string suffix = "")
        {
            var shown = new Shown { Depth = depth, Number = ++_number };
            if (element != null)
            {
                if (string.IsNullOrEmpty(text))
                    text = ParameterOf(element) ?? "#" + shown.Number;
                var row = _row;
                shown.Tap = () => TapElement(element, row);
                shown.Element = element as VisualElement;
                line = prefix + text + suffix;
            }
            shown.Text = text;
            shown.Line = line;
            _items.Add(shown);
            return shown;
        }

        void Walk(Element e, int depth)
        {
            // An element collapsed to no height takes no room on the screen.
            if (e is VisualElement visual && (!visual.IsVisible || visual.HeightRequest == 0))
                return;
            var native = e is VisualElement ve && _native != null ? _native(ve) : null;

            switch (e)
            {
                case Label label:
                    var text = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                    if (!string.IsNullOrEmpty(text) || label.GestureRecognizers.Count > 0)
                    {
                        var shown = Add(depth, label, null, OneLine(text));
                        var sw = RowSwitch(label);
                        if (sw != null)
                            shown.Toggle = () => sw.IsToggled = !sw.IsToggled;
                    }
                    break;
                case Button button:
                    Add(depth, button, null, OneLine(button.Text), "[", button.IsEnabled ? "]" : "] (disabled)");
                    break;
                case Switch toggle:
                    var switchShown = Add(depth, toggle, null, null, toggle.IsToggled ? "[x] " : "[ ] ");
                    switchShown.Toggle = switchShown.Tap = () => toggle.IsToggled = !toggle.IsToggled;
                    break;
                case SearchBar search:
                    // The text is set in one step and the search is pressed at once, while on a
                    // phone Text changes key by key and the search runs only when the user presses
                    // it.
                    AddInput(depth, search, "search: ", search.Text, search.Placeholder, v =>
                    {
                        search.Text = v;
                        search.OnSearchButtonPressed();
                    });
                    break;
                case Entry entry:
                    // The whole text is set in one step and Completed is sent at once, while
                    // typing on a phone changes Text key by key and sends Completed only when the
                    // user confirms.
                    AddInput(depth, entry, "entry: ", entry.Text, entry.Placeholder, v =>
                    {
                        entry.Text = v;
                        entry.SendCompleted();
                    });
                    break;
                case Slider slider:
                    var sliderShown = Add(depth, slider, null, null, "slider ", FormattableString.Invariant($": {slider.Value:0.###} in {slider.Minimum:0.###}..{slider.Maximum:0.###}"));
                    sliderShown.Type = v => slider.Value = double.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case ProgressBar progress:
                    Add(depth, progress, null, null, "progress ", FormattableString.Invariant($": {Math.Round(progress.Progress * 100) + 0}%"));
                    break;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Add(depth, busy, null, "(busy)");
                    break;
                case Image image:
                    var source = ImageName(image);
                    if (source != null)
                        Add(depth, image, null, source, "image: ");
                    break;
                case WebView web:
                    // Only the HTML's text shows, in lines split at block tags, with script, style
                    // and head dropped, and a URL source shows just its address instead of the
                    // loaded page.
                    var lines = web.Source is HtmlWebViewSource html ? HtmlLines(html.Html)
                        : web.Source is UrlWebViewSource url ? new[] { url.Url } : new string[0];
                    foreach (var line in lines)
                        Add(depth, web, null, line);
                    break;
                case ListView list:
                    if (native != null)
                        Add(depth, list, null, native);
                    ShowList(list, depth);
                    return;
                case TableView table:
                    if (native != null)
                        Add(depth, table, null, native);
                    ShowTable(table, depth);
                    return;
                case ILayoutController layout:
                    if (native != null)
                        Add(depth, e, null, native);
                    var visible = layout.Children.Count(c => c is VisualElement v && v.IsVisible);
                    foreach (var child in layout.Children.ToList())
                        Walk(child, visible > 1 ? depth + 1 : depth);
                    return;
                default:
                    Add(depth, e, null, native ?? "<" + e.GetType().Name + ">");
                    return;
            }
            if (native != null)
                Add(depth, e, null, native);
        }

        void AddInput(int depth, View view, string prefix, string text, string placeholder, Action<string> type)
        {
            var shown = string.IsNullOrEmpty(text)
                ? Add(depth, view, null, placeholder, prefix + "(", ")")
                : Add(depth, view, null, OneLine(text), prefix);
            shown.Alt = placeholder;
            shown.Type = type;
        }

        void ShowList(ListView list, int depth)
        {
            if (list.HeaderElement != null)
                Walk(list.HeaderElement, depth);
            else if (list.Header is string header)
                Add(depth, list, null, header);

            // Every row is read, as if the whole list fit on the screen, while a real ListView
            // shows only the rows in view and reaches the others by scrolling.
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null)
                        ShowCell(group.HeaderContent, depth, null);
                    for (var i = 0; i < group.Count; i++)
                    {
                        int gi = g, ii = i;
                        var cell = group[i];
                        ShowCell(cell, depth + 1, () => TapRow(list, gi, ii, cell));
                    }
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                {
                    int ii = i;
                    var cell = items[i];
                    ShowCell(cell, depth, () => TapRow(list, 0, ii, cell));
                }
            }

            if (list.FooterElement != null)
                Walk(list.FooterElement, depth);
            else if (list.Footer is string footer)
                Add(depth, list, null, footer);
        }

        static void TapRow(ListView list, int group, int index, Cell cell)
        {
            if (!list.IsEnabled || !cell.IsEnabled)
                throw new HostError("the row is disabled");
            list.NotifyRowTapped(group, index, cell);
        }

        void ShowTable(TableView table, int depth)
        {
            var model = ((ITableViewController)table).Model;
            for (var s = 0; s < model.GetSectionCount(); s++)
            {
                var title = model.GetSectionTitle(s);
                if (!string.IsNullOrEmpty(title))
                    Add(depth, null, "-- " + title + " --");
                for (var r = 0; r < model.GetRowCount(s); r++)
                {
                    int ss = s, rr = r;
                    var cell = model.GetCell(s, r);
                    ShowCell(cell, depth + 1, () =>
                    {
                        if (!cell.IsEnabled)
                            throw new HostError("the cell is disabled");
                        model.RowSelected(ss, rr);
                    });
                }
            }
        }

        void ShowCell(Cell cell, int depth, Action tap)
        {
            // Appearing is sent once for the life of a cell, as _appeared remembers it, while on a
            // phone a cell's Appearing can come again when it scrolls back into view.
            if (!_appeared.TryGetValue(cell, out _))
            {
                _appeared.Add(cell, null);
                Created = true;
                cell.SendAppearing();
            }

            var first = _items.Count;
            var outer = _row;
            _row = tap;
            Shown shown = null;
            switch (cell)
            {
                case SwitchCell switchCell:
                    shown = Add(depth, null, null);
                    shown.Text = switchCell.Text;
                    shown.Line = (switchCell.On ? "[x] " : "[ ] ") + switchCell.Text;
                    shown.Tap = shown.Toggle = () => switchCell.On = !switchCell.On;
                    break;
                case EntryCell entryCell:
                    shown = Add(depth, null, null);
                    shown.Text = string.IsNullOrEmpty(entryCell.Text) ? entryCell.Placeholder : entryCell.Text;
                    shown.Alt = entryCell.Label;
                    shown.Line = entryCell.Label + ": " + (string.IsNullOrEmpty(entryCell.Text) ? "(" + entryCell.Placeholder + ")" : entryCell.Text);
                    shown.Type = v =>
                    {
                        entryCell.Text = v;
                        entryCell.SendCompleted();
                    };
                    break;
                case TextCell textCell:
                    shown = Add(depth, null, null);
                    shown.Text = OneLine(textCell.Text);
                    shown.Line = shown.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " (" + OneLine(textCell.Detail) + ")");
                    shown.Tap = tap;
                    break;
                case ViewCell viewCell:
                    if (viewCell.View != null)
                        Walk(viewCell.View, depth);
                    break;
            }
            _row = outer;

            var lines = _items.Skip(first).Where(s => s.Line != null).ToList();
            if (lines.Count > 0)
            {
                var least = lines.Min(s => s.Depth);
                foreach (var s in lines)
                    s.Depth += depth + 1 - least;
                lines[0].RowStart = true;
                lines[0].Depth = depth;
            }
        }

        /// <summary>A tap lands on the element, else on what lies over it in the same grid cell, else goes up to a parent that takes taps, else to its list row or table cell.</summary>
        static void TapElement(Element element, Action row)
        {
            for (var e = element; e != null && !(e is Page) && !(e is Cell); e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled)
                    throw new HostError("it is disabled");
                if (e is View v && v.Parent is Grid grid)
                {
                    // A later sibling counts as lying over the element only when its row and
                    // column equal the element's, while a phone hit-tests drawn bounds, so spans
                    // and views in other cells can also catch the touch there.
                    var over = grid.Children.Skip(grid.Children.IndexOf(v) + 1)
                        .LastOrDefault(o => o.IsVisible && Grid.GetRow(o) == Grid.GetRow(v) && Grid.GetColumn(o) == Grid.GetColumn(v) && TakesTaps(o));
                    if (over != null)
                    {
                        TapElement(over, row);
                        return;
                    }
                }
                if (TapOne(e))
                    return;
            }
            if (row == null)
                throw new HostError("nothing happens on a tap there");
            row();
        }

        static bool TakesTaps(View view)
        {
            return view is Button || view is Switch || view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        static bool TapOne(Element e)
        {
            switch (e)
            {
                case Button button:
                    // Pressed, Clicked and Released are sent at once with no time held between
                    // them, in this order, while on Android Released comes at touch up before
                    // Clicked, and no native Touch handler of a renderer runs here.
                    button.SendPressed();
                    button.SendClicked();
                    button.SendReleased();
                    return true;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return true;
                case View view:
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    foreach (var tap in taps)
                        tap.SendTapped(view);
                    return taps.Count > 0;
            }
            return false;
        }

        /// <summary>The one switch in the label's row: a sibling in the same layout, in the same grid row.</summary>
        static Switch RowSwitch(Label label)
        {
            if (!(label.Parent is Layout<View> layout))
                return null;
            var switches = layout.Children.OfType<Switch>().Where(s => s.IsVisible
                && (!(layout is Grid) || Grid.GetRow(s) == Grid.GetRow(label))).ToList();
            return switches.Count == 1 ? switches[0] : null;
        }

        static string ParameterOf(Element e)
        {
            var parameter = (e as Button)?.CommandParameter
                ?? (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Select(t => t.CommandParameter).FirstOrDefault(p => p != null);
            var text = parameter?.ToString();
            return string.IsNullOrEmpty(text) ? null : OneLine(text);
        }

        /// <summary>The file or resource an image shows: the app's image controls name it themselves (resource path, database name).</summary>
        static string ImageName(Image image)
        {
            if (image.Source == null || image.Source.IsEmpty)
                return null;
            foreach (var name in new[] { "EmbeddedResourcePath", "DatabaseSource" })
                if (image.GetType().GetProperty(name)?.GetValue(image) is string own && own.Length > 0)
                    return own;
            switch (image.Source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return image.Source.GetType().Name;
            }
        }

        public static string Print(IEnumerable<Shown> items)
        {
            var text = new System.Text.StringBuilder();
            foreach (var s in items.Where(s => s.Line != null))
                text.Append(' ', 2 * s.Depth).Append(s.RowStart ? "- " : "").Append(s.Line).Append('\n');
            return text.ToString();
        }

        /// <summary>The item shown as TEXT that can do the action: exact text first, then ignoring case, then the one that starts with it, then the one that contains it; "#7" is the seventh line.</summary>
        public static Shown Find(IEnumerable<Shown> items, string text, Func<Shown, bool> can)
        {
            var all = items.Where(s => s.Text != null || s.Alt != null).ToList();
            var pool = all.Where(can).ToList();
            Func<Func<string, bool>, List<Shown>> with = test => pool.Where(s => (s.Text != null && test(s.Text)) || (s.Alt != null && test(s.Alt))).ToList();
            var found = with(t => t == text).FirstOrDefault()
                ?? pool.FirstOrDefault(s => s.Number > 0 && "#" + s.Number == text)
                ?? with(t => string.Equals(t, text, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (found != null)
                return found;
            foreach (var test in new Func<string, bool>[]
            {
                t => t.StartsWith(text, StringComparison.OrdinalIgnoreCase),
                t => t.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0,
            })
            {
                var some = with(test);
                if (some.Count == 1)
                    return some[0];
                if (some.Count > 1)
                    throw new HostError("'" + text + "' is not unique: " + string.Join(", ", some.Select(s => "'" + s.Text + "'")));
            }
            throw new HostError(all.Any(s => s.Text == text || s.Alt == text)
                ? "'" + text + "' can't do that"
                : "'" + text + "' is not shown");
        }

        static string OneLine(string text)
        {
            return text == null ? null : Regex.Replace(text.Trim(), @"\s*\r?\n\s*", " / ");
        }

        static IEnumerable<string> HtmlLines(string html)
        {
            if (string.IsNullOrEmpty(html))
                return new string[0];
            var s = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\s+", " ");
            s = Regex.Replace(s, @"<br\s*/?>|</?(p|div|h\d|li|tr|ul|ol|table|section|article|header|footer|blockquote|pre)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            s = WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]+>", ""));
            return s.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        }
    }
}
