namespace TalleRex.WebPortal.Models.Filters.Documentation.Notes
{
	/// <summary>
	/// NotesLogFilter
	/// </summary>
	public class NotesLogFilter: SortedPageDataTableFilter
	{
		/// <summary>
		/// Notes id
		/// </summary>
		public int NoteId { get; set; }
	}
}
