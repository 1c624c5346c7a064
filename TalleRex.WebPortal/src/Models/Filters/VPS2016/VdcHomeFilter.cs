using System.Web;

namespace TalleRex.WebPortal.Models.Filters.VPS2016
{
	/// <summary>
	/// VdcHomeFilter
	/// </summary>
	public class VdcHomeFilter: SortedPageDataTableFilter
	{
		/// <summary>
		/// VM ID
		/// </summary>
		public string[] SelectedVmIds { get; set; }
        /// <summary>
        /// Replication Visibility;
        /// </summary>
	    public bool ReplicationVisibility { get; set; }
	}
}
