/*
 * Contact record for a company, with its identity, phone and email details, department, site,
 * contact types and custom fields, plus a nullable portal security level and a last-update
 * timestamp; two small id/name records describe its department and types.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiCompanyContact
    {
        public int Id { get; set; }

        public string CompanyIdentifier { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public string Email { get; set; }

        public string MobileNumber { get; set; }

        public bool Inactive { get; set; }

        /// <summary>
        /// Nullable, so a contact with no portal security level stays distinct from level zero.
        /// </summary>
        public int? PortalSecurityLevel { get; set; }

        // Fields mapped from CW
        public string DirectPhone { get; set; }

        public string DirectPhoneExtenstion { get; set; }

        public ConnectWiseApiCompanyContactsDepartment Department { get; set; }

        public List<ConnectWiseApiCompanyContactsType> Types { get; set; }

        public ConnectWiseApiCompanySite Site { get; set; }

        /// <summary>
        /// Separate from the single Email property; both are stored as given, and nothing here
        /// keeps them consistent.
        /// </summary>
        public string[] AllEmails { get; set; }

        /// <summary>
        /// Values may be masked by ConnectWiseApiCustomFieldValue.MaskSecretValue when their
        /// caption reads as a credential.
        /// </summary>
        public IEnumerable<ConnectWiseApiCustomFieldValue> CustomFields { get; set; }

        /// <summary>
        /// ConnectWise's own last-update timestamp for the contact.
        /// </summary>
        public DateTimeOffset? LastUpdated { get; set; }
    }

    /// <summary>
    /// Id/name pair for the contact's department.
    /// </summary>
    public class ConnectWiseApiCompanyContactsDepartment
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Id/name pair for one contact type; a contact holds a list of them.
    /// </summary>
    public class ConnectWiseApiCompanyContactsType
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
