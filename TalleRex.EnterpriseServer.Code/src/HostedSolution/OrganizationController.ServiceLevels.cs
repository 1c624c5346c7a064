using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationAzureSecuritySettings = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationAzureSecuritySettings;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using ServiceLevel = TalleRex.EnterpriseServer.Base.HostedSolution.ServiceLevel;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Organization service levels (table OrganizationServiceLevels): an organization is on the level its general settings
/// name, else on the default level; the level's ConnectWise switches are the defaults of the organization's Azure security settings.
/// </summary>
public partial class OrganizationController
{
    public async Task<List<OrganizationServiceLevel>> GetOrganizationServiceLevels()
    {
        using var db = _dbContextFactory.Value.Create();
        var levels = await db.OrganizationServiceLevels.AsNoTracking().OrderBy(l => l.Name).ToListAsync();
        return levels.Select(ToOrganizationServiceLevel).ToList();
    }

    /// <summary>The levels with how many organizations each is assigned to (by their general settings).</summary>
    public async Task<List<OrganizationServiceLevel>> GetOrganizationServiceLevelsWithAssignedCount()
    {
        var levels = await GetOrganizationServiceLevels();
        var assigned = GetAllOrganizationSettings<OrganizationGeneralSettings>(OrganizationSettings.GeneralSettings)
            .Where(s => s?.OrganizationServiceLevelId != null)
            .GroupBy(s => s.OrganizationServiceLevelId.Value)
            .ToDictionary(g => g.Key, g => g.Count());
        foreach (var level in levels)
            level.AssignedOrganizationsCount = assigned.TryGetValue(level.Id, out var count) ? count : 0;
        return levels;
    }

    public async Task<OrganizationServiceLevel> GetOrganizationServiceLevel(int orgServiceLevelId)
    {
        using var db = _dbContextFactory.Value.Create();
        var level = await db.OrganizationServiceLevels.AsNoTracking().FirstOrDefaultAsync(l => l.Id == orgServiceLevelId);
        return level == null ? null : ToOrganizationServiceLevel(level);
    }

    /// <summary>The level the organization's general settings name, else the default level (null when there is none).</summary>
    public OrganizationServiceLevel GetOrganizationServiceLevelByOrgId(int orgId)
    {
        var levelId = GetOrganizationSettings<OrganizationGeneralSettings>(orgId, OrganizationSettings.GeneralSettings)?.OrganizationServiceLevelId;

        using var db = _dbContextFactory.Value.Create();
        var level = levelId.HasValue
            ? db.OrganizationServiceLevels.AsNoTracking().FirstOrDefault(l => l.Id == levelId.Value)
            : null;
        level ??= db.OrganizationServiceLevels.AsNoTracking().FirstOrDefault(l => l.IsDefault);
        return level == null ? null : ToOrganizationServiceLevel(level);
    }

    /// <summary>Adds the level; a new default level takes the default flag from the former one (only one default).</summary>
    public async Task<int> AddOrganizationServiceLevel(OrganizationServiceLevel orgServiceLevel)
    {
        using var db = _dbContextFactory.Value.Create();
        if (orgServiceLevel.IsDefault)
            await ClearDefaultOrganizationServiceLevel(db, 0);

        var entity = new OrganizationServiceLevelsEntity();
        CopyOrganizationServiceLevel(orgServiceLevel, entity);
        db.OrganizationServiceLevels.Add(entity);
        await db.SaveChangesAsync();
        return entity.Id;
    }

    public async Task UpdateOrganizationServiceLevel(OrganizationServiceLevel orgServiceLevel)
    {
        using var db = _dbContextFactory.Value.Create();
        var entity = await db.OrganizationServiceLevels.FirstOrDefaultAsync(l => l.Id == orgServiceLevel.Id);
        if (entity == null)
            throw new ArgumentException($"Organization service level {orgServiceLevel.Id} does not exist.");

        if (orgServiceLevel.IsDefault && !entity.IsDefault)
            await ClearDefaultOrganizationServiceLevel(db, entity.Id);

        CopyOrganizationServiceLevel(orgServiceLevel, entity);
        await db.SaveChangesAsync();
    }

