/*
 * Adds items one at a time, so each addition raises its own collection change notification.
 */
using System.Collections.ObjectModel;

namespace AccessControl.ViewModels.Extensions;

public static class ObservableCollectionExtensions
{
    public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            collection.Add(item);
        }
    }
}
