/*
 * Carries a single connection string as plain text.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
	public class ProvisioningIoTCommand
	{
		public string ConnectionString { get; set; }
	}
}