    public async Task DeleteOrganizationServiceLevel(int orgServiceLevelId)
    {
        using var db = _dbContextFactory.Value.Create();
        var entity = await db.OrganizationServiceLevels.FirstOrDefaultAsync(l => l.Id == orgServiceLevelId);
        if (entity == null)
            return;

        db.OrganizationServiceLevels.Remove(entity);
        await db.SaveChangesAsync();
    }

    /// <summary>
    /// Makes the organization follow its service level again: the override is cleared and each ConnectWise switch of
    /// its Azure security settings takes the level's value (the level's flags are positive, the settings' negative).
    /// </summary>
    public int ResetOrganizationConnectWiseSettingsToServiceLevel(int itemId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        var level = GetOrganizationServiceLevelByOrgId(itemId);
        var settings = GetOrganizationAzureSecuritySettings(itemId) ?? new OrganizationAzureSecuritySettings();
        settings.CwOverrideServiceLevel = false;
        if (level != null)
            ApplyServiceLevelConnectWiseSettings(level, settings);

        _dataProvider.UpdateOrganizationSettings(itemId, OrganizationSettings.AzureSecuritySettings, ObjectUtils.Serialize(settings));
        return 0;
    }

    /// <summary>A service level must be chosen for the organization's users when its space offers any support service level.</summary>
    public bool CheckIsServiceLevelRequired(int itemId)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return false;

