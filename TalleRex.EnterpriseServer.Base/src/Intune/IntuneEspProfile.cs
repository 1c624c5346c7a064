/*
 * Shapes a profile in three levels. An IntuneEspProfile owns IntuneEspOrganizationProfile rows
 * that point back to it through EspProfileId. Each of those owns IntuneEspProfileAssignment rows
 * that point back through EspOrganizationProfileId and carry a group id.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Intune
{
    public class IntuneEspProfile
    {
        public int Id { get; set; }
        public int? OrgItemId { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool ShowInstallationProgress { get; set; }
        public bool BlockDeviceSetupRetryByUser { get; set; }
        public bool AllowDeviceResetOnInstallFailure { get; set; }
        public bool AllowLogCollectionOnInstallFailure { get; set; }
        public string CustomErrorMessage { get; set; }
        public int InstallProgressTimeoutInMinutes { get; set; }
        public bool AllowDeviceUseOnInstallFailure { get; set; }
        /// <summary>
        /// Mobile app ids are kept together in one string, not in a list.
        /// </summary>
        public string SelectedMobileAppIds { get; set; }
        public bool AllowNonBlockingAppInstallation { get; set; }
        public bool InstallQualityUpdates { get; set; }
        public bool TrackInstallProgressForAutopilotOnly { get; set; }
        public bool DisableUserStatusTrackingAfterFirstUser { get; set; }
        public bool IsDefault { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// ModifiedDate is nullable while CreatedDate is not, so a profile can have no modified
        /// date.
        /// </summary>
        public DateTime? ModifiedDate { get; set; }
        public string[] AssignedDeviceTemplateNames{ get; set; }

        /// <summary>
        /// No initializer is set, so this stays null until it is assigned.
        /// </summary>
        public List<IntuneEspOrganizationProfile> IntuneEspOrganizationProfile { get; set; }
    }

    public class IntuneEspOrganizationProfile
    {
        public int Id { get; set; }
        public int EspProfileId { get; set; }
        /// <summary>
        /// Kept as text, as GroupId is in the assignment.
        /// </summary>
        public string GraphId { get; set; }

        public List<IntuneEspProfileAssignment> IntuneEspProfileAssignment { get; set; }
    }

    public class IntuneEspProfileAssignment
    {
        public int Id { get; set; }
        public int EspOrganizationProfileId { get; set; }
        public string GroupId { get; set; }
    }
}
