/*
 * Bit flags that combine by OR, so PrimaryEmail | SIPAddress is 3; None is zero.
 */
using System;
using System.Xml.Serialization;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
	[Flags]
	public enum inheritUPN
	{
		None = 0,
		PrimaryEmail = 1,
		SIPAddress = 2,
		o365UPN = 4
	}
}
