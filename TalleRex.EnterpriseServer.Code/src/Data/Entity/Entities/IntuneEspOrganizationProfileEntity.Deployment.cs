using System;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The deployment state MicrosoftOnlineServicesController.Intune records on an organization's ESP profile row, and
    // the template it was deployed from (no TalleRex.EnterpriseServer.DataBase migration creates the table, so the columns are the ones
    // the controller writes).
    public partial class IntuneEspOrganizationProfileEntity
    {
        public string LastSyncStatus { get; set; }
        public DateTime? LastSyncAt { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime? DeployedDate { get; set; }
        // The key column is named on the template's collection (EspProfileId).
        [global::System.ComponentModel.DataAnnotations.Schema.InverseProperty(nameof(IntuneEspProfileEntity.IntuneEspOrganizationProfile))]
        public IntuneEspProfileEntity EspProfile { get; set; }
    }

    // The organization's ESP profile an assignment belongs to (MicrosoftOnlineServicesController.MailboxExport includes it).
    public partial class IntuneEspProfileAssignmentEntity
    {
        // The key column is named on the organization profile's collection (EspOrganizationProfileId).
        [global::System.ComponentModel.DataAnnotations.Schema.InverseProperty(nameof(IntuneEspOrganizationProfileEntity.IntuneEspProfileAssignment))]
        public IntuneEspOrganizationProfileEntity EspOrganizationProfile { get; set; }
    }
}
