using System.Web;

namespace TalleRex.WebPortal.Models.Filters.VPS2012
{
	/// <summary>
	/// VdcHomeFilter
	/// </summary>
	public class VdcHomeFilter: SortedPageDataTableFilter
	{
        /// <summary>
        /// Replication Visibility;
        /// </summary>
        public bool ReplicationVisibility { get; set; }
    }
}
