/*
 * Holds one mutable set of ConnectWise integration settings as plain auto-properties, with no
 * validation and no logic apart from a copy method. Most ticket categories repeat one shape:
 * board, type and subtype names, an optional budget in hours, sometimes a priority or status name,
 * and an auto-close flag paired with a status name. A few groups add dispatcher delays or
 * opportunity status values instead. Strings and nullable numbers start as null, and flags start
 * false except where an initializer sets true. ShallowCopy gives callers a separate object they
 * can change without touching the original.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public class ConnectWisePolicySettingsModel
{
    /// <summary>
    /// Starts false, so a newly constructed instance reports the integration as off until a caller
    /// sets it. The initializer matches the bool default and changes nothing at runtime.
    /// </summary>
    public bool IntegrationEnabled { get; set; } = false;

    /// <summary>
    /// ApiUrl through PublicKey have no initializer, so each is null on a new instance. Nothing in
    /// this class checks their format or presence.
    /// </summary>
    public string ApiUrl { get; set; }

    public string CompanyId { get; set; }

    public string ClientId { get; set; }

    public string PrivateKey { get; set; }

    public string PublicKey { get; set; }

    /// <summary>
    /// The first ticket group stores board, type and subtype as free strings. No lookup or check
    /// against any list happens here.
    /// </summary>
    public string TicketBoardName { get; set; }

    public string TicketTypeName { get; set; }

    public string TicketSubTypeName { get; set; }

    /// <summary>
    /// Nullable so that an unset budget stays distinct from an explicit zero. A caller reading 0.0
    /// knows the budget was set to zero, while null means it was never given.
    /// </summary>
    public double? TicketBudgetHours { get; set; }

    /// <summary>
    /// There are five independent priority strings, one per level in the property names. Any of
    /// them may be null while the others are set.
    /// </summary>
    public string TicketIncidentPriorityInformational { get; set; }

    public string TicketIncidentPriorityLow { get; set; }

    public string TicketIncidentPriorityMedium { get; set; }

    public string TicketIncidentPriorityHigh { get; set; }

    public string TicketIncidentPriorityEmergency { get; set; }

    /// <summary>
    /// The false initializer equals the bool default. The same is true for most auto-close flags
    /// below, while a few further down default to true instead.
    /// </summary>
    public bool TicketIncidentAutoCloseEnabled { get; set; } = false;

    /// <summary>
    /// This group adds a status name besides board, type and subtype, and it has its own priority
    /// and auto-close pair.
    /// </summary>
    public string TicketMailboxesSpaceReportBoardName { get; set; }

    public string TicketMailboxesSpaceReportTypeName { get; set; }

    public string TicketMailboxesSpaceReportSubTypeName { get; set; }

    public string TicketMailboxesSpaceReportStatusName { get; set; }

    public double? TicketMailboxesSpaceReportBudgetHours { get; set; }

    public string TicketMailboxesSpaceReportPriority { get; set; }

    public bool TicketMailboxesSpaceReportAutoCloseEnabled { get; set; } = false;

    /// <summary>
    /// Pairs with the flag above, but the class does not require it when the flag is true. A true
    /// flag with a null status name is therefore a valid state here.
    /// </summary>
    public string TicketMailboxesSpaceReportAutoCloseStatusName { get; set; }

    /// <summary>
    /// The recommendation group has only board, type, subtype and budget, with no priority or
    /// auto-close settings.
    /// </summary>
    public string TicketRecommendationBoardName { get; set; }

    public string TicketRecommendationTypeName { get; set; }

    public string TicketRecommendationSubTypeName { get; set; }

    public double? TicketRecommendationBudgetHours { get; set; }

    /// <summary>
    /// The contact-related names sit between ticket groups. Like the rest, they are strings with no
    /// default, so they are null until set.
    /// </summary>
    public string InactiveContactTicketStatusName { get; set; }

    public string ContactPortalSecurityLevelName { get; set; }

    public string ContactVipCustomFieldName { get; set; }

    public string RetiredContactTypeName { get; set; }

    public string TicketRiskDetectionBoardName { get; set; }

    public string TicketRiskDetectionTypeName { get; set; }

    public string TicketRiskDetectionSubTypeName { get; set; }

    public double? TicketRiskDetectionBudgetHours { get; set; }

    public string TicketRiskDetectionCloseStatusName { get; set; }

    /// <summary>
    /// Unlike the neighbouring auto-close flags this one has no initializer, but a bool property
    /// defaults to false, so its starting value is the same.
    /// </summary>
    public bool TicketRiskDetectionAutoCloseEnabled { get; set; }

    public string TicketExpiringAppleCertificateBoardName { get; set; }

    public string TicketExpiringAppleCertificateTypeName { get; set; }

    public string TicketExpiringAppleCertificateSubTypeName { get; set; }

    public double? TicketExpiringAppleCertificateBudgetHours { get; set; }

    public bool TicketExpiringAppleCertificateAutoCloseEnabled { get; set; } = false;

    public string TicketExpiringAppleCertificateAutoCloseStatusName { get; set; }

    public string TicketExpiringAppleVppTokenBoardName { get; set; }

    public string TicketExpiringAppleVppTokenTypeName { get; set; }

    public string TicketExpiringAppleVppTokenSubTypeName { get; set; }

    public double? TicketExpiringAppleVppTokenBudgetHours { get; set; }

    public bool TicketExpiringAppleVppTokenAutoCloseEnabled { get; set; } = false;

    public string TicketExpiringAppleVppTokenAutoCloseStatusName { get; set; }

    public string TicketWindowsUpdateEndOfServicingBoardName { get; set; }

    public string TicketWindowsUpdateEndOfServicingTypeName { get; set; }

    public string TicketWindowsUpdateEndOfServicingSubTypeName { get; set; }

    public double? TicketWindowsUpdateEndOfServicingBudgetHours { get; set; }

    /// <summary>
    /// The dispatcher flag and the day count are stored separately. A true flag with a null count,
    /// or a count of 7 with a false flag, can both be held. The int? type lets an unset count
    /// differ from 0 days.
    /// </summary>
    public bool WindowsUpdateEndOfServicingMoveToDispatcherAfterXDaysEnabled { get; set; } = false;

    public int? WindowsUpdateEndOfServicingMoveToDispatcherAfterXDays { get; set; }

    public string TicketWindowsUpdateEndOfServicingDispatcherStatusName { get; set; }

    public bool TicketWindowsUpdateEndOfServicingAutoCloseEnabled { get; set; } = false;

    public string TicketWindowsUpdateEndOfServicingAutoCloseStatusName { get; set; }

    public string TicketWindowsUpdateSlaNotMetBoardName { get; set; }

    public string TicketWindowsUpdateSlaNotMetTypeName { get; set; }

    public string TicketWindowsUpdateSlaNotMetSubTypeName { get; set; }

    public double? TicketWindowsUpdateSlaNotMetBudgetHours { get; set; }

    /// <summary>
    /// The SLA-not-met group and the not-activated group below repeat the end-of-servicing shape:
    /// board, type, subtype and budget, then dispatcher flag, day count and status, then auto-close
    /// flag and status.
    /// </summary>
    public bool WindowsUpdateSlaNotMetMoveToDispatcherAfterXDaysEnabled { get; set; } = false;

    public int? WindowsUpdateSlaNotMetMoveToDispatcherAfterXDays { get; set; }

    public string TicketWindowsUpdateSlaNotMetDispatcherStatusName { get; set; }

    public bool TicketWindowsUpdateSlaNotMetAutoCloseEnabled { get; set; } = false;

    public string TicketWindowsUpdateSlaNotMetAutoCloseStatusName { get; set; }

    public string TicketWindowsUpdateWindowsIsntActivatedBoardName { get; set; }

    public string TicketWindowsUpdateWindowsIsntActivatedTypeName { get; set; }

    public string TicketWindowsUpdateWindowsIsntActivatedSubTypeName { get; set; }

    public double? TicketWindowsUpdateWindowsIsntActivatedBudgetHours { get; set; }

    public bool WindowsUpdateWindowsIsntActivatedMoveToDispatcherAfterXDaysEnabled { get; set; } = false;

    public int? WindowsUpdateWindowsIsntActivatedMoveToDispatcherAfterXDays { get; set; }

    public string TicketWindowsUpdateWindowsIsntActivatedDispatcherStatusName { get; set; }

    public bool TicketWindowsUpdateWindowsIsntActivatedAutoCloseEnabled { get; set; } = false;

    public string TicketWindowsUpdateWindowsIsntActivatedAutoCloseStatusName { get; set; }

    public string TicketSecurityComplianceBaselinePolicyBoardName { get; set; }

    public string TicketSecurityComplianceBaselinePolicyTypeName { get; set; }

    public string TicketSecurityComplianceBaselinePolicySubTypeName { get; set; }

    public double? TicketSecurityComplianceBaselinePolicyBudgetHours { get; set; }

    /// <summary>
    /// This baseline-policy group has an auto-close status name but no matching auto-close flag
    /// property.
    /// </summary>
    public string TicketSecurityComplianceBaselinePolicyAutoCloseStatusName { get; set; }

    /// <summary>
    /// The Intune MDM user scope group holds only board, type and subtype, with no budget, priority
    /// or auto-close settings.
    /// </summary>
    public string TicketSecurityComplianceIntuneMdmUserScopeBoardName { get; set; }

    public string TicketSecurityComplianceIntuneMdmUserScopeTypeName { get; set; }

    public string TicketSecurityComplianceIntuneMdmUserScopeSubTypeName { get; set; }

    public string TicketExpiringAzureAppsBoardName { get; set; }

    public string TicketExpiringAzureAppsTypeName { get; set; }

    public string TicketExpiringAzureAppsSubTypeName { get; set; }

    public string TicketExpiringAzureAppsPriorityName { get; set; }

    public double? TicketExpiringAzureAppsBudgetHours { get; set; }

    /// <summary>
    /// Defaults to true, so a new instance has auto-close on for this group unless a caller turns
    /// it off. The app consent approval, TicketUkgTerminatedUser and GDAP groups below also default
    /// to true.
    /// </summary>
    public bool TicketExpiringAzureAppsAutoCloseEnabled { get; set; } = true;

    public string TicketExpiringAzureAppsAutoCloseStatusName { get; set; }

    public string TicketAppConsentApprovalBoardName { get; set; }

    public string TicketAppConsentApprovalTypeName { get; set; }

    public string TicketAppConsentApprovalSubTypeName { get; set; }

    public string TicketAppConsentApprovalPriorityName { get; set; }

    public double? TicketAppConsentApprovalBudgetHours { get; set; }

    public bool TicketAppConsentApprovalAutoCloseEnabled { get; set; } = true;

    public string TicketAppConsentApprovalAutoCloseStatusName { get; set; }
    
    public string TicketMissingO365UsersBoardName { get; set; }

    public string TicketMissingO365UsersTypeName { get; set; }

    public string TicketMissingO365UsersSubTypeName { get; set; }

    public string TicketMissingO365UsersStatusName { get; set; }

    public double? TicketMissingO365UsersBudgetHours { get; set; }

    public string TicketMissingO365UsersPriorityName { get; set; }

    public bool TicketMissingO365UsersAutoCloseEnabled { get; set; } = false;

    public string TicketMissingO365UsersAutoCloseStatusName { get; set; }

    public string TicketUkgTerminatedUserBoardName { get; set; }

    public string TicketUkgTerminatedUserTypeName { get; set; }

    public string TicketUkgTerminatedUserSubTypeName { get; set; }

    public string TicketUkgTerminatedUserPriorityName { get; set; }

    public double? TicketUkgTerminatedUserBudgetHours { get; set; }

    public bool TicketUkgTerminatedUserAutoCloseEnabled { get; set; } = true;

    public string TicketUkgTerminatedUserAutoCloseStatusName { get; set; }

    public string TicketExpiringGdapBoardName { get; set; }

    public string TicketExpiringGdapTypeName { get; set; }

    public string TicketExpiringGdapSubTypeName { get; set; }

    public string TicketExpiringGdapPriorityName { get; set; }

    public double? TicketExpiringGdapBudgetHours { get; set; }

    public bool TicketExpiringGdapAutoCloseEnabled { get; set; } = true;

    public string TicketExpiringGdapAutoCloseStatusName { get; set; }

    /// <summary>
    /// This group carries both an auto-close status name and a separate status name, so two
    /// different status strings can be set at once.
    /// </summary>
    public string TicketExpiringGdapStatusName { get; set; }

    /// <summary>
    /// The backup-failure group has a priority and a budget but no auto-close pair.
    /// </summary>
    public string TicketBackupFailureBoardName { get; set; }

    public string TicketBackupFailureTypeName { get; set; }

    public string TicketBackupFailureSubTypeName { get; set; }

    public string TicketBackupFailurePriorityName { get; set; }

    public double? TicketBackupFailureBudgetHours { get; set; }

    /// <summary>
    /// Unlike most groups, device diagnosis has its own enable flag, default false, in addition to
    /// IntegrationEnabled.
    /// </summary>
    public bool TicketDeviceDiagnosisEnabled { get; set; } = false;

    public string TicketDeviceDiagnosisBoardName { get; set; }

    public string TicketDeviceDiagnosisTypeName { get; set; }

    public string TicketDeviceDiagnosisSubTypeName { get; set; }

    /// <summary>
    /// Three priority strings, one for each of Now, Soon and Monitor. They are set and read
    /// independently.
    /// </summary>
    public string TicketDeviceDiagnosisPriorityNow { get; set; }

    public string TicketDeviceDiagnosisPrioritySoon { get; set; }

    public string TicketDeviceDiagnosisPriorityMonitor { get; set; }

    public double? TicketDeviceDiagnosisBudgetHours { get; set; }

    /// <summary>
    /// Defaults to true, while the attach flag below defaults to false. A new instance therefore
    /// has the internal-note flag on and the bundle-attach flag off.
    /// </summary>
    public bool TicketDeviceDiagnosisAppendAsInternalNote { get; set; } = true;

    public bool TicketDeviceDiagnosisAttachBundleOnAppend { get; set; } = false;

    /// <summary>
    /// A plain int defaulting to 50, so it always has a value. No bounds are enforced, so 0 or a
    /// negative number can be stored.
    /// </summary>
    public int TicketDeviceDiagnosisMaxAttachmentMb { get; set; } = 50;

    public string TicketConnectorAuthFailureBoardName { get; set; }

    public string TicketConnectorAuthFailureTypeName { get; set; }

    public string TicketConnectorAuthFailureSubTypeName { get; set; }

    public string TicketConnectorAuthFailurePriorityName { get; set; }

    public double? TicketConnectorAuthFailureBudgetHours { get; set; }

    /// <summary>
    /// The opportunity settings hold default and won or lost status values rather than board and
    /// type names. All of them are free strings.
    /// </summary>
    public string OpportunityExpiringO365SubscriptionsSalesRepDefault { get; set; }

    public string OpportunityExpiringO365SubscriptionsStatusDefault { get; set; }

    public string OpportunityExpiringO365SubscriptionsStageDefault { get; set; }

    public string OpportunityExpiringO365SubscriptionsWonStatusValue { get; set; }

    public string OpportunityExpiringO365SubscriptionsLostStatusValue { get; set; }

    /// <summary>
    /// The mailbox maintenance opportunity group has a sales rep default and won and lost values,
    /// but no status or stage defaults.
    /// </summary>
    public string MailboxMaintenanceOpportunitySalesRepDefault { get; set; }

    public string MailboxMaintenanceOpportunityWonStatusValue { get; set; }

    public string MailboxMaintenanceOpportunityLostStatusValue { get; set; }

    /// <summary>
    /// The SharePoint Online storage group has the full ticket shape with status and priority. Its
    /// matching opportunity values follow the auto-close pair.
    /// </summary>
    public string TicketSharePointOnlineStorageBoardName { get; set; }

    public string TicketSharePointOnlineStorageTypeName { get; set; }

    public string TicketSharePointOnlineStorageSubTypeName { get; set; }

    public string TicketSharePointOnlineStorageStatusName { get; set; }

    public double? TicketSharePointOnlineStorageBudgetHours { get; set; }

    public string TicketSharePointOnlineStoragePriorityName { get; set; }

    public bool TicketSharePointOnlineStorageAutoCloseEnabled { get; set; } = false;

    public string TicketSharePointOnlineStorageAutoCloseStatusName { get; set; }

    public string SharePointOnlineStorageOpportunitySalesRepDefault { get; set; }

    public string SharePointOnlineStorageOpportunityWonStatusValue { get; set; }

    public string SharePointOnlineStorageOpportunityLostStatusValue { get; set; }

    public string TicketEmailSecurityAlertBoardName { get; set; }

    public string TicketEmailSecurityAlertTypeName { get; set; }

    public string TicketEmailSecurityAlertSubTypeName { get; set; }

    public double? TicketEmailSecurityAlertBudgetHours { get; set; }

    /// <summary>
    /// A nullable day count, where null stays distinct from 0. No range is enforced, so a negative
    /// value is accepted.
    /// </summary>
    public int? TicketEmailSecurityAlertGetDataWithinLastXDays { get; set; }

    public bool TicketEmailSecurityAlertAutoCloseEnabled { get; set; } = false;

    public string TicketEmailSecurityAlertAutoCloseStatusName { get; set; }

    /// <summary>
    /// The Intune settings group drops the Ticket prefix but keeps the board, type, subtype, budget
    /// and auto-close shape.
    /// </summary>
    public string IntuneSettingsBoardName { get; set; }

    public string IntuneSettingsTypeName { get; set; }

    public string IntuneSettingsSubTypeName { get; set; }

    public double? IntuneSettingsBudgetHours { get; set; }

    public bool IntuneSettingsAutoCloseEnabled { get; set; } = false;

    public string IntuneSettingsAutoCloseStatusName { get; set; }

    /// <summary>
    /// A connection string kept beside the ticket settings. ShallowCopy shares the same string
    /// reference, which has no effect on the original because strings are immutable.
    /// </summary>
    public string DbConnectionString { get; set; }

    /// <summary>
    /// Held as one string. This class never splits or parses it into separate statuses.
    /// </summary>
    public string ConnectWiseClosedTicketStatuses { get; set; }

    public string TicketDomainIncorrectDnsServersBoardName { get; set; }

    public string TicketDomainIncorrectDnsServersTypeName { get; set; }

    public string TicketDomainIncorrectDnsServersSubTypeName { get; set; }

    public double? TicketDomainIncorrectDnsServersBudgetHours { get; set; }

    public string TicketDomainIncorrectDnsServersPriorityName { get; set; }

    public bool TicketDomainIncorrectDnsServersAutoCloseEnabled { get; set; } = false;

    public string TicketDomainIncorrectDnsServersAutoCloseStatusName { get; set; }

    public string TicketDomainRecordsDoesNotExistBoardName { get; set; }

    public string TicketDomainRecordsDoesNotExistTypeName { get; set; }

    public string TicketDomainRecordsDoesNotExistSubTypeName { get; set; }

    public double? TicketDomainRecordsDoesNotExistBudgetHours { get; set; }

    public string TicketDomainRecordsDoesNotExistPriorityName { get; set; }

    /// <summary>
    /// Breaks the usual Ticket…AutoCloseEnabled naming but keeps the flag-plus-status pairing,
    /// default false.
    /// </summary>
    public bool AutoCloseNonCompliantDmarcTicket { get; set; } = false;

    public string AutoCloseNonCompliantDmarcTicketStatusName { get; set; }

    public string TicketEmailSecurityConfigurationBoardName { get; set; }

    public string TicketEmailSecurityConfigurationTypeName { get; set; }

    public string TicketEmailSecurityConfigurationSubTypeName { get; set; }

    public double? TicketEmailSecurityConfigurationBudgetHours { get; set; }

    public string TicketEmailSecurityConfigurationPriorityName { get; set; }

    public bool TicketEmailSecurityConfigurationAutoCloseEnabled { get; set; } = false;

    public string TicketEmailSecurityConfigurationAutoCloseStatusName { get; set; }

    /// <summary>
    /// The user consent and standard protection baseline groups each hold only board, type, subtype
    /// and budget.
    /// </summary>
    public string TicketBaselineUserConsentSettingsBoardName { get; set; }

    public string TicketBaselineUserConsentSettingsTypeName { get; set; }

    public string TicketBaselineUserConsentSettingsSubTypeName { get; set; }

    public double? TicketBaselineUserConsentSettingsBudgetHours { get; set; }

    public string TicketBaselineStandardProtectionBoardName { get; set; }

    public string TicketBaselineStandardProtectionTypeName { get; set; }

    public string TicketBaselineStandardProtectionSubTypeName { get; set; }

    public double? TicketBaselineStandardProtectionBudgetHours { get; set; }

    public string TicketGlobalAdminWithoutMfaBoardName { get; set; }

    public string TicketGlobalAdminWithoutMfaTypeName { get; set; }

    public string TicketGlobalAdminWithoutMfaSubTypeName { get; set; }

    public double? TicketGlobalAdminWithoutMfaBudgetHours { get; set; }

    public bool TicketGlobalAdminWithoutMfaAutoCloseEnabled { get; set; } = false;

    public string TicketGlobalAdminWithoutMfaAutoCloseStatusName { get; set; }

    /// <summary>
    /// The user automation request group has the full shape: board, type, subtype, priority, budget
    /// and an auto-close pair defaulting to false.
    /// </summary>
    public string TicketUserAutomationRequestBoardName { get; set; }

    public string TicketUserAutomationRequestTypeName { get; set; }

    public string TicketUserAutomationRequestSubTypeName { get; set; }

    public string TicketUserAutomationRequestPriorityName { get; set; }

    public double? TicketUserAutomationRequestBudgetHours { get; set; }

    public bool TicketUserAutomationRequestAutoCloseEnabled { get; set; } = false;

    public string TicketUserAutomationRequestAutoCloseStatusName { get; set; }

    /// <summary>
    /// MemberwiseClone copies every backing field. All fields here are strings or value types, and
    /// strings are immutable, so setting a property on the copy never changes the original. A
    /// mutable reference-type property, if added, would be shared by both.
    /// </summary>
    public ConnectWisePolicySettingsModel ShallowCopy()
    {
        return (ConnectWisePolicySettingsModel)MemberwiseClone();
    }
}
