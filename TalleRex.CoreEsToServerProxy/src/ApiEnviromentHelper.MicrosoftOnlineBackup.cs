using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the calls in Proxy/MicrosoftOnlineServices.Backup.cs.
    public partial class ApiEnviromentHelper {
        public Uri GetAzureBackupPackage => new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureBackupPackage");
        public Uri GetMicrosoft365BackupPackage => new Uri(_baseUri, "MicrosoftOnlineServices/GetMicrosoft365BackupPackage");
        public Uri GetM365BackupServiceAppStatus => new Uri(_baseUri, "MicrosoftOnlineServices/GetM365BackupServiceAppStatus");
        public Uri RegisterAndActivateM365BackupServiceApp => new Uri(_baseUri, "MicrosoftOnlineServices/RegisterAndActivateM365BackupServiceApp");
        public Uri CancelM365BackupServiceAppTakeover => new Uri(_baseUri, "MicrosoftOnlineServices/CancelM365BackupServiceAppTakeover");
        public Uri EnrolM365BackupNotificationRecipient => new Uri(_baseUri, "MicrosoftOnlineServices/EnrolM365BackupNotificationRecipient");
        public Uri RemoveM365BackupServiceApp => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveM365BackupServiceApp");
        public Uri GetM365BackupBillingPolicies => new Uri(_baseUri, "MicrosoftOnlineServices/GetM365BackupBillingPolicies");
        public Uri EnsureM365BackupBillingPolicy => new Uri(_baseUri, "MicrosoftOnlineServices/EnsureM365BackupBillingPolicy");
        public Uri GetM365BackupProtectionOverview => new Uri(_baseUri, "MicrosoftOnlineServices/GetM365BackupProtectionOverview");
        public Uri GetM365BackupProtectionOverviewWithUnits => new Uri(_baseUri, "MicrosoftOnlineServices/GetM365BackupProtectionOverviewWithUnits");
        public Uri GetM365BackupSites => new Uri(_baseUri, "MicrosoftOnlineServices/GetM365BackupSites");
        public Uri EnableM365BackupBilling => new Uri(_baseUri, "MicrosoftOnlineServices/EnableM365BackupBilling");
        public Uri ReactivateM365BackupPolicies => new Uri(_baseUri, "MicrosoftOnlineServices/ReactivateM365BackupPolicies");
        public Uri CreateM365BackupPolicy => new Uri(_baseUri, "MicrosoftOnlineServices/CreateM365BackupPolicy");
        public Uri UpdateM365BackupPolicyUnits => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateM365BackupPolicyUnits");
        public Uri BulkProtectM365BackupUnits => new Uri(_baseUri, "MicrosoftOnlineServices/BulkProtectM365BackupUnits");
        public Uri GetM365BackupBulkJobStatus => new Uri(_baseUri, "MicrosoftOnlineServices/GetM365BackupBulkJobStatus");
        public Uri CreateM365BackupInclusionRule => new Uri(_baseUri, "MicrosoftOnlineServices/CreateM365BackupInclusionRule");
        public Uri DeactivateM365BackupPolicy => new Uri(_baseUri, "MicrosoftOnlineServices/DeactivateM365BackupPolicy");
        public Uri UpdateM365BackupInclusionRule => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateM365BackupInclusionRule");
        public Uri DeleteM365BackupInclusionRule => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteM365BackupInclusionRule");
        public Uri RenameM365BackupPolicy => new Uri(_baseUri, "MicrosoftOnlineServices/RenameM365BackupPolicy");
        public Uri DeleteM365BackupPolicy => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteM365BackupPolicy");
        public Uri ActivateM365BackupPolicy => new Uri(_baseUri, "MicrosoftOnlineServices/ActivateM365BackupPolicy");
        public Uri CheckM365BackupPreflight => new Uri(_baseUri, "MicrosoftOnlineServices/CheckM365BackupPreflight");
        public Uri GetM365BackupProtectionUnits => new Uri(_baseUri, "MicrosoftOnlineServices/GetM365BackupProtectionUnits");
        public Uri SearchM365BackupRestorePoints => new Uri(_baseUri, "MicrosoftOnlineServices/SearchM365BackupRestorePoints");
        public Uri BrowseM365BackupRestorePoints => new Uri(_baseUri, "MicrosoftOnlineServices/BrowseM365BackupRestorePoints");
        public Uri StartM365BackupRestore => new Uri(_baseUri, "MicrosoftOnlineServices/StartM365BackupRestore");
        public Uri StartM365BackupGranularRestore => new Uri(_baseUri, "MicrosoftOnlineServices/StartM365BackupGranularRestore");
        public Uri GetM365BackupRestoreSession => new Uri(_baseUri, "MicrosoftOnlineServices/GetM365BackupRestoreSession");
        public Uri GetM365BackupRestoreSessions => new Uri(_baseUri, "MicrosoftOnlineServices/GetM365BackupRestoreSessions");
        public Uri GetAppServices => new Uri(_baseUri, "MicrosoftOnlineServices/GetAppServices");
        public Uri GetAppServiceBackups => new Uri(_baseUri, "MicrosoftOnlineServices/GetAppServiceBackups");
        public Uri GetServicePrincipalSignInActivitiesPage => new Uri(_baseUri, "MicrosoftOnlineServices/GetServicePrincipalSignInActivitiesPage");
        public Uri ReactivateAzurePlanEntitlement => new Uri(_baseUri, "MicrosoftOnlineServices/ReactivateAzurePlanEntitlement");
        public Uri GetDefenderEndpointResource => new Uri(_baseUri, "MicrosoftOnlineServices/GetDefenderEndpointResource");
        public Uri CreateEnrollmentStatusPage => new Uri(_baseUri, "MicrosoftOnlineServices/CreateEnrollmentStatusPage");
        public Uri DeleteEnrollmentStatusPage => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteEnrollmentStatusPage");
        public Uri UpdateRoleEligibility => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateRoleEligibility");
        public Uri ExtendRoleAssignment => new Uri(_baseUri, "MicrosoftOnlineServices/ExtendRoleAssignment");
    }
}
