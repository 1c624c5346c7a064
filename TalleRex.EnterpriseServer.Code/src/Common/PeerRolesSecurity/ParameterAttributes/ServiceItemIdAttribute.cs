using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

/// <summary>
/// Check the access to the service item.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class ServiceItemIdAttribute : Attribute, IParameterAccessAttribute
{
    /// <summary>
    /// An error of access denied to the item.
    /// </summary>
    public const string AccessDeniedMessage = "Access to the item is denied.";

    /// <summary>
    /// Checks the access to the service item.
    /// </summary>
    /// <param name="value">The service item identifier or has the ItemId property</param>
    /// <param name="securityContext">A security context</param>
    /// <param name="error">An error</param>
    /// <returns>True in case of successful check of access</returns>
    public bool CheckAccess(object value, SecurityContext securityContext, out string error)
    {
        ArgumentNullException.ThrowIfNull(securityContext, nameof(securityContext));
        try
        {
            // Accepts either an int or an object with an ItemId property.
            var itemId = value.CastOrGetFromProperty<int>("ItemId");
            // Item id 0 is let through unchecked.
            if (itemId != 0)
            {
                securityContext.CheckAccess(itemId);
            }

            error = null;

            return true;
        }
        catch (Exception)
        {
            error = AccessDeniedMessage;

            return false;
        }
    }
}
