/*
 * Bundles a message key with separate success and error parameter strings.
 */
namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
	public class MixedMessageData
    {
		public string messageKey { get; set; }
		public string successParams { get; set; }
		public string errorParams { get; set; }
    }
}
