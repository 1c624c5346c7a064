/*
 * Filter and paging settings for a document table: name text, an optional modified-date range, a
 * sort key, a page size and a page index. PageSize defaults to int.MaxValue.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public class DocumentsTablePagedFilter
    {
        public string Name { get; set; } = string.Empty;
        public DateTimeOffset? ModifiedStartDate { get; set; }
        public DateTimeOffset? ModifiedEndDate { get; set; }
        public string OrderBy { get; set; } = string.Empty;
        public int PageSize { get; set; } = int.MaxValue;
        public int PageIndex { get; set; }
    }
}
