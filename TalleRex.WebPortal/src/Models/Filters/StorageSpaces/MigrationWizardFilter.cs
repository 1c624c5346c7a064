using System.Web;

namespace TalleRex.WebPortal.Models.Filters.StorageSpaces
{
	/// <summary>
	/// MigrationWizardFilter
	/// </summary>
	public class MigrationWizardFilter: SortedPageDataTableFilter
	{
		/// <summary>
		/// Package id's
		/// </summary>
		public string[] SelectedIds { get; set; }
	}
}
