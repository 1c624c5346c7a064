/*
 * One row of a report listing RDS users by organization and collection.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.RDS;

public class RDSUsersReport
{
    /// <summary>
    /// DisplayName sets the caption that reflection-based consumers such as TypeDescriptor show in
    /// place of the property name.
    /// </summary>
    [DisplayName("Organization")]
    public string OrganizationName { get; set; }

    [DisplayName("Collection")]
    public string CollectionName { get; set; }

    public string UserName { get; set; }

    [DisplayName("Account")]
    public string SamAccountName { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }
}
