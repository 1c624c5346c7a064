namespace TalleRex.EnterpriseServer.Base.Common;

    public partial class PagedData<T>
    {
        public PagedData() { }

        /// <summary>One page of items with the count of every match (WindowsAgentController's Intune profile pages).</summary>
        public PagedData(global::System.Collections.Generic.IEnumerable<T> data, int total)
        {
            Data = data == null ? null : global::System.Linq.Enumerable.ToArray(data);
            Total = total;
        }
    }
