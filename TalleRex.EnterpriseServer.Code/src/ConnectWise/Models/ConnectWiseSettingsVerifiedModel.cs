/*
 * Pairs an all-set-up flag with a ConnectWise policy settings model; neither is filled in here.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public class ConnectWiseSettingsVerifiedModel
{
	public bool IsAllSetup { get; set; }
	public ConnectWisePolicySettingsModel ConnectWisePolicySettings { get; set; }
}
