// Stand-in (stubs/Device) of the phone's display: the shown pages of the headless platform as
// text, one element a line, then the dialogs waiting for an answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DalneRia.Stubs;
using Xamarin.Forms;

namespace DalneRia.Device
{
    /// <summary>
    /// Renders what the headless platform currently shows as plain text, in a fixed order: notices
    /// taken from the platform (each prefixed "! "), then every shown page that is not a
    /// NavigationPage or FlyoutPage, then the dialogs waiting for an answer. Each page gets a
    /// header line and, if any, a toolbar line built from its own items plus those of the
    /// containers listed before it. Describe then walks the page's logical tree, skipping invisible
    /// elements. ListView, CollectionView and web-view rows are printed as "[i]" lines, with "*"
    /// marking the selected one, so commands can refer to rows by index.
    /// </summary>
    static class ScreenText
    {
        /// <summary>Loop thread only.</summary>
        public static string Of(HeadlessPlatform platform)
        {
            var text = new StringBuilder();
            foreach (var notice in platform.TakeNotices()) text.Append("! ").AppendLine(notice);
            var pages = platform.ShownPages;
            if (pages.Count == 0) text.AppendLine("(no page)");
            foreach (var page in pages.Where(p => !IsContainer(p)))
            {
                var menu = page.Parent is FlyoutPage f && f.Flyout == page ? " (menu)" : "";
                text.AppendLine($"== {(string.IsNullOrEmpty(page.Title) ? "" : page.Title + " ")}[{page.GetType().Name}]{menu} ==");
                var toolbar = pages.TakeWhile(p => p != page).Where(IsContainer).Append(page).SelectMany(p => p.ToolbarItems).ToList();
                if (toolbar.Count > 0)
                    text.AppendLine("toolbar: " + string.Join(" ", toolbar.Select(t => $"[{(!string.IsNullOrEmpty(t.Text) ? t.Text : !string.IsNullOrEmpty(t.StyleId) ? t.StyleId : (t.IconImageSource as FileImageSource)?.File)}]" + (t.IsEnabled ? "" : " disabled"))));
                if (page is ContentPage content && content.Content != null) Describe(content.Content, text);
            }
            foreach (var dialog in platform.Dialogs)
            {
                text.Append(dialog.Kind).Append(' ').Append(Quote(dialog.Title));
                if (dialog.Message != null) text.Append(": ").Append(Quote(dialog.Message));
                text.Append(' ').AppendLine(string.Join(" ", dialog.Buttons.Select(b => $"[{b}]")));
            }
            return text.ToString().TrimEnd('\n');
        }

        static bool IsContainer(Page page) => page is NavigationPage || page is FlyoutPage;

