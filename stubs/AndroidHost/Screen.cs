// Stand-in for the Android host: what the screen shows, read from the page's element tree, as
// text; list items are built from their templates, as the renderer would build them. Icon font
// glyphs read as their resource keys, charts as their series' values.
using System.Collections;
using System.Text;
using DorvoTia.Maui.Camera.Controls;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView.Maui;

namespace AndroidHost;

public static class Screen
{
    /// <summary>The page's elements, with the rows its lists show.</summary>
    public static IEnumerable<Element> Elements(Element? root)
    {
        if (root is null)
        {
            yield break;
        }

        yield return root;
        IEnumerable<Element> children = root switch
        {
            ItemsView items => Rows(items),
            _ => ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>(),
        };

        foreach (var child in children)
        {
            if (child is VisualElement { IsVisible: false })
            {
                continue;
            }

            foreach (var element in Elements(child))
            {
                yield return element;
            }
        }
    }

    /// <summary>The text an element shows, if any.</summary>
    public static string? Text(Element element) => Readable(element switch
    {
        Label label => label.FormattedText?.ToString() is { Length: > 0 } formatted ? formatted : label.Text,
        Button button => button.Text,
        InputView input => input.Text is { Length: > 0 } text ? text : input.Placeholder ?? "",
        // A gauge's unnamed series is its background.
        PieChart chart => Chart(chart.Series.Where(series => !string.IsNullOrEmpty(series.Name))),
        CartesianChart chart => Chart(chart.Series),
        _ => null,
    });

    /// <summary>
    /// The element showing the text: a button first, then what a tap reaches; the nth of them
    /// where several show it.
    /// </summary>
    public static Element? Find(Element? root, string text, int nth = 1)
    {
        var shown = Elements(root).Where(e => Text(e) == text).ToList();
        IEnumerable<Element?>[] tiers =
        [
            shown.OfType<Button>(),
            shown.Where(e => e is not Label || Collection(e) is not null || ((View)e).GestureRecognizers.Count > 0),
            shown.Select(TappableAncestor).Where(e => e is not null),
            shown,
        ];
        return tiers.Select(tier => tier.Skip(nth - 1).FirstOrDefault()).FirstOrDefault(e => e is not null);
    }

    /// <summary>The list row that shows the text, to look for another element in.</summary>
    public static Element? Row(Element? root, string text) =>
        Elements(root).FirstOrDefault(e => e.Parent is ItemsView && Elements(e).Any(x => Text(x) == text));

    /// <summary>The view and tap recognizer a tap on the element reaches: its own, or its row's or container's.</summary>
    public static (View View, TapGestureRecognizer Tap)? TapTarget(Element element)
    {
        for (var e = element; e is not null and not Page; e = e.Parent)
        {
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
            {
                return (view, tap);
            }

            if (e.Parent is ItemsView)
            {
                break;
            }
        }

        return null;
    }

    /// <summary>The switches, check boxes, date pickers and pickers shown, in order; `set N VALUE` takes their number.</summary>
    public static List<View> Settables(Element? root) =>
        Elements(root).OfType<View>().Where(e => e is Switch or CheckBox or DatePicker or Picker).ToList();

    /// <summary>The camera view that is on, if the page shows one.</summary>
    public static CameraView? Camera(Element? root) => Elements(root).OfType<CameraView>().FirstOrDefault(c => c.IsOn);

    /// <summary>The flyout's items, when the page allows the flyout.</summary>
    public static List<(string Title, Element Item)> Flyout(Shell shell) =>
        ((IFlyoutView)shell).FlyoutBehavior == FlyoutBehavior.Disabled
            ? []
            : ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(group => group)
                .Select(item => (Readable(item is MenuItem menu ? menu.Text : ((BaseShellItem)item).Title) ?? "", item)).ToList();

    /// <summary>The tabs of the shell item shown and of its section, where there are several.</summary>
    public static List<(string Title, ShellContent Content)> Tabs(Shell shell)
    {
        var tabs = new List<(string, ShellContent)>();
        if (shell.CurrentItem is { } item && ((IShellItemController)item).GetItems() is { Count: > 1 } sections)
        {
            tabs.AddRange(sections.Select(section => (Readable(section.Title) ?? "", section.CurrentItem)));
        }

        if (shell.CurrentItem?.CurrentItem is { } current && ((IShellSectionController)current).GetItems() is { Count: > 1 } contents)
        {
            tabs.AddRange(contents.Select(content => (Readable(content.Title) ?? "", content)));
        }

        return tabs;
    }

    /// <summary>The list a row element belongs to.</summary>
    public static ItemsView? Collection(Element element)
    {
        for (var e = element; e != null; e = e.Parent)
        {
            if (e.Parent is ItemsView items)
            {
                return items;
            }
        }

        return null;
    }

