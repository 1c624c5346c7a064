using System.Web;

namespace TalleRex.WebPortal.Models.Filters.Documentation.Passwords
{
	/// <summary>
	/// PasswordsLogFilter
	/// </summary>
	public class PasswordsLogFilter: SortedPageDataTableFilter
	{
		/// <summary>
		/// Password id
		/// </summary>
        public int PasswordId { get; set; }
	}
}
