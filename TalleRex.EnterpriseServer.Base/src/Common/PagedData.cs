namespace TalleRex.EnterpriseServer.Base.Common;

    /// <summary>
    /// One page of results; Total counts every matching item, not just Data.
    /// </summary>
    public partial class PagedData<T>
    {
        public int Total { get; set; }

        public T[] Data { get; set; }

        /// <summary>The page number and size the caller asked for (set by CheckInApprovalService).</summary>
        public int Page { get; set; }
        public int PageSize { get; set; }

        /// <summary>The name ObjectAuditLogController gives Total.</summary>
        public int TotalRowCount { get => Total; set => Total = value; }

        /// <summary>The names MicrosoftOnlineServicesController's ESP profile pages give Data and Total.</summary>
        public global::System.Collections.Generic.IEnumerable<T> Items { get => Data; set => Data = value == null ? null : global::System.Linq.Enumerable.ToArray(value); }
        public int TotalItems { get => Total; set => Total = value; }
        public int TotalRecords { get => Total; set => Total = value; }
    }