        static string Quote(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";

        /// <summary>One line for each visible element worth a line, in the order of the tree.</summary>
        static void Describe(Element element, StringBuilder text)
        {
            if (element is VisualElement v && !v.IsVisible) return;
            var value = Value(element);
            var tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            if (value != null || tappable || (element is View && !(element is Layout) && element.StyleId != null))
            {
                text.Append(element.StyleId ?? "-").Append(' ').Append(element.GetType().Name);
                if (!string.IsNullOrEmpty(value)) text.Append(' ').Append(value);
                if (tappable) text.Append(" (tap)");
                if (element is VisualElement ve && !ve.IsEnabled) text.Append(" disabled");
                text.AppendLine();
            }
            switch (element)
            {
                case ListView list:
                    Rows(list, text);
                    return;
                case View web when Web(web) is Android.Webkit.WebView page:
                    var clickables = page.Clickables;
                    for (int i = 0; i < clickables.Count; i++) text.AppendLine($"  [{i}] {Squeeze(clickables[i].TextContent)}");
                    if (clickables.Count == 0 && page.Document?.Body != null) text.AppendLine("  " + Quote(Squeeze(page.Document.Body.TextContent)));
                    return;
                case CollectionView collection:
                    var items = Items(collection);
                    for (int i = 0; i < items.Count; i++)
                        text.AppendLine($"  [{i}]{(Equals(items[i], collection.SelectedItem) ? "*" : "")} {ItemText(collection, items[i])}");
                    return;
            }
            // Only layouts and content holders show what they hold (a ListView's cells are rows).
            if (element is Layout || element is ScrollView || element is ContentView || element is ContentPage)
                foreach (var child in ((IElementController)element).LogicalChildren) Describe(child, text);
        }

        /// <summary>The value shown for an element; null when it gets no line of its own.</summary>
        static string Value(Element element) => element switch
        {
            Label l => Quote(l.FormattedText?.ToString() ?? l.Text),
            Button b => Quote(b.Text),
            Entry e => Quote(e.Text) + (string.IsNullOrEmpty(e.Placeholder) ? "" : $" placeholder={Quote(e.Placeholder)}") + (e.IsPassword ? " password" : "") + (e.IsReadOnly ? " read-only" : ""),
            InputView i => Quote(i.Text) + (i.IsReadOnly ? " read-only" : ""),
            Switch s => s.IsToggled ? "on" : "off",
            Picker p => (p.SelectedIndex < 0 ? "none" : $"{p.SelectedIndex} {Quote(p.Items[p.SelectedIndex])}") + " of: " + string.Join(" | ", p.Items),
            DatePicker d => d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ActivityIndicator a => a.IsRunning ? "running" : null,
            Image i => Source(i.Source),
            WebView w => w.Source is UrlWebViewSource u ? u.Url : w.Source != null ? "html" : "",
            ListView l => $"{((ITemplatedItemsView<Cell>)l).TemplatedItems.Count} rows" + (l.IsRefreshing ? " refreshing" : ""),
            CollectionView c => $"{Items(c).Count} items",
            // A view shown by the WebView stand-in (the app's HybridWebView): the page title, its
            // clickable elements follow (see Describe). Other named views get name and type only.
            View v when Web(v) is Android.Webkit.WebView w => Quote(w.Document?.Title) + (w.Error == null ? "" : " error=" + Quote(w.Error)),
            _ => null,
        };

        static Android.Webkit.WebView Web(View view) => HeadlessPlatform.Current?.GetRenderer(view)?.View as Android.Webkit.WebView;

        static string Squeeze(string s) => string.Join(" ", (s ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries));

        static string Source(ImageSource source) => source switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            null => "",
            _ => source.GetType().Name,
        };

        static void Rows(ListView list, StringBuilder text)
        {
            if (list.IsGroupingEnabled)
            {
                text.AppendLine("  (grouped rows are not shown)");
                return;
            }
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var selected = list.SelectedItem != null && Equals(cell.BindingContext, list.SelectedItem) ? "*" : "";
                var actions = string.Concat(cell.ContextActions.Select(a => $" {{{a.Text}}}"));
                text.AppendLine($"  [{i}]{selected} {CellText(cell)}{actions}");
            }
        }

        static string CellText(Cell cell) => cell switch
        {
            TextCell t => Join(t.Text, t.Detail),
            ViewCell v => Texts(v.View),
            _ => cell.BindingContext?.ToString() ?? "",
        };

        /// <summary>The texts of the visible elements inside a row, joined by " | ".</summary>
        static string Texts(Element root) => Join(Visible(root)
            .Select(e => e switch
            {
                Label l => l.FormattedText?.ToString() ?? l.Text,
                Button b => $"[{b.Text}]",
                InputView i => i.Text,
                Switch s => s.IsToggled ? "on" : "off",
                _ => null,
            }).ToArray());

        static IEnumerable<Element> Visible(Element element) =>
            element is VisualElement v && !v.IsVisible
                ? Enumerable.Empty<Element>()
                : ((IElementController)element).LogicalChildren.SelectMany(Visible).Prepend(element);

        static string Join(params string[] parts) => string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p)));

        public static IList<object> Items(ItemsView view) =>
            (view.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

        static string ItemText(ItemsView view, object item)
        {
            if (!(view.ItemTemplate?.CreateContent() is View content)) return item?.ToString() ?? "";
            content.BindingContext = item;
            return Texts(content);
        }
    }
}
