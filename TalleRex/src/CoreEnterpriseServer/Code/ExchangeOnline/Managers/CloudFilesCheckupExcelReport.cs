/*
 * Row model for a cloud-files checkup export, one row per checked folder or file. Each DisplayName
 * attribute gives a caption that replaces the property name when a reader honours these
 * attributes. Type and Url have no attribute, so they keep their property names.
 */
namespace TalleRex.CoreEnterpriseServer.Code.ExchangeOnline.Managers
{
	using System.ComponentModel;

	public class CloudFilesCheckupExcelReport
	{
		[DisplayName("Organization Name")]
		public string OrganizationName { get; set; }

		[DisplayName("Folder Type")]
		public string FolderType { get; set; }

		public string Type { get; set; }

		[DisplayName("Folder Name")]
		public string FolderName { get; set; }
		
		[DisplayName("File Name")]
		public string FileName { get; set; }
		
		public string Url { get; set; }
		
		[DisplayName("Folder UncPath")]
		public string UncPath { get; set; }

        [DisplayName("Contains Special Chars")]
        public bool ContainsSpecialChars { get; set; }

        [DisplayName("Exceed Maximum Length")]
        public bool? ExceedMaximumLength { get; set; }

        /// <summary>
        /// The caption shown is "Error Message", but code reads and writes this column as Reason.
        /// </summary>
        [DisplayName("Error Message")]
		public string Reason { get; set; }
	}
}
