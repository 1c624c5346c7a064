using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Base.SharePointOnline;

/// <summary>
/// Represents a permission entry linking a specific SharePoint list to a user and permission level.
/// </summary>
public class SiteListPermission
{
    /// <summary>
    /// Gets or sets the SharePoint site list this permission applies to.
    /// </summary>
    public SiteListOfSite SiteList { get; set; }

    /// <summary>
    /// Gets or sets the role definition (permission level) granted to the user on the list.
    /// </summary>
    public RoleDefinition Permission { get; set; }

    /// <summary>
    /// Gets or sets the user principal name (email/UPN) of the user receiving the permission.
    /// </summary>
    public string? UserPrincipalName { get; set; }
}
