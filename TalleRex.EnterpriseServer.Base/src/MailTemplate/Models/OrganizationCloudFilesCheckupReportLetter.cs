#nullable enable
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

/// <summary>
/// Report of cloud files that fail the checkup for one organization.
/// </summary>
public class OrganizationCloudFilesCheckupReportLetter : StatementModel
{
    /// <summary>
    /// Gets or sets the user.
    /// </summary>
    /// <value>The user.</value>
    [Statement(PropertyName = "user")]
    public UserInfo User { get; set; }

    /// <summary>
    /// Gets or sets the name of the organization.
    /// </summary>
    /// <value>The name of the organization.</value>
    public string? OrganizationName { get; set; }

    /// <summary>
    /// Gets or sets the items.
    /// </summary>
    /// <value>The items.</value>
    [ForeachStatement(Variable = "Item")]
    public IEnumerable<OrganizationCloudFilesCheckupReportItem>? Items { get; set; }
}

/// <summary>
/// One flagged file or folder; the flags give the reason it was reported.
/// </summary>
public class OrganizationCloudFilesCheckupReportItem
{
    /// <summary>
    /// Gets or sets the type of the folder.
    /// </summary>
    /// <value>The type of the folder.</value>
    public string? FolderType { get; set; }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>The type.</value>
    public string? Type { get; set; }

    /// <summary>
    /// Gets or sets the name of the file.
    /// </summary>
    /// <value>The name of the file.</value>
    public string? FileName { get; set; }

    /// <summary>
    /// Gets or sets the name of the folder.
    /// </summary>
    /// <value>The name of the folder.</value>
    public string FolderName { get; set; }
    
    /// <summary>
    /// Gets or sets the URL.
    /// </summary>
    /// <value>The URL.</value>
    public string Url { get; set; }
    
    /// <summary>
    /// Gets or sets the UNC path.
    /// </summary>
    /// <value>The UNC path.</value>
    public string? UncPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [contains special chars].
    /// </summary>
    /// <value><c>true</c> if [contains special chars]; otherwise, <c>false</c>.</value>
    public bool ContainsSpecialChars { get; set; }

    /// <summary>
    /// Gets or sets the exceed maximum length.
    /// </summary>
    /// <value>The exceed maximum length.</value>
    public bool? ExceedMaximumLength { get; set; }
}
