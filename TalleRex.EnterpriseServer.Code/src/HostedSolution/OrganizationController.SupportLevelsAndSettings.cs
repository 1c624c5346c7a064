using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationAzureSecuritySettings = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationAzureSecuritySettings;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using ExchangeAccountsPasswordChangeRequest = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPasswordChangeRequest;
using PasswordResetState = TalleRex.EnterpriseServer.Base.Users.PasswordResetState;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using ServiceLevel = TalleRex.EnterpriseServer.Base.HostedSolution.ServiceLevel;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// The second half of the organization members: security groups, service levels, locations, e-mail signatures,
/// archives, organization settings and the account lookups that the data provider answers.
/// </summary>
public partial class OrganizationController
{
    #region Support service levels

    public int AddSupportServiceLevel(ServiceLevel serviceLevel)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        var levelId = _dataProvider.AddSupportServiceLevel(serviceLevel.LevelName, serviceLevel.LevelDescription, serviceLevel.Color ?? "FFFFFF");
        if (levelId > 0 && serviceLevel.LicenseOffers?.Length > 0)
            _dataProvider.SetSupportServiceLevelLicenseOffers(levelId, serviceLevel.LicenseOffers);
        return levelId;
    }

    public ResultObject DeleteSupportServiceLevel(int levelId)
    {
        var result = new ResultObject { IsSuccess = true };
        // A level still assigned to accounts stays: the data provider reports its usage first.
        if (_dataProvider.CheckServiceLevelUsage(levelId))
        {
            result.AddError("SERVICE_LEVEL_IN_USE");
            return result;
        }

        try
        {
            _dataProvider.DeleteSupportServiceLevel(levelId);
        }
        catch (Exception ex)
        {
            result.AddError("DELETE_SERVICE_LEVEL", ex);
        }
        return result;
    }

    public void UpdateSupportServiceLevel(ServiceLevel serviceLevel)
    {
        if (_securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive) < 0)
            return;

        _dataProvider.UpdateSupportServiceLevel(serviceLevel.LevelId, serviceLevel.LevelName, serviceLevel.LevelDescription, serviceLevel.Color ?? "FFFFFF",
            serviceLevel.ConnectWiseContactTypeName, serviceLevel.ConnectWiseContactsSyncDisabled, serviceLevel.EnforceLicenseAssignment);
        _dataProvider.SetSupportServiceLevelLicenseOffers(serviceLevel.LevelId, serviceLevel.LicenseOffers);
    }

    public ServiceLevel[] GetSupportServiceLevels()
    {
        return ObjectUtils.CreateListFromDataReader<ServiceLevel>(_dataProvider.GetSupportServiceLevels()).ToArray();
    }

    /// <summary>
    /// The level with the licence offers it requires, each also as a "offer|upgrade|..." group of the offer and the
    /// offers that supersede it (its offer references, as the offers report lists them).
    /// </summary>
    public ServiceLevel GetSupportServiceLevel(int levelID)
    {
        var level = ObjectUtils.FillObjectFromDataReader<ServiceLevel>(_dataProvider.GetSupportServiceLevel(levelID));
        if (level == null)
            return null;
        var offers = new List<string>();
        using (var reader = _dataProvider.GetSupportServiceLevelLicenseOffers(levelID))
            while (reader.Read())
                offers.Add((string)reader["OfferId"]);
        level.LicenseOffers = offers.ToArray();
        level.LicenseOffersWithUpgrades = offers.Select(offer => string.Join("|", new[] { offer }
            .Concat(_microsoftOnlineServicesController.Value.GetOfferReferences(offer).Select(r => r.OfferId)))).ToArray();
        return level;
    }

    /// <summary>
    /// The licence offers the level requires (when it enforces licence assignment) that the member holds neither
    /// itself nor as one of its upgrades, with their display names.
    /// </summary>
    public ServiceLevelMissingLicense[] GetUserServiceLevelMissingLicenses(int itemId, int accountId, int levelId)
    {
        var level = GetSupportServiceLevel(levelId);
        if (level == null || !level.EnforceLicenseAssignment)
            return Array.Empty<ServiceLevelMissingLicense>();
        var held = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId, false).Select(l => l.OfferId);
        var missing = ServiceLevelLicenseCheck.FindMissing(level.LicenseOffersWithUpgrades, held);
        string Name(string offerId) => _microsoftOnlineServicesController.Value.GetO365Offer(offerId)?.DisplayName ?? offerId;
        foreach (var license in missing)
        {
            license.DisplayName = Name(license.OfferId);
            license.UpgradeDisplayNames = license.UpgradeOfferIds.Select(Name).ToArray();
        }
        return missing.ToArray();
    }

    /// <summary>
    /// The level of the user's LevelId among the given levels; with a package context, only when the package holds
    /// the "ServiceLevel.&lt;name&gt;" quota with a non-zero value (as the portal shows it).
    /// </summary>
    public ServiceLevel GetUserServiceLevel(OrganizationUser user, ServiceLevel[] serviceLevels, PackageContext cntx)
    {
        var serviceLevel = serviceLevels?.FirstOrDefault(l => l.LevelId == user.LevelId);
        if (serviceLevel == null || string.IsNullOrEmpty(serviceLevel.LevelName))
            return null;

        if (cntx != null)
        {
            var quotaName = "ServiceLevel." + serviceLevel.LevelName;
            if (!cntx.Quotas.ContainsKey(quotaName) || cntx.Quotas[quotaName].QuotaAllocatedValue == 0)
                return null;
        }
        return serviceLevel;
    }

    #endregion

    #region Organization settings kept as XML

    public OrganizationAzureSecuritySettings GetOrganizationAzureSecuritySettings(int itemId)
    {
        return GetOrganizationSettings<OrganizationAzureSecuritySettings>(itemId, OrganizationSettings.AzureSecuritySettings);
    }

    public int UpdateOrganizationAzureSecuritySettings(int itemId, OrganizationAzureSecuritySettings settings)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        _dataProvider.UpdateOrganizationSettings(itemId, OrganizationSettings.AzureSecuritySettings, ObjectUtils.Serialize(settings));
        return 0;
    }

    /// <summary>
    /// The stored settings with the global do-not-rewrite URLs of the system-wide Exchange Online security policy
    /// first (IsGlobal), then the organization's own.
    /// </summary>
    public EsOrganizationMicrosoft365SecuritySettingsModel GetOrganizationMicrosoft365SecuritySettings(int itemId)
    {
        var settings = GetOrganizationSettings<OrganizationMicrosoft365SecuritySettings>(itemId, OrganizationSettings.Microsoft365SecuritySettings)
            ?? new OrganizationMicrosoft365SecuritySettings();
        var globalUrls = _userController.Value.GetGlobalExchangeOnlineSecurityPolicyInternal()?.SafeLinksDoNotRewriteUrls ?? new List<string>();

        return new EsOrganizationMicrosoft365SecuritySettingsModel
        {
            SendUnifiedAuditLogReportEnabled = settings.SendUnifiedAuditLogReportEnabled,
            SendUnifiedAuditLogReportEmailAddressToNotify = settings.SendUnifiedAuditLogReportEmailAddressToNotify,
            SafeLinksEnabled = settings.SafeLinksEnabled,
            SafeLinksDomains = settings.SafeLinksDomains,
            SafeLinksDoNotRewriteUrls = globalUrls.Select(u => new EsSafeLinksDoNotRewriteUrlsModel { Url = u, IsGlobal = true })
                .Concat((settings.SafeLinksDoNotRewriteUrls ?? new List<string>()).Select(u => new EsSafeLinksDoNotRewriteUrlsModel { Url = u, IsGlobal = false }))
                .ToList(),
            SpamFilteringEnabled = settings.SpamFilteringEnabled,
            SpamFilteringOverrideGlobalPolicy = settings.SpamFilteringOverrideGlobalPolicy,
            SpamFilteringAntiMalwarePolicy = settings.SpamFilteringAntiMalwarePolicy,
            SpamFilteringAntiPhishPolicy = settings.SpamFilteringAntiPhishPolicy,
            SpamFilteringAntiSpamPolicy = settings.SpamFilteringAntiSpamPolicy,
            SendGlobalQuarantineReportEnabled = settings.SendGlobalQuarantineReportEnabled,
            SendGlobalQuarantineReportEmailAddressToNotify = settings.SendGlobalQuarantineReportEmailAddressToNotify,
            StandardProtectionEnabled = settings.StandardProtectionEnabled,
            StandardProtectionTargetedUsersToProtect = settings.StandardProtectionTargetedUsersToProtect,
            StandardProtectionTargetedDomainsToProtect = settings.StandardProtectionTargetedDomainsToProtect,
            StandardProtectionExcludedSenders = settings.StandardProtectionExcludedSenders,
            StandardProtectionExcludedDomains = settings.StandardProtectionExcludedDomains
        };
    }

    /// <summary>Stores the settings; only the organization's own do-not-rewrite URLs are kept (the global ones stay global).</summary>
    public int UpdateOrganizationMicrosoft365SecuritySettings(int itemId, EsOrganizationMicrosoft365SecuritySettingsModel settings)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        var stored = new OrganizationMicrosoft365SecuritySettings
        {
            SendUnifiedAuditLogReportEnabled = settings.SendUnifiedAuditLogReportEnabled,
            SendUnifiedAuditLogReportEmailAddressToNotify = settings.SendUnifiedAuditLogReportEmailAddressToNotify,
            SafeLinksEnabled = settings.SafeLinksEnabled,
            SafeLinksDomains = settings.SafeLinksDomains,
            SafeLinksDoNotRewriteUrls = settings.SafeLinksDoNotRewriteUrls?.Where(u => !u.IsGlobal).Select(u => u.Url).ToList(),
            SpamFilteringEnabled = settings.SpamFilteringEnabled,
            SpamFilteringOverrideGlobalPolicy = settings.SpamFilteringOverrideGlobalPolicy,
            SpamFilteringAntiMalwarePolicy = settings.SpamFilteringAntiMalwarePolicy,
            SpamFilteringAntiPhishPolicy = settings.SpamFilteringAntiPhishPolicy,
            SpamFilteringAntiSpamPolicy = settings.SpamFilteringAntiSpamPolicy,
            SendGlobalQuarantineReportEnabled = settings.SendGlobalQuarantineReportEnabled,
            SendGlobalQuarantineReportEmailAddressToNotify = settings.SendGlobalQuarantineReportEmailAddressToNotify,
            StandardProtectionEnabled = settings.StandardProtectionEnabled,
            StandardProtectionTargetedUsersToProtect = settings.StandardProtectionTargetedUsersToProtect,
            StandardProtectionTargetedDomainsToProtect = settings.StandardProtectionTargetedDomainsToProtect,
            StandardProtectionExcludedSenders = settings.StandardProtectionExcludedSenders,
            StandardProtectionExcludedDomains = settings.StandardProtectionExcludedDomains
        };
        _dataProvider.UpdateOrganizationSettings(itemId, OrganizationSettings.Microsoft365SecuritySettings, ObjectUtils.Serialize(stored));
        return 0;
    }

    public UserlessKeySetting GetWindowsAgentUserlessKey(int itemId)
    {
        return GetOrganizationSettings<UserlessKeySetting>(itemId, OrganizationSettings.WindowsAgentUserlessKey);
    }

    public void SetWindowsAgentUserlessKey(int itemId, UserlessKeySetting settings)
    {
        _dataProvider.UpdateOrganizationSettings(itemId, OrganizationSettings.WindowsAgentUserlessKey, ObjectUtils.Serialize(settings));
    }

    public WindowsAgentIntuneDeploySettings GetWindowsAgentIntuneDeploySettings(int orgItemId)
    {
        return GetOrganizationSettings<WindowsAgentIntuneDeploySettings>(orgItemId, OrganizationSettings.WindowsAgentIntuneDeploySettings);
    }

    public void SetWindowsAgentIntuneDeploySettings(int orgItemId, WindowsAgentIntuneDeploySettings settings)
    {
        _dataProvider.UpdateOrganizationSettings(orgItemId, OrganizationSettings.WindowsAgentIntuneDeploySettings, ObjectUtils.Serialize(settings));
    }

    public void UpdateOrganizationEmailDisclaimerSettings(int itemId, ExchangeDisclaimerSettings settings)
    {
        _dataProvider.UpdateOrganizationSettings(itemId, OrganizationSettings.EmailDisclaimerSettings, ObjectUtils.Serialize(settings));
    }

    public ExchangeDisclaimerSettings GetOrganizationEmailDisclaimerSettings(int itemId)
    {
        return GetOrganizationSettings<ExchangeDisclaimerSettings>(itemId, OrganizationSettings.EmailDisclaimerSettings) ?? new ExchangeDisclaimerSettings();
    }

    #endregion

    #region Password reset states and password change requests

    public void AddAccountPasswordResetState(PasswordResetState passwordResetState)
    {
        _dataProvider.AddOrUpdateAccountPasswordResetState(passwordResetState);
    }

    public void RemoveAccountPasswordResetState(int accountId, bool isPasswordReseted)
    {
        _dataProvider.RemoveAccountPasswordResetState(accountId, isPasswordReseted);
    }

    public bool IsExistsAccountPasswordResetState(int accountId)
    {
        return _dataProvider.IsExistsAccountPasswordResetState(accountId);
    }

    public List<ExchangeAccountsPasswordChangeRequest> GetAllExchangeAccountsPasswordChangeRequests()
    {
        return ObjectUtils.CreateListFromDataSet<ExchangeAccountsPasswordChangeRequest>(_dataProvider.GetExchangeAccountsPasswordChangeRequests());
    }

    public void AddExchangeAccountPasswordChangeRequest(int itemId, int accountId, string password)
    {
        _dataProvider.AddExchangeAccountsPasswordChangeRequest(itemId, accountId, password);
    }

    public void DeleteExchangeAccountPasswordChangeRequest(int itemId, int accountId)
    {
        _dataProvider.DeleteExchangeAccountsPasswordChangeRequest(itemId, accountId);
    }

    #endregion

    #region Organizations

    // Organizations are service items: the package controller makes them from the items (and their properties) the
    // data set holds, as for GetAllOrganizationsForActor.

    public Organization[] GetAllOrganizations()
    {
        return _packageController.Value.CreateServiceItemsList(_dataProvider.GetAllOrganizations(), 0).OfType<Organization>().ToArray();
    }

    public Organization[] GetAllOrganizationsByUserId(int userId)
    {
        return _packageController.Value.CreateServiceItemsList(_dataProvider.GetAllOrganizationsByUserId(userId), 0).OfType<Organization>().ToArray();
    }

    public DataSet GetOrganizationObjectsByDomain(int itemId, string domainName)
    {
        return _dataProvider.GetOrganizationObjectsByDomain(itemId, domainName);
    }

    #endregion
}
