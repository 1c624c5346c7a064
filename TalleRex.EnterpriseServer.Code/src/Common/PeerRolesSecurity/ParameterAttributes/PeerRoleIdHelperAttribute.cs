/*
 * Marks the parameter carrying a bare peer role id for the peer role access checks.
 */
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public class PeerRoleIdHelperAttribute : AttributeValueHelperBase
{
}
