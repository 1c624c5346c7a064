namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

/// <summary>
/// Notice that a user was created in an organization, with any errors raised.
/// </summary>
public class OrganizationCreateNewUser : StatementModel
{
    /// <summary>
    /// Gets or sets the created user display name.
    /// </summary>
    /// <value>The created user display name.</value>
    public string CreatedUserDisplayName { get; set; }

    /// <summary>
    /// Gets or sets the name of the organization.
    /// </summary>
    /// <value>The name of the organization.</value>
    public string OrganizationName { get; set; }

    /// <summary>
    /// Gets or sets the created by user display name.
    /// </summary>
    /// <value>The created by user display name.</value>
    public string CreatedByUserDisplayName { get; set; }

    /// <summary>
    /// Gets or sets the errors message.
    /// </summary>
    /// <value>The errors message.</value>
    public string ErrorsMessage { get; set; }
}
