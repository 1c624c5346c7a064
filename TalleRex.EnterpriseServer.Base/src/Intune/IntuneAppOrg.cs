using System;

namespace TalleRex.EnterpriseServer.Base.Intune
{
    /// <summary>
    /// Link between an app and an organization, with the Azure app id and the two group ids used
    /// there.
    /// </summary>
    public class IntuneAppOrg
    {
        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        /// <value>
        /// The application identifier.
        /// </value>
        public int Id { get; set; }

        /// <summary>
        /// Organization identifier.
        /// </summary>
        public int OrgItemId { get; set; }

        /// <summary>
        /// Controller application identifier.
        /// </summary>
        public int IntuneAppId { get; set; }

        /// <summary>
        /// Azure app id.
        /// </summary>
        public Guid AppId { get; set; }

        /// <summary>
        /// Assigned group identifier.
        /// </summary>
        public Guid AssignedGroupId { get; set; }

        /// <summary>
        /// Company portal group identifier.
        /// </summary>
        public Guid CompanyPortalGroupId { get; set; }

        /// <summary>
        /// Last updated.
        /// </summary>
        public DateTimeOffset LastUpdated { get; set; }
    }
}
