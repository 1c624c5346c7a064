/*
 * Checks access to the device whose int id CastOrGetFromProperty reads from the argument. A null
 * argument passes unchecked, and any exception becomes a fixed denial message.
 */
#nullable disable
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class DeviceIdAttribute : Attribute, IParameterAccessAttribute
{
    public bool CheckAccess(object value, SecurityContext securityContext, out string error)
    {
        ArgumentNullException.ThrowIfNull(securityContext);
        
        try
        {
            if (value != null)
            {
                // The names DeviceId and ID are given to CastOrGetFromProperty for reading the id.
                securityContext.CheckDeviceAccess(value.CastOrGetFromProperty<int>("DeviceId", "ID"));
            }

            error = null;
            return true;
        }
        catch (Exception)
        {
            error = "Access to the device is denied.";
            return false;
        }
    }
}