    /// <summary>Selects a row, as a tap on it would.</summary>
    public static void Select(ItemsView items, object item)
    {
        if (items is not SelectableItemsView selectable)
        {
            return;
        }

        if (selectable.SelectionMode == SelectionMode.Multiple)
        {
            if (selectable.SelectedItems.Contains(item))
            {
                selectable.SelectedItems.Remove(item);
            }
            else
            {
                selectable.SelectedItems.Add(item);
            }
        }
        else if (selectable.SelectionMode == SelectionMode.Single)
        {
            selectable.SelectedItem = item;
        }
    }

    /// <summary>Renders the page as text: route, title, the texts it shows, and open alerts.</summary>
    public static string Render(HostDevice device)
    {
        var text = new StringBuilder();
        var page = device.CurrentPage;
        device.Main.Invoke(() =>
        {
            text.AppendLine($"== {device.Shell.CurrentState?.Location} | {page?.Title}");
            if (Flyout(device.Shell) is { Count: > 0 } flyout)
            {
                text.AppendLine($"  FLYOUT: {string.Join(" | ", flyout.Select(f => f.Title))}");
            }

            if (Tabs(device.Shell) is { Count: > 0 } tabs)
            {
                text.AppendLine($"  TABS: {string.Join(" | ", tabs.Select(t => t.Title))}");
            }

            var settable = 0;
            foreach (var element in Elements(page))
            {
                if (Setting(element) is { } setting)
                {
                    text.AppendLine($"  {{{++settable} {setting}}}");
                }
                else if (element is InputView)
                {
                    text.AppendLine($"  <{Text(element)}>");
                }
                else if (Text(element) is { Length: > 0 } value)
                {
                    text.AppendLine(element is Button ? $"  [{value}]" : $"  {value}");
                }
            }
        });
        foreach (var alert in device.Alerts)
        {
            text.AppendLine($"  ALERT {alert}");
        }

        if (Android.Widget.Toast.LastShown is { } toast)
        {
            text.AppendLine($"  TOAST {toast}");
            Android.Widget.Toast.LastShown = null;
        }

        lock (device.Essentials.Launcher.Opened)
        {
            foreach (var opened in device.Essentials.Launcher.Opened.Skip(device.OpenedShown))
            {
                text.AppendLine($"  OPENED {opened}");
            }

            device.OpenedShown = device.Essentials.Launcher.Opened.Count;
        }

        return text.ToString();
    }

    private static Element? TappableAncestor(Element element)
    {
        for (var e = element.Parent; e != null; e = e.Parent)
        {
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                return e;
            }

            if (e.Parent is ItemsView)
            {
                return e;
            }
        }

        return null;
    }

    private static string? Setting(Element element) => element switch
    {
        Switch toggle => $"switch: {(toggle.IsToggled ? "on" : "off")}",
        CheckBox check => $"check box: {(check.IsChecked ? "on" : "off")}",
        DatePicker date => $"date: {date.Date:yyyy-MM-dd}",
        Picker picker => $"picker: {picker.SelectedItem} ({string.Join(", ", picker.Items)})",
        _ => null,
    };

    private static string Chart(IEnumerable<ISeries> series) =>
        "CHART " + string.Join("; ", series.Where(s => s.Values is not null).Select(s =>
            $"{s.Name}: {string.Join(", ", s.Values!.Cast<object>().Select(v => v is ObservableValue o ? o.Value : v))}"));

    /// <summary>The icon font's glyphs (Icons.xaml) by their resource keys.</summary>
    private static Dictionary<string, string>? _icons;

    private static string? Readable(string? text)
    {
        if (text is null || !text.Any(c => c is >= '\uE000' and <= '\uF8FF'))
        {
            return text;
        }

        _icons ??= Icons(Application.Current!.Resources).DistinctBy(icon => icon.Glyph).ToDictionary(icon => icon.Glyph, icon => icon.Key);
        return string.Concat(text.Select(c => _icons.GetValueOrDefault(c.ToString()) ?? c.ToString()));
    }

    private static IEnumerable<(string Glyph, string Key)> Icons(ResourceDictionary resources) =>
        resources.Keys.Select(key => (Glyph: resources[key] as string, Key: key)).Where(r => r.Glyph is { Length: 1 } glyph && glyph[0] is >= '\uE000' and <= '\uF8FF')
            .Select(r => (r.Glyph!, r.Key)).Concat(resources.MergedDictionaries.SelectMany(Icons));

    private static IEnumerable<Element> Rows(ItemsView items)
    {
        var rows = items.ItemsSource is IEnumerable source ? source.Cast<object>().ToList() : [];
        if (rows.Count == 0)
        {
            // The list's empty view, as the renderer shows it when there are no rows.
            var empty = items.EmptyViewTemplate?.CreateContent() as View ?? items.EmptyView as View ?? (items.EmptyView is { } value ? new Label { Text = value.ToString() } : null);
            if (empty is not null)
            {
                empty.BindingContext ??= items.BindingContext;
                yield return empty;
            }
        }

        foreach (var item in rows)
        {
            var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
            if (template?.CreateContent() is View row)
            {
                row.BindingContext = item;
                row.Parent = items;
                yield return row;
            }
            else
            {
                yield return new Label { Text = item.ToString(), BindingContext = item, Parent = items };
            }
        }
    }
}
