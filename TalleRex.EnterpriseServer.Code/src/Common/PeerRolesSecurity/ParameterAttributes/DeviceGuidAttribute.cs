/*
 * Checks access to a device given either as a GUID string or as a value from which
 * CastOrGetFromProperty reads a Guid. The all-organizations check is used when AllOrganizations is
 * set.
 */
#nullable disable
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class DeviceGuidAttribute : Attribute, IParameterAccessAttribute
{
    public bool AllOrganizations { get; set; }

    public bool CheckAccess(object value, SecurityContext securityContext, out string error)
    {
        ArgumentNullException.ThrowIfNull(securityContext);

        try
        {
            // A null argument passes without any check.
            if (value != null)
            {
                var deviceGuid = value is string deviceGuidString
                    ? Guid.Parse(deviceGuidString)
                    : value.CastOrGetFromProperty<Guid>("DeviceGuid", "Guid");
                
                if (AllOrganizations)
                {
                    securityContext.CheckDeviceAccessAllOrganizations(deviceGuid);
                }
                else
                {
                    securityContext.CheckDeviceAccess(deviceGuid);
                }
            }

            error = null;
            return true;
        }
        catch (Exception)
        {
            // Every failure, including a malformed GUID string rejected by Guid.Parse, gets this
            // same message, and the exception text is not passed on.
            error = "Access to the device is denied.";
            return false;
        }
    }
}
