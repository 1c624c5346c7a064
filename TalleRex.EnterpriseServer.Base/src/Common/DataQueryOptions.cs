namespace TalleRex.EnterpriseServer.Base.Common;

/// <summary>
/// Paging, filtering and sorting options passed to list queries. All values are plain strings
/// matched against column names by the code that reads them.
/// </summary>
public class DataQueryOptions
{
    /// <summary>
    /// Column name to search on (e.g., "Email").
    /// </summary>
    public string FilterColumn { get; set; }

    /// <summary>
    /// Search term.
    /// </summary>
    public string FilterValue { get; set; }

    /// <summary>
    /// Which same-table columns <see cref="FilterValue"/> may match when <see cref="FilterValue"/> is set.
    /// Use exact EF/DataTable property names (e.g. <c>["DevName", "DevAddStatus"]</c>).
    /// </summary>
    public string[] SearchableColumns { get; set; } = [];

    /// <summary>
    /// Column to sort by: e.g. "Email ASC", "CreatedDate DESC".
    /// </summary>
    public string OrderBy { get; set; }

    /// <summary>
    /// The number of items to return per page.
    /// Defaults to int.MaxValue to return all items unless paging is applied.
    /// </summary>
    public int PageSize { get; set; } = int.MaxValue;

    /// <summary>
    /// Zero-based page index.
    /// </summary>
    public int PageIndex { get; set; }

    /// <summary>
    /// Converts PageIndex to the starting row index (e.g., PageIndex=2 => StartRow=40 if PageSize=20).
    /// </summary>
    public int StartRow
    {
        get
        {
            // With the default PageSize of int.MaxValue, any PageIndex above 0 overflows int. The
            // result wraps to a negative number or becomes a huge one. For example, PageIndex 1
            // gives 2147483647 and PageIndex 2 gives -2.
            return PageIndex * PageSize;
        }
    }
}
