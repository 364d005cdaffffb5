/*
 * Returns one page of items, chosen by index and size, together with the total item count.
 */
namespace AccessControl.ViewModels.Collections;

public interface IIncrementalSource<TItem>
{
    Task<(int totalCount, IEnumerable<TItem> data)> GetPagedItemsAsync(int pageIndex, int pageSize, CancellationToken cancellationToken);
}
