/*
 * Maps a group name, read from the argument by CastOrGetFromProperty, to a peer permission through
 * a fixed table. The argument is accepted only if the caller holds that permission with
 * RoleAccessType.Get. Unknown names, names mapped to null and permissions the caller lacks each
 * return false with their own error message. For example, "Web" maps to PeerPerm.WebSites, so the
 * caller needs WebSites at Get level.
 */
#nullable disable
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public class GroupNameAttribute : Attribute, IParameterAccessAttribute
{
    public bool CheckAccess(object value, SecurityContext securityContext, out string error)
    {
        ArgumentNullException.ThrowIfNull(securityContext);

        try
        {
            var groupName = value.CastOrGetFromProperty<string>("GroupName", null);

            // TryGetPerm succeeds for names present with a null permission, so the two checks
            // below are distinct. For example, "ExchangeOnline" passes this check and fails the
            // next one.
            if (!GroupNameToPermMapper.TryGetPerm(groupName, out var addressingPerm))
            {
                error = $"Unknown group name: {groupName}";
                return false;
            }

            if (!addressingPerm.HasValue)
            {
                error = $"No permission mapping defined for group: {groupName}";
                return false;
            }

            if (!securityContext.HasPeerPerm(addressingPerm.Value, RoleAccessType.Get))
            {
                error = $"Permission '{addressingPerm.Value}' is not granted for group '{groupName}'";
                return false;
            }

            error = null;
            return true;
        }
        catch (Exception ex)
        {
            // A null group name makes the dictionary lookup throw ArgumentNullException, which
            // lands here with its message as the error.
            error = ex.Message;
            return false;
        }
    }
}

public static class GroupNameToPermMapper
{
    /// <summary>
    /// Keys are compared ordinally, so matching is exact in case and whitespace, and "web" counts
    /// as unknown. Several group names share one permission.
    /// </summary>
    private static readonly Dictionary<string, PeerPerm?> Map = new(StringComparer.Ordinal)
    {
        { "OS", PeerPerm.AdminAccountsAndGroups },
        { "Web", PeerPerm.WebSites },
        { "FTP", PeerPerm.FtpPublish },
        { "Mail", PeerPerm.MailAccounts },
        { "MsSqlServer", PeerPerm.SqlDatabases },
        { "MsSqlServerLinux", PeerPerm.MsSqlServerLinux },
        { "MySQL", PeerPerm.MySqlDatabases },
        { "MySQLLinux", PeerPerm.MySQLServerLinux },
        { "DNS", PeerPerm.Domains },
        { "Statistics", PeerPerm.WebSiteAwstats },
        { "SharePoint", PeerPerm.SharepointManageSitesDomains },
        { "Sharepoint Enterprise Server", PeerPerm.SharepointEnterpriseServer },
        { "Sharepoint  Server", PeerPerm.SharepointEnterpriseServer },
        { "Sharepoint Server Online", PeerPerm.SharepointServerOnline },
        { "Exchange", PeerPerm.AdminAccountsAndGroups },
        { "Hosted Organizations", PeerPerm.Organizations },
        { "VPS", PeerPerm.Servers },
        { "CynedexCloudFolders", PeerPerm.VmCloudFolders },
        { "CynedexStorageSpaces", PeerPerm.VpsConfigureRam },
        { "Service Levels", PeerPerm.AdminAccountsAndGroups },
        { "RDS", PeerPerm.UpdatesByPackage },
        { "MicrosoftOnlineServices", PeerPerm.AdminAccountsAndGroups },
        { "ExchangeOnline", null },
        { "EmailSecurity", PeerPerm.EmailSecurityCompanyPolicies },
        { "Ecommerce", PeerPerm.BillingCreateInvoice },
        { "DomainRegistrar", PeerPerm.NetworkTab },
        { "System", PeerPerm.ExportDownloadStores },
        { "Wsus", PeerPerm.AdminAccountsAndGroups },
        { "Account Management", PeerPerm.TpmImportExportModules }
    };

    /// <summary>
    /// Returns whether the name is a key; perm can be null even when this returns true.
    /// </summary>
    public static bool TryGetPerm(string groupName, out PeerPerm? perm)
        => Map.TryGetValue(groupName, out perm);
}
