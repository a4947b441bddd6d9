// Start program standing in for the phone: writes what the phone's screen shows as text, numbering what can be tapped or typed into.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace StandIn
{
    /// One screen as text; Items[n - 1] is what `[n]` stands for. Runs on the main thread.
    class ScreenText
    {
        public readonly List<object> Items = new List<object>();
        readonly List<string> _Lines = new List<string>();

        public class Row { public ListView List; public int Group; public int Index; public Cell Cell; }
        public class Tap { public View Sender; public IList<TapGestureRecognizer> Recognizers; }
        public class Tab { public TabbedPage Pages; public Page Page; }

        public string Render(Page mainPage, object openPicker)
        {
            if (mainPage == null)
                return "(no screen yet)";
            Page _Modal = mainPage.Navigation.ModalStack.LastOrDefault();
            var _Chain = new List<Page>();
            for (Page p = _Modal ?? mainPage; p != null; p = Inner(p))
                _Chain.Add(p);
            Page _Shown = _Chain.Last();
            string _Title = _Chain.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t));
            var _Marks = new List<string>();
            if (_Modal != null)
            {
                var _Stack = mainPage.Navigation.ModalStack;
                Page _Under = _Stack.Count > 1 ? _Stack[_Stack.Count - 2] : mainPage;
                while (Inner(_Under) != null)
                    _Under = Inner(_Under);
                _Marks.Add("popup over \"" + _Under?.Title + "\"");
            }
            if (_Chain.OfType<FlyoutPage>().Any(f => f.IsPresented))
                _Marks.Add("menu open");
            else if (_Chain.OfType<FlyoutPage>().Any())
                _Marks.Add("menu: `menu`");
            if (_Chain.OfType<NavigationPage>().Any(n => n.Navigation.NavigationStack.Count > 1))
                _Marks.Add("back arrow");
            _Lines.Add("=== " + (_Title ?? _Shown.GetType().Name) + " ===" + (_Marks.Count > 0 ? "  (" + string.Join(", ", _Marks) + ")" : ""));

            var _Toolbar = _Chain.SelectMany(p => p.ToolbarItems).Distinct().ToList();
            if (_Toolbar.Count > 0)
                _Lines.Add("toolbar: " + string.Join("  ", _Toolbar.Select(i => "[" + Number(i) + "] " + (i.Text ?? Source(i.IconImageSource)) + (i.IsEnabled ? "" : " (disabled)"))));
            foreach (TabbedPage _Tabs in _Chain.OfType<TabbedPage>())
                _Lines.Add("tabs: " + string.Join("  ", _Tabs.Children.Select(c => "[" + Number(new Tab { Pages = _Tabs, Page = c }) + "] " + (c == _Tabs.CurrentPage ? "*" + c.Title + "*" : c.Title))));

            Children(_Shown, null, 0);

            if (openPicker is Picker _Picker)
                _Lines.Add("--- picker" + Quoted(_Picker.Title) + " is open: " + string.Join(" | ", _Picker.Items) + "  (choose TEXT)");
            else if (openPicker is DatePicker)
                _Lines.Add("--- date picker is open  (choose yyyy-MM-dd)");
            return string.Join("\n", _Lines);
        }

        /// The page shown inside a container page (as Android's toolbar tracker follows it), or null.
        static Page Inner(Page p) => p is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : p is NavigationPage n ? n.CurrentPage : (p as TabbedPage)?.CurrentPage;

        int Number(object item)
        {
            Items.Add(item);
            return Items.Count;
        }

        static string Pad(int indent) => new string(' ', indent * 4);

        static string Source(ImageSource s) => s switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource g => "glyph " + g.Glyph,
            null => null,
            _ => "(picture)",
        };

        static string Quoted(string s) => string.IsNullOrEmpty(s) ? "" : " \"" + s + "\"";

        static string Off(VisualElement v) => Enabled(v) ? "" : " (disabled)";

        /// As on Android, a disabled view takes no touch for anything inside it.
        public static bool Enabled(Element e) => e == null || (!(e is VisualElement v) || v.IsEnabled) && Enabled(e.Parent);

        /// Adds one numbered line whose text is gathered from what `fill` finds inside; interactive views inside get lines below it.
        void Numbered(object item, string kind, int indent, Action<List<string>> fill)
        {
            int _N = Number(item);
            int _At = _Lines.Count;
            _Lines.Add(null);
            var _Parts = new List<string>();
            fill(_Parts);
            _Lines[_At] = Pad(indent) + "[" + _N + "] " + kind + string.Join(" | ", _Parts.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Replace('\n', ' ')));
        }

        void Text(string text, List<string> parts, int indent)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            if (parts != null)
                parts.Add(text.Trim());
            else
                _Lines.Add(Pad(indent) + text.Trim().Replace("\n", "\n" + Pad(indent)));
        }

        void Line(int indent, string text) => _Lines.Add(Pad(indent) + "[" + text);

        void Children(Element e, List<string> parts, int indent)
        {
            IEnumerable<Element> _Children = ((IElementController)e).LogicalChildren;
            // On a device the order of a Grid's children decides only which one draws on top. Here
            // it sets the order of the lines: row first, then column.
            if (e is Grid)
                _Children = _Children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToList();
            // Every child is written out, including anything that would be scrolled out of view on
            // a phone's screen.
            foreach (Element c in _Children.ToList())
                Walk(c, parts, indent);
        }

        void Walk(Element e, List<string> parts, int indent, bool withTaps = true)
        {
            // Only IsVisible hides a view here. A view with zero opacity or zero size, which a
            // device does not show, is still listed and numbered.
            if (e is VisualElement _Visual && !_Visual.IsVisible)
                return;
            var _Taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (withTaps && _Taps?.Count > 0)
            {
                Numbered(new Tap { Sender = (View)e, Recognizers = _Taps }, "tap: ", indent, p => Walk(e, p, indent + 1, false));
                return;
            }
            switch (e)
            {
                case Label l:
                    Text(l.Text ?? (l.FormattedText == null ? null : string.Concat(l.FormattedText.Spans.Select(s => s.Text))), parts, indent);
                    foreach (Span s in l.FormattedText?.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
                        Line(indent, Number(new Tap { Sender = l, Recognizers = s.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() }) + "] link" + Quoted(s.Text));
                    return;
                case Button b:
                    Line(indent, Number(b) + "] Button" + Quoted(b.Text) + Off(b));
                    return;
                case Entry en:
                    Line(indent, Number(en) + "] Entry" + Quoted(en.Placeholder) + " = " + (en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text) + (en.IsReadOnly ? " (read-only)" : "") + Off(en));
                    return;
                case Editor ed:
                    Line(indent, Number(ed) + "] Editor" + Quoted(ed.Placeholder) + " = " + ed.Text + (ed.IsReadOnly ? " (read-only)" : "") + Off(ed));
                    return;
                case SearchBar sb:
                    Line(indent, Number(sb) + "] SearchBar" + Quoted(sb.Placeholder) + " = " + sb.Text + Off(sb));
                    return;
                case Switch sw:
                    Line(indent, Number(sw) + "] Switch = " + (sw.IsToggled ? "on" : "off") + Off(sw));
                    return;
                case CheckBox cb:
                    Line(indent, Number(cb) + "] CheckBox = " + (cb.IsChecked ? "on" : "off") + Off(cb));
                    return;
                case Picker pk:
                    Line(indent, Number(pk) + "] Picker" + Quoted(pk.Title) + " = " + (pk.SelectedIndex >= 0 && pk.SelectedIndex < pk.Items.Count ? pk.Items[pk.SelectedIndex] : "") + Off(pk));
                    return;
                case DatePicker dp:
                    Line(indent, Number(dp) + "] DatePicker = " + dp.Date.ToString("yyyy-MM-dd") + Off(dp));
                    return;
                case Image im:
                    if (Source(im.Source) != null)
                        Text((parts != null ? "img " : "Image ") + Source(im.Source), parts, indent);
                    return;
                case ActivityIndicator ai:
                    if (ai.IsRunning)
                        Text("(busy…)", parts, indent);
                    return;
                case ProgressBar pb:
                    Text("progress " + Math.Round(pb.Progress * 100) + "%", parts, indent);
                    return;
                case zenteNix.Components.PhotoEditor pe:
                    Line(indent, Number(pe) + "] drawing" + (pe.PhotoPath != null ? " over " + pe.PhotoPath : "") + "  (draw N x,y x,y …)" + Off(pe));
                    return;
                case ListView lv:
                    if (lv.Header is View _Header)
                        Walk(_Header, parts, indent);
                    Rows(lv, indent);
                    if (lv.Footer is View _Footer)
                        Walk(_Footer, parts, indent);
                    return;
            }
            Children(e, parts, indent);
        }

        void Rows(ListView lv, int indent)
        {
            // Every row is listed, whereas Android's list view creates views only for the rows
            // that fit on screen.
            var _Items = lv.TemplatedItems;
            if (!lv.IsGroupingEnabled)
            {
                for (int r = 0; r < _Items.Count; r++)
                    RowLine(lv, 0, r, _Items[r], indent);
                return;
            }
            for (int g = 0; g < _Items.Count; g++)
            {
                var _Group = ((ITemplatedItemsList<Cell>)_Items).GetGroup(g);
                int _At = _Lines.Count;
                var _Parts = new List<string>();
                CellContent(_Group.HeaderContent, _Parts, indent + 1);
                _Lines.Insert(_At, Pad(indent) + "--- " + string.Join(" | ", _Parts.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Replace('\n', ' '))) + " ---");
                for (int r = 0; r < _Group.Count; r++)
                    RowLine(lv, g, r, _Group[r], indent);
            }
        }

        void RowLine(ListView lv, int group, int index, Cell cell, int indent)
        {
            Numbered(new Row { List = lv, Group = group, Index = index, Cell = cell }, "row" + (cell.IsEnabled && lv.IsEnabled ? "" : " (disabled)") + ": ", indent, p => CellContent(cell, p, indent + 1));
        }

        void CellContent(Cell cell, List<string> parts, int indent)
        {
            switch (cell)
            {
                case ViewCell vc when vc.View != null:
                    Walk(vc.View, parts, indent);
                    break;
                case TextCell tc:
                    parts.Add(tc.Text);
                    parts.Add(tc.Detail);
                    break;
                case SwitchCell sc:
                    parts.Add(sc.Text + " = " + (sc.On ? "on" : "off"));
                    break;
                case EntryCell ec:
                    parts.Add(ec.Label + " = " + ec.Text);
                    break;
            }
        }
    }
}
