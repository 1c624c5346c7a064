/*
 * Writes the seventeen ConnectWise ticket and contact-sync "disabled" flags of a tenant settings
 * row from one of two sources. One source is another settings row, copied flag for flag. The other
 * is a service level, whose "enabled" flags are negated. Both methods assign the same seventeen
 * target properties and nothing else, so if both run on one row the later call wins for every
 * flag. Neither reads nor changes CwOverrideServiceLevel or the device-diagnosis toggle, so the
 * caller decides which source applies.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.Common;

/// <summary>
/// Shared helpers for populating and applying <see cref="OrganizationAzureSecuritySettings"/> ConnectWise toggles.
/// Runtime sync (<see cref="ConnectWiseSettingsHelper"/>) applies service-level flags only when
/// <see cref="OrganizationAzureSecuritySettings.CwOverrideServiceLevel"/> is false.
/// </summary>
public static class ConnectWiseDefaultSyncSettings
{
    /// <summary>
    /// Copies all 17 ConnectWise toggle columns from an org-level settings row to a tenant-level target.
    /// <para>
    /// The target's <see cref="OrganizationAzureSecuritySettings.ConnectWiseGroupRootId"/>,
    /// <see cref="OrganizationAzureSecuritySettings.ConnectWiseGroupChildId"/>, and
    /// <see cref="OrganizationAzureSecuritySettings.ConnectWiseGroupTenantId"/> are left unchanged -
    /// these are tenant-specific and must not be overwritten from org defaults.
    /// </para>
    /// </summary>
    public static void CopyOrgValues(OrganizationAzureSecuritySettings source, OrganizationAzureSecuritySettings target)
    {
        // A null source or target turns the call into a no-op: the target keeps its current flags
        // and nothing tells the caller that the copy was skipped.
        if (source == null || target == null)
        {
            return;
        }

        // Values are copied unchanged: a source flag of true (tickets off) stays true on the
        // target. Unlike ApplyServiceLevel, nothing is inverted here.
        target.ConnectWiseAutoTicketCreationForIncidentsDisabled = source.ConnectWiseAutoTicketCreationForIncidentsDisabled;
        target.ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled = source.ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled;
        target.ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled = source.ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled;
        target.ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled = source.ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled;
        target.ConnectWiseAutoTicketCreationForRiskyUsersDisabled = source.ConnectWiseAutoTicketCreationForRiskyUsersDisabled;
        target.ConnectWiseAutoTicketCreationForRiskySignInsDisabled = source.ConnectWiseAutoTicketCreationForRiskySignInsDisabled;
        target.ConnectWiseAutoTicketCreationForRiskDetectionsDisabled = source.ConnectWiseAutoTicketCreationForRiskDetectionsDisabled;
        target.ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled = source.ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled;
        target.ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled = source.ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled;
        target.ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled = source.ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled;
        target.ConnectWiseAutoTicketCreationForBaselineUserConsentSettingsDisabled = source.ConnectWiseAutoTicketCreationForBaselineUserConsentSettingsDisabled;
        target.ConnectWiseAutoTicketCreationForBaselineStandardProtectionDisabled = source.ConnectWiseAutoTicketCreationForBaselineStandardProtectionDisabled;
        target.ConnectWiseAutoTicketCreationForEmailSecurityAlertsDisabled = source.ConnectWiseAutoTicketCreationForEmailSecurityAlertsDisabled;
        target.ConnectWiseAutoTicketCreationForDomainsDkimSignatureDisabled = source.ConnectWiseAutoTicketCreationForDomainsDkimSignatureDisabled;
        target.ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled = source.ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled;
        target.ConnectWiseAutoTicketCreationForIntuneSettingsDisabled = source.ConnectWiseAutoTicketCreationForIntuneSettingsDisabled;
        // Contact sync is the only flag in this set that is not a ticket-creation toggle, but it
        // is copied the same way.
        target.ConnectWiseSyncContactsDisabled = source.ConnectWiseSyncContactsDisabled;
    }

    /// <summary>
    /// Applies service-level flags onto a tenant settings row (same mapping as <see cref="ConnectWiseSettingsHelper"/>).
    /// </summary>
    public static void ApplyServiceLevel(OrganizationServiceLevel level, OrganizationAzureSecuritySettings target)
    {
        // The same guard applies here: with no level or no target the row is left as it is, not
        // reset to any default.
        if (level == null || target == null)
        {
            return;
        }

        // Each assignment negates the level's "enabled" flag into the row's "disabled" column. For
        // example, CwTicketIncidentsEnabled = true gives
        // ConnectWiseAutoTicketCreationForIncidentsDisabled = false, and false gives true. Each
        // level property must be paired with the same row property that
        // ConnectWiseSettingsHelper's per-flag method uses, or the stored row and the resolved
        // effective value will disagree.
        target.ConnectWiseAutoTicketCreationForIncidentsDisabled = !level.CwTicketIncidentsEnabled;
        target.ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled = !level.CwTicketRecsHighEnabled;
        target.ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled = !level.CwTicketRecsMediumEnabled;
        target.ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled = !level.CwTicketRecsLowEnabled;
        target.ConnectWiseAutoTicketCreationForRiskyUsersDisabled = !level.CwTicketRiskyUsersEnabled;
        target.ConnectWiseAutoTicketCreationForRiskySignInsDisabled = !level.CwTicketRiskySignInsEnabled;
        target.ConnectWiseAutoTicketCreationForRiskDetectionsDisabled = !level.CwTicketRiskDetectionsEnabled;
        target.ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled = !level.CwTicketAppleCertsEnabled;
        target.ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled = !level.CwTicketAppleVppTokensEnabled;
        target.ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled = !level.CwTicketBaselinePolicyEnabled;
        target.ConnectWiseAutoTicketCreationForBaselineUserConsentSettingsDisabled = !level.CwTicketBaselineUserConsentEnabled;
        target.ConnectWiseAutoTicketCreationForBaselineStandardProtectionDisabled = !level.CwTicketBaselineStdProtectionEnabled;
        target.ConnectWiseAutoTicketCreationForEmailSecurityAlertsDisabled = !level.CwTicketEmailSecurityAlertsEnabled;
        target.ConnectWiseAutoTicketCreationForDomainsDkimSignatureDisabled = !level.CwTicketDomainsDkimEnabled;
        target.ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled = !level.CwTicketGlobalAdminsNoMfaEnabled;
        target.ConnectWiseAutoTicketCreationForIntuneSettingsDisabled = !level.CwTicketIntuneSettingsEnabled;
        // This is the last of the seventeen: ConnectWiseSyncContactsDisabled becomes true when the
        // level has CwSyncContactsEnabled false.
        target.ConnectWiseSyncContactsDisabled = !level.CwSyncContactsEnabled;
    }
}
