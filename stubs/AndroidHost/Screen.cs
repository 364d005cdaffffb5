// Stand-in for the Android host: what the screen shows, read from the page's element tree, as
// text; list items are built from their templates, as the renderer would build them.
using System.Collections;
using System.Text;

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
    public static string? Text(Element element) => element switch
    {
        Label label => label.FormattedText?.ToString() is { Length: > 0 } formatted ? formatted : label.Text,
        Button button => button.Text,
        InputView input => input.Text is { Length: > 0 } text ? text : input.Placeholder,
        _ => null,
    };

    public static Element? Find(Element? root, string text) =>
        Elements(root).FirstOrDefault(e => e is Button b && b.Text == text)
        ?? Elements(root).FirstOrDefault(e => Text(e) == text && (e is not Label || Collection(e) is not null || ((View)e).GestureRecognizers.Count > 0))
        ?? Elements(root).Where(e => Text(e) == text).Select(TappableAncestor).FirstOrDefault(e => e is not null)
        ?? Elements(root).FirstOrDefault(e => Text(e) == text);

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
            foreach (var element in Elements(page))
            {
                if (Text(element) is { Length: > 0 } value)
                {
                    text.AppendLine(element is Button ? $"  [{value}]" : element is InputView ? $"  <{value}>" : $"  {value}");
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

    private static IEnumerable<Element> Rows(ItemsView items)
    {
        if (items.ItemsSource is not IEnumerable source)
        {
            yield break;
        }

        foreach (var item in source.Cast<object>().ToList())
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
