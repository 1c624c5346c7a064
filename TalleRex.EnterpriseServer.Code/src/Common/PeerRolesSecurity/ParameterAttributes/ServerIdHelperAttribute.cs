/*
 * A parameter marker with no members; as an AttributeValueHelperBase, it counts in
 * PeerRoleAccessCheck's parameter scan.
 */
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class ServerIdHelperAttribute : AttributeValueHelperBase
{
}
