/*
 * Validates every user id carried by an IAccessUserId array argument against the security context.
 * It reports the outcome as a bool with an error message instead of an exception.
 */
#nullable disable
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AccessUserIdsAttribute : Attribute, IParameterAccessAttribute
{
    public bool CheckAccess(object value, SecurityContext securityContext, out string error)
    {
        ArgumentNullException.ThrowIfNull(securityContext);

        try
        {
            if (value is IAccessUserId[] items)
            {
                foreach (var item in items)
                {
                    // Null entries and entries with id 0 are skipped, so an empty array, or one
                    // holding only zeros, passes.
                    if (item != null && item.AccessUserId != 0)
                    {
                        securityContext.CheckAccessToUserId(item.AccessUserId);
                    }
                }
            }
            else
            {
                // Any other value, including null, is rejected, and the exception is caught below
                // so its message becomes the error.
                throw new ArgumentException($"Invalid value type {value?.GetType()} - expected IAccessUserId[] array.");
            }

            error = null;
            return true;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }
    }
}
