/*
 * Checks one value against a security context, returning a message.
 */
namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

public interface IParameterAccessAttribute
{
    public bool CheckAccess(object value, SecurityContext securityContext, out string message);
}
