/*
 * One report row. DisplayName attributes give the organization, collection and account columns
 * readable titles, while UserName, FirstName and LastName carry no such attribute.
 */
namespace TalleRex.CoreEnterpriseServer.Base.RDS
{
	using System.ComponentModel;

	public class RDSUsersReport
	{
		[DisplayName("Organization")]
		public string OrganizationName { get; set; }

		[DisplayName("Collection")]
		public string CollectionName { get; set; }
		public string UserName { get; set; }

		[DisplayName("Account")]
		public string SamAccountName { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
	}
}
