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
    }
