/*
 * Marks the action parameter holding a whole PeerRole, whose Id and OwnerUserId
 * PeerRoleAccessCheck reads.
 */
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public class PeerRoleHelperAttribute : AttributeValueHelperBase
{
}
