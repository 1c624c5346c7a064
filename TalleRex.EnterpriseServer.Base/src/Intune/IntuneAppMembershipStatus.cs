using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Intune
{
    /// <summary>
    /// Outcome of checking one account's membership in an app's required and Company Portal groups.
    /// </summary>
    public class IntuneAppMembershipStatus
    {
        /// <summary>
        /// Gets the account identifier.
        /// </summary>
        /// <value>
        /// The account identifier.
        /// </value>
        public int AccountId { get; set; }
        /// <summary>
        /// Gets the profile identifier.
        /// </summary>
        /// <value>
        /// The profile identifier.
        /// </value>
        public int ProfileId { get; set; }

        /// <summary>
        /// Gets the setting identifier.
        /// </summary>
        /// <value>
        /// The setting identifier.
        /// </value>
        public int SettingId { get; set; }

        /// <summary>
        /// Gets the intune application identifier.
        /// </summary>
        /// <value>
        /// The intune application identifier.
        /// </value>
        public int IntuneAppId { get; set; }

        /// <summary>
        /// Gets the assigned group identifier.
        /// </summary>
        /// <value>
        /// The assigned group identifier.
        /// </value>
        public Guid AssignedGroupId { get; set; }

        /// <summary>
        /// Gets the Company Portal group identifier.
        /// </summary>
        /// <value>
        /// The Company Portal group identifier.
        /// </value>
        public Guid CompanyPortalGroupId { get; set; }

        /// <summary>
        /// The group is required.
        /// </summary>
        public bool IsRequiredGroupMember { get; set; }

        /// <summary>
        /// The group is Company Portal.
        /// </summary>
        public bool IsCompanyPortalGroupMember { get; set; }

        /// <summary>
        /// The settings fixed.
        /// </summary>
        public bool IsResolved { get; set; }

        /// <summary>
        /// The missing group names.
        /// </summary>
        public List<string> MissingGroupNames { get; set; } = new List<string>();

        /// <summary>
        /// The notes.
        /// </summary>
        public string Note { get; set; }


    }
}
