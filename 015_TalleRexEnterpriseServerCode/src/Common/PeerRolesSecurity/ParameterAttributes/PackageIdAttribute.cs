#nullable disable
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class PackageIdAttribute(bool forceAllowDefault = false) : Attribute, IParameterAccessAttribute
{
    /// <summary>
    /// When true, a package id of 0 passes without any ownership check.
    /// </summary>
    public bool ForceAllowDefault { get; set; } = forceAllowDefault;

    public bool CheckAccess(object value, SecurityContext securityContext, out string error)
    {
        ArgumentNullException.ThrowIfNull(securityContext);

        try
        {
            // Takes the id directly, or from a PackageId property. A zero without
            // ForceAllowDefault still goes to the package check.
            var packageId = value.CastOrGetFromProperty<int>("PackageId", null);
            if (ForceAllowDefault && packageId == 0)
            {
                error = null;
                return true;
            }

            securityContext.CheckAccessToPackage(packageId);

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
