/*
 * Exposes domain-registrar operations as authenticated HTTP POST actions. Almost every action
 * forwards its arguments unchanged to the injected IDomainRegistrarController and returns whatever
 * that call returns. GetEcProductId and GetAllEcProducts instead read from
 * DomainRegistrarDataProvider. TestStoredSettings first asks the user controller for stored
 * registrar values, merges them into the incoming settings, and only then tests them. The class
 * keeps no state beyond the three injected services, so it enforces no call order between actions;
 * any sequencing is left to callers and the inner controller.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.DomainRegistrar;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.DomainRegistrar;
using TalleRex.Providers.Base.DomainRegistrar.Godaddy;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// Every action requires an authenticated caller. The route template takes the class name minus its
/// Controller suffix, so CheckDomain is reached at esDomainRegistrar/CheckDomain. Each action also
/// carries an Access attribute pairing USER with either Read or Execute, except ServiceExists,
/// which uses UnrestrictedAccess.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esDomainRegistrarController(
    IDomainRegistrarController domainRegistrarController,
    DomainRegistrarDataProvider domainRegistrarDataProvider,
    IUserController userController)
    : ControllerBase
{
    /// <summary>
    /// The primary-constructor parameters are copied into readonly fields so that no action can
    /// reassign an injected service.
    /// </summary>
    private readonly IDomainRegistrarController _domainRegistrarController = domainRegistrarController;
    /// <summary>
    /// Used only by GetEcProductId and GetAllEcProducts; every other action goes through the
    /// registrar controller.
    /// </summary>
    private readonly DomainRegistrarDataProvider _domainRegistrarDataProvider = domainRegistrarDataProvider;
    /// <summary>
    /// Used only by TestStoredSettings to read stored registrar policy values.
    /// </summary>
    private readonly IUserController _userController = userController;


    /// <summary>
    /// Tests the settings exactly as the caller sent them, with no stored values merged in. It
    /// needs only Read access, while TestStoredSettings needs Execute.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    public void TestSettings(DomainRegistrarEnv env, GodaddySettings settings)
    {
        _domainRegistrarController.TestSettings(env, settings);
    }

    /// <summary>
    /// Each flag set to true makes the stored value replace the matching key or secret the caller
    /// sent. A flag left false keeps the caller's value.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void TestStoredSettings(
        [UserId] int userId,
        DomainRegistrarEnv env,
        GodaddySettings settings,
        bool useExistingApiKey,
        bool useExistingApiSecret)
    {
        // Reads the user's registrar policy settings group. Every lookup below uses ?. on the
        // result, so a missing group makes each lookup yield null instead of throwing.
        var userSettings = _userController.GetUserSettingsNotInherited(userId,
            UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY);
        // Any env value other than Prod selects the TEST entries, not just an explicit Test value.
        var isProd = env == DomainRegistrarEnv.Prod;

        // ApiUrl is overwritten whatever the flags say, so a URL sent by the caller never reaches
        // the test. With no stored group the URL becomes null, because unlike key and secret it
        // has no ?? fallback.
        settings.ApiUrl = userSettings?[isProd
            ? UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_PROD
            : UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_TEST];

        // Example: env Test, useExistingApiKey true and useExistingApiSecret false give the stored
        // TEST URL, the stored TEST key and the secret from the request. If the stored group is
        // missing, the key falls back to an empty string.
        if (useExistingApiKey)
            settings.ApiKey = userSettings?[
                                  isProd
                                      ? UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_PROD
                                      : UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_TEST]
                              ?? string.Empty;

        // Same pattern as the key: the PROD or TEST secret is chosen by isProd, and an empty
        // string is used when nothing is stored.
        if (useExistingApiSecret)
            settings.ApiSecret = userSettings?[
                                     isProd
                                         ? UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_PROD
                                         : UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_TEST]
                                 ?? string.Empty;

        // Runs the same test as TestSettings, but on the merged settings object.
        _domainRegistrarController.TestSettings(env, settings);
    }

    /// <summary>
    /// Check domain availability and base price.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public DomainAvailableResult CheckDomain([PackageId(false)] int packageId, string domain, bool forTransfer)
    {
        // forTransfer is passed straight through, so the availability and price come back for
        // either a new registration or a transfer, as the inner controller decides.
        return _domainRegistrarController.CheckDomain(packageId, domain, forTransfer);
    }

    /// <summary>
    /// Validate registrant contact.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public void ValidateContactByPackageId([PackageId(false)] int packageId, string domain)
    {
        _domainRegistrarController.ValidateContactByPackageId(packageId, domain);
    }

    /// <summary>
    /// Validate domain purchase (after CheckDomain call).
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public void ValidateDomainPurchase([PackageId(false)] int packageId, string domain, bool forTranfer,
        string authCode)
    {
        // Model binding takes the client field name from the parameter, so callers must send
        // forTranfer as spelled. Renaming it changes the request contract, even though the
        // argument is passed by position.
        _domainRegistrarController.ValidateDomainPurchase(packageId, domain, forTranfer, authCode);
    }

    /// <summary>
    /// Create shopper information.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void CreateOrUpdateShopper([PackageId(false)] int packageId, string password)
    {
        // The password is forwarded as received; this action neither stores nor inspects it.
        _domainRegistrarController.CreateOrUpdateShopper(packageId, password);
    }

    /// <summary>
    /// Get information about registered domain name.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public DomainRegistrarDomain GetRegistredDomain([PackageId(false)] int packageId, int id)
    {
        // Looks a domain up by its registrar-record id, alongside the package id.
        return _domainRegistrarController.GetRegistredDomain(packageId, id);
    }

    /// <summary>
    /// Get information about registered domain name by name.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public DomainRegistrarDomain GetRegistredDomainByName([PackageId(false)] int packageId, string name)
    {
        // Same lookup as GetRegistredDomain, but keyed by domain name.
        return _domainRegistrarController.GetRegistredDomainByName(packageId, name);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public int? GetRegistredDomainIdByCynedexDomainId(int id)
    {
        // This action takes no package id, only the id passed in. Its nullable return lets the
        // inner call report that no matching registrar record exists.
        return _domainRegistrarController.GetRegistredDomainIdByCynedexDomainId(id);
    }

    /// <summary>
    /// Update Godaddy shopper info.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void UpdateShopperInfo([PackageId(false)] int packageId)
    {
        // Returns nothing, so success is signalled only by the absence of an exception.
        _domainRegistrarController.UpdateShopperInfo(packageId);
    }

    /// <summary>
    /// Check shopper info.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    public bool ShopperExists([PackageId(false)] int packageId)
    {
        return _domainRegistrarController.ShopperExists(packageId);
    }

    /// <summary>
    /// Returns service is enabled (has provider)
    /// </summary>
    [HttpPost]
    [UnrestrictedAccess("Secured by PackageId and returns only enabled")]
    public bool ServiceExists([PackageId(false)] int packageId)
    {
        // The only action without an Access role check; the package id is its sole input.
        return _domainRegistrarController.ServiceExists(packageId);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public DomainRegistrarDomain[] GetRegistredDomains([PackageId(false)] int packageId)
    {
        // Returns the package's domains as an array straight from the inner controller.
        return _domainRegistrarController.GetRegistredDomains(packageId);
    }

    /// <summary>
    /// Register the domain in registrar.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void RegisterDomain([PackageId(false)] int packageId, string domain, bool autoRenew, int periodYears,
        bool privacy,
        Contact contact,
        bool enableLocalDns,
        int subscriptionId)
    {
        // All eight arguments are passed in declaration order with no checks here. Domain,
        // periodYears and contact reach the inner controller exactly as bound.
        _domainRegistrarController.RegisterDomain(packageId,
            domain,
            autoRenew,
            periodYears,
            privacy,
            contact,
            enableLocalDns,
            subscriptionId);
    }

    /// <summary>
    /// Order registered domain privacy.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void OrderPrivacy([PackageId(false)] int packageId, int domainid)
    {
        // The parameter is spelled domainid in lowercase, so clients bind it under that name,
        // unlike domainId in the DNS actions.
        _domainRegistrarController.OrderPrivacy(packageId, domainid);
    }

    /// <summary>
    /// Disable registered domain privacy.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void DeletePrivacy([PackageId(false)] int packageId, int domainid)
    {
        _domainRegistrarController.DeletePrivacy(packageId, domainid);
    }

    /// <summary>
    /// Order registered domain renewal.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void OrderRenewal([PackageId(false)] int packageId, int domainid, int period)
    {
        // period is forwarded without any range check in this action.
        _domainRegistrarController.OrderRenewal(packageId, domainid, period);
    }

    /// <summary>
    /// Returns the registration periods the inner controller offers for the package.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public int[] GetAvailablePeriods([PackageId(false)] int packageId)
    {
        return _domainRegistrarController.GetAvailablePeriods(packageId);
    }

    /// <summary>
    /// Order registered domain transfer.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void OrderDomainTransfer([PackageId(false)] int packageId,
        string domain,
        int period,
        bool renewAuto,
        bool privacy,
        string authInfo,
        int subscriptionId)
    {
        // The transfer code arrives as authInfo here but as authCode in ValidateDomainPurchase, so
        // clients must use a different field name for each action.
        _domainRegistrarController.OrderDomainTransfer(packageId, domain, period, renewAuto, privacy, authInfo,
            subscriptionId);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public TopLevelDomain[] GetAvailableTopLevelDomains(
        [PackageId(false)] int packageId)
    {
        // Takes only the package id; any filtering of the list happens in the inner call.
        return _domainRegistrarController.GetAvailableTopLevelDomains(packageId);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public DomainAgreement[] GetAgreements([PackageId(false)] int packageId, string domain, bool privacy,
        bool forTransfer)
    {
        // privacy and forTransfer are forwarded, so the agreements returned depend on both flags
        // as well as the domain.
        return _domainRegistrarController.GetAgreements(packageId, domain, privacy, forTransfer);
    }

    /// <summary>
    /// Lock or unlock registered domain.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void UpdateDomainLocked([PackageId(false)] int packageId, int domainid, bool locked)
    {
        // locked carries the target state directly, so one action both locks and unlocks.
        _domainRegistrarController.UpdateDomainLocked(packageId, domainid, locked);
    }

    /// <summary>
    /// Enable or disable automatic renewal of registered domain.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void UpdateDomainRenewAuto([PackageId(false)] int packageId, int domainid, bool renewAuto)
    {
        // renewAuto is the target state, whether true or false.
        _domainRegistrarController.UpdateDomainRenewAuto(packageId, domainid, renewAuto);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public DnsRecord[] GetDnsRecords([PackageId(false)] int packageId, int domainId, DnsRecordType? type, string? name,
        int? offset, int? limit)
    {
        // type, name, offset and limit are all nullable and forwarded as null when the client
        // omits them, so defaults for filtering and paging come from the inner call.
        return
            _domainRegistrarController.GetDnsRecords(
                packageId, domainId, type, name, offset, limit);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void CreateRegistrarDnsRecord([PackageId(false)] int packageId, int domainId, DnsRecord record)
    {
        // The record is created under the given domainId for the package, as bound from the
        // request.
        _domainRegistrarController.CreateRegistrarDnsRecord(packageId, domainId, record);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void UpdateRegistrarDnsRecord([PackageId(false)] int packageId, int domainId, string id, DnsRecord record)
    {
        // The record to change is named by its string id, and record supplies the new contents.
        _domainRegistrarController.UpdateRegistrarDnsRecord(packageId, domainId, id, record);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void UpdateNameServers(int cynedexDomainId, string[] nameServers)
    {
        // Keyed by the id passed in and given no package id, unlike the record actions around it.
        _domainRegistrarController.UpdateNameServers(cynedexDomainId, nameServers);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void DeleteRegistrarDnsRecord([PackageId(false)] int packageId, int domainId, string id)
    {
        // Removes the record named by its string id within the given domain.
        _domainRegistrarController.DeleteRegistrarDnsRecord(packageId, domainId, id);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void RefreshDomainDnsRecords([PackageId(false)] int packageId, int domainId)
    {
        // Takes only the package and domain ids; which records get refreshed is decided by the
        // inner call.
        _domainRegistrarController.RefreshDomainDnsRecords(packageId, domainId);
    }

    /// <summary>
    /// Delete only CYNEDEX DB item.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void DeleteDomainByName([PackageId(false)] int packageId, string name)
    {
        // Matches by name within the package rather than by numeric id.
        _domainRegistrarController.DeleteDomainByName(packageId, name);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void UpdateDomainContacts(int cynedexDomainId,
        Contact contactRegistrant,
        Contact contactAdmin,
        Contact contactTech,
        Contact contactBilling)
    {
        // The four contacts are forwarded in the same positions they were received: registrant,
        // admin, tech, then billing.
        _domainRegistrarController.UpdateDomainContacts(cynedexDomainId, contactRegistrant, contactAdmin, contactTech,
            contactBilling);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId)
    {
        // Takes only the id passed in and returns RegistredDomain rather than the
        // DomainRegistrarDomain type the package-scoped lookups return.
        return _domainRegistrarController.GetRegistredDomainDirectly(cynedexDomainId);
    }

    /// <summary>
    /// Check whether domain exists
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    public bool DomainExists(string domain)
    {
        // Takes only the domain name, with no package id.
        return _domainRegistrarController.DomainExists(domain);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains)
    {
        // Takes only the array of policy entries, with no package or user id; any scoping is
        // applied by the inner controller.
        _domainRegistrarController.SetPolicyTopLevelDomains(domains);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public List<PolicyTopLevelDoman> GetPolicyTopLevelDomains()
    {
        // Returns a List, unlike the array-returning actions nearby.
        return _domainRegistrarController.GetPolicyTopLevelDomains();
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    public bool AnyEcProduct([PackageId(false)] int packageId)
    {
        // Reports as a single bool whether the package has any such product.
        return _domainRegistrarController.AnyEcProduct(packageId);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public List<PolicyTopLevelDoman> GetEcProductTopLevelDomains([PackageId(false)] int packageId, int? planId)
    {
        // planId is nullable and forwarded as received, so the inner call decides what a missing
        // plan means.
        return _domainRegistrarController.GetEcProductTopLevelDomains(packageId, planId);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public int GetEcProductId([PackageId(false)] int packageId, long topLevelDomainFlag)
    {
        // Reads straight from the data provider, bypassing the registrar controller that the
        // neighbouring actions use.
        return _domainRegistrarDataProvider.GetEcProductId(packageId, topLevelDomainFlag);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public List<TopLevelDomainProductInfo> GetAllEcProducts()
    {
        // Takes no package id and reads the full list from the data provider.
        return _domainRegistrarDataProvider.GetAllEcProducts();
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    public DomainPrice[] Suggest([PackageId(false)] int packageId, string query, int? count)
    {
        // count is nullable and forwarded unchanged, so the inner call chooses how many
        // suggestions to return when it is omitted.
        return _domainRegistrarController.Suggest(packageId, query, count);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public DomainPrice GetDomainPrice([PackageId(false)] int packageId, string domain)
    {
        // Always passes null as the third argument, so clients have no way to supply that value
        // through this action.
        return _domainRegistrarController.GetDomainPrice(packageId, domain, null);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Execute)]
    public void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords)
    {
        // Both flags are forwarded as received; copyNsRecords is passed even when local is false.
        _domainRegistrarController.SetLocalDns(cynedexDomainId, local, copyNsRecords);
    }

    [HttpPost]
    [Access(PeerPerm.USER,
        PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public int GetQuotaIdByName(string quotaName)
    {
        // Forwards the name as received; this action does no lookup of its own.
        return _domainRegistrarController.GetQuotaIdByName(quotaName);
    }
}
