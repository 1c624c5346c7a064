namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// FileManagerFilter
    /// </summary>
    public class FileManagerFilter : SortedPageDataTableFilter
    {
		/// <summary>
		/// Path value for the web: .Net decodes backslash automatically so we need to encode it before we try to pass it to the base string
		/// </summary>
		public string PathValue { get; set; }

		/// <summary>
		/// Path in the textbox
		/// </summary>
		public string PathHtmlDecode { get; set; }

		/// <summary>
		/// LitPath literal value before replace
		/// </summary>
		public string LitPathValue { get; set; }
	}
}
