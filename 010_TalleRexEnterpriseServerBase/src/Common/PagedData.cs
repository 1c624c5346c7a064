namespace TalleRex.EnterpriseServer.Base.Common;

    /// <summary>
    /// One page of results; Total counts every matching item, not just Data.
    /// </summary>
    public class PagedData<T>
    {
        public int Total { get; set; }

        public T[] Data { get; set; }
    }
