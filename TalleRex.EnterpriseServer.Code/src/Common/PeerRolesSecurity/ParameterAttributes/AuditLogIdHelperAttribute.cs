/*
 * Marks the action parameter holding the long audit log id that AuditLogAccessCheck reads.
 */
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AuditLogIdHelperAttribute : AttributeValueHelperBase;
