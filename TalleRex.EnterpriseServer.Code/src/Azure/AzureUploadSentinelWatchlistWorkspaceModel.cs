/*
 * Holds the subscription id, name, group name and customer id that identify one workspace.
 */
namespace TalleRex.EnterpriseServer.Code.Azure
{
	public class AzureUploadSentinelWatchlistWorkspaceModel
	{
		public string SubscriptionId { get; set; }
		public string Name { get; set; }

		public string GroupName { get; set; }

		public string CustomerId { get; set; }
	}
}
