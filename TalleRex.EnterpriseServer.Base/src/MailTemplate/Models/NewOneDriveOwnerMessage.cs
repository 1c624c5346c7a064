namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

/// <summary>
/// Notice that OneDrive ownership moved after an account was deleted.
/// </summary>
public class NewOneDriveOwnerMessage : StatementModel
{
    /// <summary>
    /// Gets or sets the deleted account display name.
    /// </summary>
    /// <value>The deleted account display name.</value>
    public string DeletedAccountDisplayName { get; set; }

    /// <summary>
    /// Gets or sets the name of the organization.
    /// </summary>
    /// <value>The name of the organization.</value>
    public string OrganizationName { get; set; }

    /// <summary>
    /// Gets or sets the deleted by user display name.
    /// </summary>
    /// <value>The deleted by user display name.</value>
    public string DeletedByUserDisplayName { get; set; }

    /// <summary>
    /// Gets or sets the exception message.
    /// </summary>
    /// <value>The exception message.</value>
    public string ExceptionMessage { get; set; }

    /// <summary>
    /// Gets or sets the link to one drive.
    /// </summary>
    /// <value>The link to one drive.</value>
    public string LinkToOneDrive { get; set; }

    /// <summary>
    /// Gets or sets the retention days.
    /// </summary>
    /// <value>The retention days.</value>
    public int RetentionDays { get; set; }
}