        var cntx = _packageController.Value.GetPackageContext(org.PackageId);
        return GetSupportServiceLevels().Any(l => cntx.Quotas.ContainsKey("ServiceLevel." + l.LevelName)
            && cntx.Quotas["ServiceLevel." + l.LevelName].QuotaAllocatedValue != 0);
    }

    internal static void ApplyServiceLevelConnectWiseSettings(OrganizationServiceLevel level, OrganizationAzureSecuritySettings settings)
    {
        settings.ConnectWiseSyncContactsDisabled = !level.CwSyncContactsEnabled;
        settings.ConnectWiseAutoTicketCreationForIncidentsDisabled = !level.CwTicketIncidentsEnabled;
        settings.ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled = !level.CwTicketRecsHighEnabled;
        settings.ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled = !level.CwTicketRecsMediumEnabled;
        settings.ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled = !level.CwTicketRecsLowEnabled;
        settings.ConnectWiseAutoTicketCreationForRiskyUsersDisabled = !level.CwTicketRiskyUsersEnabled;
        settings.ConnectWiseAutoTicketCreationForRiskySignInsDisabled = !level.CwTicketRiskySignInsEnabled;
        settings.ConnectWiseAutoTicketCreationForRiskDetectionsDisabled = !level.CwTicketRiskDetectionsEnabled;
        settings.ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled = !level.CwTicketAppleCertsEnabled;
        settings.ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled = !level.CwTicketAppleVppTokensEnabled;
        settings.ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled = !level.CwTicketBaselinePolicyEnabled;
        settings.ConnectWiseAutoTicketCreationForBaselineUserConsentSettingsDisabled = !level.CwTicketBaselineUserConsentEnabled;
        settings.ConnectWiseAutoTicketCreationForBaselineStandardProtectionDisabled = !level.CwTicketBaselineStdProtectionEnabled;
        settings.ConnectWiseAutoTicketCreationForEmailSecurityAlertsDisabled = !level.CwTicketEmailSecurityAlertsEnabled;
        settings.ConnectWiseAutoTicketCreationForDomainsDkimSignatureDisabled = !level.CwTicketDomainsDkimEnabled;
        settings.ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled = !level.CwTicketGlobalAdminsNoMfaEnabled;
        settings.ConnectWiseAutoTicketCreationForIntuneSettingsDisabled = !level.CwTicketIntuneSettingsEnabled;
    }

    private static async Task ClearDefaultOrganizationServiceLevel(Data.Entity.EnterpriseServerContext db, int exceptId)
    {
        foreach (var former in await db.OrganizationServiceLevels.Where(l => l.IsDefault && l.Id != exceptId).ToListAsync())
            former.IsDefault = false;
        await db.SaveChangesAsync();
    }

    private static OrganizationServiceLevel ToOrganizationServiceLevel(OrganizationServiceLevelsEntity e) => new OrganizationServiceLevel
    {
        Id = e.Id,
        Name = e.Name ?? string.Empty,
        Description = e.Description ?? string.Empty,
        IsDefault = e.IsDefault,
        CwTicketIncidentsEnabled = e.CwTicketIncidentsEnabled,
        CwTicketRecsHighEnabled = e.CwTicketRecsHighEnabled,
        CwTicketRecsMediumEnabled = e.CwTicketRecsMediumEnabled,
        CwTicketRecsLowEnabled = e.CwTicketRecsLowEnabled,
        CwTicketRiskyUsersEnabled = e.CwTicketRiskyUsersEnabled,
        CwTicketRiskySignInsEnabled = e.CwTicketRiskySignInsEnabled,
        CwTicketRiskDetectionsEnabled = e.CwTicketRiskDetectionsEnabled,
        CwTicketAppleCertsEnabled = e.CwTicketAppleCertsEnabled,
        CwTicketAppleVppTokensEnabled = e.CwTicketAppleVppTokensEnabled,
        CwTicketBaselinePolicyEnabled = e.CwTicketBaselinePolicyEnabled,
        CwTicketBaselineUserConsentEnabled = e.CwTicketBaselineUserConsentEnabled,
        CwTicketBaselineStdProtectionEnabled = e.CwTicketBaselineStdProtectionEnabled,
        CwTicketEmailSecurityAlertsEnabled = e.CwTicketEmailSecurityAlertsEnabled,
        CwTicketDomainsDkimEnabled = e.CwTicketDomainsDkimEnabled,
        CwTicketGlobalAdminsNoMfaEnabled = e.CwTicketGlobalAdminsNoMfaEnabled,
        CwSyncContactsEnabled = e.CwSyncContactsEnabled
    };

    private static void CopyOrganizationServiceLevel(OrganizationServiceLevel l, OrganizationServiceLevelsEntity e)
    {
        e.Name = l.Name;
        e.Description = l.Description;
        e.IsDefault = l.IsDefault;
        e.CwTicketIncidentsEnabled = l.CwTicketIncidentsEnabled;
        e.CwTicketRecsHighEnabled = l.CwTicketRecsHighEnabled;
        e.CwTicketRecsMediumEnabled = l.CwTicketRecsMediumEnabled;
        e.CwTicketRecsLowEnabled = l.CwTicketRecsLowEnabled;
        e.CwTicketRiskyUsersEnabled = l.CwTicketRiskyUsersEnabled;
        e.CwTicketRiskySignInsEnabled = l.CwTicketRiskySignInsEnabled;
        e.CwTicketRiskDetectionsEnabled = l.CwTicketRiskDetectionsEnabled;
        e.CwTicketAppleCertsEnabled = l.CwTicketAppleCertsEnabled;
        e.CwTicketAppleVppTokensEnabled = l.CwTicketAppleVppTokensEnabled;
        e.CwTicketBaselinePolicyEnabled = l.CwTicketBaselinePolicyEnabled;
        e.CwTicketBaselineUserConsentEnabled = l.CwTicketBaselineUserConsentEnabled;
        e.CwTicketBaselineStdProtectionEnabled = l.CwTicketBaselineStdProtectionEnabled;
        e.CwTicketEmailSecurityAlertsEnabled = l.CwTicketEmailSecurityAlertsEnabled;
        e.CwTicketDomainsDkimEnabled = l.CwTicketDomainsDkimEnabled;
        e.CwTicketGlobalAdminsNoMfaEnabled = l.CwTicketGlobalAdminsNoMfaEnabled;
        e.CwSyncContactsEnabled = l.CwSyncContactsEnabled;
    }
}
