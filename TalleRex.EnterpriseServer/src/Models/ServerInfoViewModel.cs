/*
 * Gathers the server's display strings, image paths and a nested database record into one object
 * for a view, with no logic of its own.
 */
namespace TalleRex.EnterpriseServer.Models
{
	public class ServerInfoViewModel
	{
		public string Title { get; set; }
		public string LitVersion { get; set; }
		public string LitServerName { get; set; }
		public string ServerIconPath { get; set; }
		public string OsLogoPath { get; set; }
		public string CLRLogoPath { get; set; }
		public string LitOS { get; set; }
		public string LitRuntime { get; set; }
		public string LitUrl { get; set; }
		public string LitAspNetMode { get; set; }
		/// <summary>
		/// Has no initializer, so it stays null until assigned.
		/// </summary>
		public DatabaseInfoModel DatabaseInfo { get; set; }
	}
}
