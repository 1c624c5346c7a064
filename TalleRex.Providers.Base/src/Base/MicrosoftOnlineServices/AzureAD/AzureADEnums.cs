using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public enum AadConditionalAccessExternalTenantsMembershipKind
    {
        All
    }

    public enum AadConditionalAccessGrantControl
    {
        Block,
        Mfa,
        PasswordChange
    }

    public enum AadConditionalAccessGuestOrExternalUserTypes
    {
        ServiceProvider
    }

    public enum AadConditionalAccessPolicyRiskLevel
    {
        Low,
        Medium,
        High
    }

    public enum AadConditionalAccessPolicyState
    {
        Enabled,
        Disabled,
        EnabledForReportingButNotEnforced
    }

    public enum AadManagedDeviceOwnerType
    {
        Company,
        Personal,
        Unknown,
        __Unspecified
    }

    public enum ApplicationExpirationType
    {
    }

    public enum ApplicationResourceType
    {
    }

    public enum AuthorizationPolicyGuestUserRoleEnum
    {
        User,
        GuestUser,
        RestrictedGuestUser,
        Member,
        LimitedAccess,
        Restricted
    }

    public enum AuthorizationPolicyUserConsent
    {
        DoNotAllowUserConsent,
        AllowUserConsentLowImpact,
        MicrosoftManagedRecommended,
        DoNotAllow,
        // TalleRex.EnterpriseServer.Base's UserSettings takes it as the default of the baseline user-consent setting.
        Self_Service_Consent_For_All_Apps
    }

    public enum AutopilotDeviceImportStatus
    {
        // The import states of a Windows Autopilot device import (MicrosoftOnlineServicesController stores them per device).
        Unknown,
        Pending,
        Partial,
        Complete,
        Error
    }

    public enum DeviceRegistrationServicePolicyScopeEnum
    {
        Selected
    }

    public enum DeviceUpdateRingApplyState
    {
        Compliant,
        Remediated,
        Unknown,
        NotAssigned,
        NotApplicable,
        Installed,
        Installing,
        Conflict,
        Applicable
    }

    public enum EnterpriseStateRoamingSyncSettingEnum
    {
        Selective
    }

    public enum IntuneAndroidManagedStoreSettingsStatusEnum
    {
        NotBound,
        Bound,
        BoundAndValidated,
        Unbinding,
        NotSetUp
    }

    public enum IntuneApplePushNotificationCertificateStatusEnum
    {
        Unknown,
        Valid,
        NotSetUp,
        Active,
        Expired
    }

    public enum IntuneAppleVppTokenState
    {
        ExpiresSoon,
        Expired
    }

    public enum IntuneComplianceProfilePlatform
    {
        Windows10AndLater
    }

    public enum MdmApplicationUserScope
    {
        All,
        Some,
        Group
    }

    public enum PasswordResetPoliciesEnabledStatus
    {
        Selected
    }

    public enum RiskDetectionActivityEnum
    {
        Signin,
        User,
        None
    }

    public enum RiskDetectionRiskEventTypeEnum
    {
        None,
        UnlikelyTravel,
        AnonymousIPAddress,
        MaliciousIPAddress,
        UnfamiliarFeatures,
        InfectedIPAddress,
        SuspiciousIPAddress,
        LeakedCredentials,
        InvestigationsThreatIntelligence,
        GenericAdminConfirmedUserCompromised,
        MCASImpossibleTravel,
        MCASSuspiciousInboxManipulationRules,
        InvestigationsThreatIntelligenceSigninLinked,
        MaliciousIPAddressValidCredentialsBlockedIP,
        Generic,
        AdminConfirmedUserCompromised,
        PasswordSpray,
        AttemptedPrivilegedAccess
    }

    public enum RiskDetectionTimingTypeEnum
    {
        NotDefined,
        RealTime,
        NearRealTime,
        Offline,
        None
    }

    public enum RiskDetectionTokenIssuerTypeEnum
    {
        AzureAD,
        ADFederationServices,
        None
    }

    public enum RiskySignInConditionalAccessStatusEnum
    {
        Success,
        Failure,
        NotApplied,
        Unknown
    }

    public enum RiskyUserRiskDetailEnum
    {
        None,
        AdminGeneratedTemporaryPassword,
        UserPerformedSecuredPasswordChange,
        UserPerformedSecuredPasswordReset,
        AdminConfirmedUserCompromised,
        MfaRequiredInNextSignIn,
        AdminDismissedAllRiskForUser,
        AdminConfirmedSigninCompromised,
        AdminConfirmedSigninSafe,
        AiConfirmedSigninSafe
    }

    public enum RiskyUserRiskLevelEnum
    {
        Informational,
        Low,
        Medium,
        None,
        High,
        // Graph's riskLevel "hidden" (ConnectWiseSyncTaskLogic reads it).
        Hidden
    }

    public enum RiskyUserRiskStateEnum
    {
        AtRisk,
        None,
        ConfirmedSafe,
        ConfirmedCompromised
    }

    public enum SecurityAlertSeverity
    {
        Informational,
        Low,
        Medium,
        High
    }

    public enum SecurityAlertStatus
    {
        NewAlert,
        InProgress,
        Resolved,
        Dismissed
    }

    public enum SystemPreferredMfaPolicyState
    {
    }

    public enum TenantAppPermissionsScope
    {
        AvailabilityAccess,
        FullReadWrite,
        EmailGroupsReadWrite,
        // MosO365CredentialRegenerateTask's scopes for read-only tenant apps with/without user management.
        UserManagement,
        ReadOnly
    }

    public enum UserSettingsEnableLinkedInAppFamilyEnum
    {
        Selected
    }

    public enum WindowsUpdateRingAutomaticUpdateMode
    {
    }
}
