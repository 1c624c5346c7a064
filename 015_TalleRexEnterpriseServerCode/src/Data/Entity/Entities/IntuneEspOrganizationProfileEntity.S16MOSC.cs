using System;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The deployment state MicrosoftOnlineServicesController.Intune records on an organization's ESP profile row, and
    // the template it was deployed from (s16mosc; no 018 migration creates the table, so the columns are the ones
    // the controller writes).
    public partial class IntuneEspOrganizationProfileEntity
    {
        public string LastSyncStatus { get; set; }
        public DateTime? LastSyncAt { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime? DeployedDate { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(EspProfileId))] public IntuneEspProfileEntity EspProfile { get; set; }
    }
}
