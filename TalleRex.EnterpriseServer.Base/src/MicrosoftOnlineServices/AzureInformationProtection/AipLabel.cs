/*
 * Holds a label's id, name and parent name as plain strings.
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection
{
	public class AipLabel
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string ParentName { get; set; }
	}
}
