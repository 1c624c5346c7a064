/*
 * Holds the database version, date and error text as plain strings.
 */
namespace TalleRex.EnterpriseServer.Models
{
	public class DatabaseInfoModel
	{
		public string DatabaseVersion { get; set; }
		public string DatabaseDate { get; set; }
		public string DatabaseError { get; set; }
	}
}
