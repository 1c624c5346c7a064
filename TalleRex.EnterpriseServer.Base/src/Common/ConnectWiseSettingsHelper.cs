/*
 * Decides, flag by flag, whether a ConnectWise automation is effectively off for a tenant,
 * choosing between the tenant settings row and an organization service level. Each per-flag method
 * first asks FollowsServiceLevel. If it says no, the row's own "disabled" column is returned, or
 * true (off) if the row is null. If it says yes, the level's matching "enabled" flag is negated.
 * The level wins only when a level is supplied and the row is either absent or has
 * CwOverrideServiceLevel false. The device-diagnosis check is the exception: it reads only the row
 * and defaults to false.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.Common;

/// <summary>
/// Resolves effective ConnectWise automation flags: service-level flags are used unless
/// <see cref="OrganizationAzureSecuritySettings.CwOverrideServiceLevel"/> is set (invert “enabled” to “disabled” consistently).
/// </summary>
public static class ConnectWiseSettingsHelper
{
    /// <summary>
    /// <c>true</c> when the tenant follows service level flags instead of its own toggles.
    /// Reads the explicit <see cref="OrganizationAzureSecuritySettings.CwOverrideServiceLevel"/> column.
    /// </summary>
    public static bool FollowsServiceLevel(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
        => level != null && (settings == null || !settings.CwOverrideServiceLevel);

    /// <summary>
    /// Incidents: effective “disabled” is the tenant row’s incident ticket-disabled flag when service level is not applied; otherwise uses <see cref="OrganizationServiceLevel.CwTicketIncidentsEnabled"/>.
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForIncidentsDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        // How FollowsServiceLevel decides: a null level means the row is used whatever the
        // override says. A present level with a null row means the level is used. A present level
        // with override false also uses the level. Override true means the row is used.
        if (!FollowsServiceLevel(settings, level))
        {
            // This branch runs when the level is null or the row's override is true. A null row
            // can only reach here when the level is also null, and it yields true, so a tenant
            // with no data at all gets no incident tickets.
            return settings?.ConnectWiseAutoTicketCreationForIncidentsDisabled ?? true;
        }

        // FollowsServiceLevel returns true only with a non-null level, so level is dereferenced
        // here without a null check. Example: CwTicketIncidentsEnabled false gives disabled =
        // true.
        return !level.CwTicketIncidentsEnabled;
    }

    /// <summary>
    /// True when every severity bucket (high/medium/low) is disabled for ticket creation.
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForSecurityRecommendationsAllDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
        => IsConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled(settings, level)
           && IsConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled(settings, level)
           && IsConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled(settings, level);

    /// <summary>
    /// Worked case: the row has CwOverrideServiceLevel true and its high flag false, while the
    /// level has CwTicketRecsHighEnabled false. The override makes the row win, so high-severity
    /// recommendation tickets stay on and this returns false.
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled ?? true;
        }

        return !level.CwTicketRecsHighEnabled;
    }

    /// <summary>
    /// The all-disabled check evaluates medium only when high has already returned true, because
    /// &amp;&amp; short-circuits. The result is the same either way, since these methods only read
    /// their inputs.
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled ?? true;
        }

        return !level.CwTicketRecsMediumEnabled;
    }

    /// <summary>
    /// Low completes the three severity buckets; the all-disabled check returns true only if this
    /// also returns true.
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled ?? true;
        }

        return !level.CwTicketRecsLowEnabled;
    }

    /// <summary>
    /// Contact sync follows the same rule as the ticket flags, so with neither a level nor a row it
    /// also reports disabled.
    /// </summary>
    public static bool IsConnectWiseSyncContactsDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseSyncContactsDisabled ?? true;
        }

        return !level.CwSyncContactsEnabled;
    }

    /// <summary>
    /// Device Diagnosis tickets are disabled when the org toggle is on.
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForDeviceDiagnosisDisabled(OrganizationAzureSecuritySettings settings)
        => settings?.ConnectWiseAutoTicketCreationForDeviceDiagnosisDisabled ?? false;

    /// <summary>
    /// Effective disabled flag for risky-user tickets: service level uses <see cref="OrganizationServiceLevel.CwTicketRiskyUsersEnabled"/> (invert to “disabled”).
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForRiskyUsersDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        // Risky users, risk detections and risky sign-ins are three separate flags on both
        // sources, so turning one off at the level leaves the other two as they are.
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForRiskyUsersDisabled ?? true;
        }

        return !level.CwTicketRiskyUsersEnabled;
    }

    public static bool IsConnectWiseAutoTicketCreationForRiskDetectionsDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForRiskDetectionsDisabled ?? true;
        }

        return !level.CwTicketRiskDetectionsEnabled;
    }

    public static bool IsConnectWiseAutoTicketCreationForRiskySignInsDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForRiskySignInsDisabled ?? true;
        }

        return !level.CwTicketRiskySignInsEnabled;
    }

    /// <summary>
    /// Apple certificate expiry and VPP token expiry are also separate, each read from its own
    /// level flag (CwTicketAppleCertsEnabled and CwTicketAppleVppTokensEnabled).
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled ?? true;
        }

        return !level.CwTicketAppleCertsEnabled;
    }

    public static bool IsConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled ?? true;
        }

        return !level.CwTicketAppleVppTokensEnabled;
    }

    /// <summary>
    /// The three baseline checks map to level properties with shortened names (BaselinePolicy,
    /// BaselineUserConsent, BaselineStdProtection). Pair them by meaning rather than by exact text,
    /// and keep the same pairing as ConnectWiseDefaultSyncSettings.ApplyServiceLevel.
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled ?? true;
        }

        return !level.CwTicketBaselinePolicyEnabled;
    }

    public static bool IsConnectWiseAutoTicketCreationForBaselineUserConsentSettingsDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForBaselineUserConsentSettingsDisabled ?? true;
        }

        return !level.CwTicketBaselineUserConsentEnabled;
    }

    public static bool IsConnectWiseAutoTicketCreationForBaselineStandardProtectionDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForBaselineStandardProtectionDisabled ?? true;
        }

        return !level.CwTicketBaselineStdProtectionEnabled;
    }

    public static bool IsConnectWiseAutoTicketCreationForEmailSecurityAlertsDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForEmailSecurityAlertsDisabled ?? true;
        }

        return !level.CwTicketEmailSecurityAlertsEnabled;
    }

    public static bool IsConnectWiseAutoTicketCreationForDomainsDkimSignatureDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForDomainsDkimSignatureDisabled ?? true;
        }

        return !level.CwTicketDomainsDkimEnabled;
    }

    public static bool IsConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled ?? true;
        }

        return !level.CwTicketGlobalAdminsNoMfaEnabled;
    }

    /// <summary>
    /// Intune settings is the last flag with a service-level counterpart. Each flag here has a
    /// method of this shape plus one line in each ConnectWiseDefaultSyncSettings method, so a new
    /// flag needs all three.
    /// </summary>
    public static bool IsConnectWiseAutoTicketCreationForIntuneSettingsDisabled(OrganizationAzureSecuritySettings settings, OrganizationServiceLevel level)
    {
        if (!FollowsServiceLevel(settings, level))
        {
            return settings?.ConnectWiseAutoTicketCreationForIntuneSettingsDisabled ?? true;
        }

        // Example: with a level present, row override false and CwTicketIntuneSettingsEnabled
        // true, this returns false, so Intune tickets are created whatever the row's own Intune
        // column holds.
        return !level.CwTicketIntuneSettingsEnabled;
    }

}
