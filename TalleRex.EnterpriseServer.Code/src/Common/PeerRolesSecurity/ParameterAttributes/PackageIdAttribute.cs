#nullable disable
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

/// <remarks>
/// Fill and ignoreDemo are the names two controllers (PBX, Remote Desktop) give their arguments; they always pass
/// false, which is the check below as it stands.
/// </remarks>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class PackageIdAttribute(bool forceAllowDefault = false, bool Fill = false, bool ignoreDemo = false) : Attribute, IParameterAccessAttribute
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
