/*
 * Exposes HTTP POST endpoints for Microsoft online services work on an organization: Intune
 * Autopatch device groups and Autopilot profiles, sensitivity labels, Office 365 customer and
 * profile setup, tenant domains and their DNS, eDiscovery searches, identity risk reports and app
 * registration reports. Nearly every action is a one-line hand-off to
 * `_microsoftOnlineServicesController`. The one DNS record lookup goes to
 * `_office365DomainsController` instead. Each endpoint carries either `Access` attributes naming a
 * permission and role access type, or an `UnrestrictedAccess` label. A few endpoints also check
 * `_securityContext` before delegating.
 */
using TalleRex.Base.Access;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels;
using TalleRex.Providers.Base.ResultObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        [HttpPost]
        [Access(PeerPerm.Intune, RoleAccessType.Add)]
        public async Task EnableAutopatchDevicesGroup([OrgItemId] int orgItemId, int templateId)
        {
            // Awaits the call, so the request finishes only after the group is enabled, and any
            // exception the call throws reaches the caller.
            await _microsoftOnlineServicesController.EnableAutopatchDevicesGroup(orgItemId, templateId);
        }

        [HttpPost]
        [Access(PeerPerm.Intune, RoleAccessType.Add)]
        public async Task DisableAutopatchDevicesGroup([OrgItemId] int orgItemId, int templateId)
        {
            // Takes the same org item and template id as the enable call, so the two can be paired
            // for the same template.
            await _microsoftOnlineServicesController.DisableAutopatchDevicesGroup(orgItemId, templateId);
        }
        [HttpPost]
        [Access(PeerPerm.Intune, RoleAccessType.Add)]
        public async Task RenameDevicesGroup([OrgItemId] int orgItemId, string oldGroupName, string newGroupName, string templateName)
        {
            // The group is found by its old name and the template is given by name, unlike the
            // enable and disable actions, which use a template id.
            await _microsoftOnlineServicesController.RenameDevicesGroup(orgItemId, oldGroupName, newGroupName, templateName);
        }

        [HttpPost]
        [Access(PeerPerm.Intune, RoleAccessType.Read)]
        [AiExposed]
        public IntuneWindowsAutopilotProfile[] GetWindowsAutopilotProfiles([OrgItemId] int orgItemId, bool includeAssignments)
        {
            // `includeAssignments` is passed through as given; whether assignment data comes back
            // depends on the delegate.
            return _microsoftOnlineServicesController.GetWindowsAutopilotProfiles(orgItemId, includeAssignments);
        }

        [HttpPost]
        [Access(PeerPerm.SensitivityLabels, RoleAccessType.Read)]
        [AiExposed]
        public TenantSensitivityLabel[] GetTenantSensitivityLabels([OrgItemId] int itemId)
        {
            // The parameter is named `itemId` here but carries the same `[OrgItemId]` marker as
            // `orgItemId` in the Intune actions.
            return _microsoftOnlineServicesController.GetTenantSensitivityLabels(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.SensitivityLabels, RoleAccessType.Add)]
        public SensitivityLabelDeploymentResult DeployDefaultSensitivityLabels(
            [OrgItemId] int itemId,
            SensitivityLabelDefinition[] labels,
            string policyName)
        {
            // The label definitions and policy name are passed through as sent; per-label outcomes
            // come back in the returned deployment result.
            return _microsoftOnlineServicesController.DeployDefaultSensitivityLabels(itemId, labels, policyName);
        }

        [HttpPost]
        [Access(PeerPerm.SensitivityLabels, RoleAccessType.Read)]
        [AiExposed]
        public SensitivityLabelComplianceStatus CheckSensitivityLabelCompliance(
            [OrgItemId] int itemId,
            string[] expectedLabelNames)
        {
            // `expectedLabelNames` is passed through unchanged, and the delegate's compliance
            // status is returned as is.
            return _microsoftOnlineServicesController.CheckSensitivityLabelCompliance(itemId, expectedLabelNames);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Add)]
        public BoolResult O365CustomerExist([OrgItemId] int itemId, System.Guid tenantId)
        {
            // Although it only checks for an existing customer, this endpoint needs the Office365
            // Add right, matching the create call it usually comes before.
            return _microsoftOnlineServicesController.O365CustomerExist(itemId, tenantId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Add)]
        public O365CustomerCreateResult O365CreateCustomer([OrgItemId] int itemId, O365CreateCustomer customerProfile)
        {
            // Returns the delegate's create result directly; nothing here inspects it or retries.
            return _microsoftOnlineServicesController.O365CreateCustomer(itemId, customerProfile);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Add)]
        public void CreateCustomerPostProcessing(string emailForSendCustomerAgreement, [OrgItemId] int orgItemId, string portalAddress,
            [UserId] int userId)
        {
            // Returns nothing, so the caller gets no sign of success beyond the request
            // completing. The argument order differs from the endpoint's own: the agreement email
            // comes first and the org item id second.
            _microsoftOnlineServicesController.CreateCustomerPostProcessing(emailForSendCustomerAgreement, orgItemId, portalAddress, userId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Add)]
        public void SendPartnerInvitationLetter( [OrgItemId] int itemId)
        {
            // Void like the post-processing call; nothing about the sent letter is returned.
            _microsoftOnlineServicesController.SendPartnerInvitationLetter(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Add)]
        public ResultObject O365UpdateProfile([OrgItemId] int itemId, System.Guid tenantId, O365Profile profile)
        {
            // The tenant id is passed alongside the org item id, so the delegate receives both.
            return _microsoftOnlineServicesController.O365UpdateProfile(itemId, tenantId, profile);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        public ProfileResult O365GetProfileByTenantId([OrgItemId] int itemId, System.Guid tenantId)
        {
            // Needs only Office365 Read, the lowest right among the profile endpoints here.
            return _microsoftOnlineServicesController.O365GetProfileByTenantId(itemId, tenantId);
        }

        [HttpPost]
        [Access(PeerPerm.OrgDomains, RoleAccessType.Renew)]
        public O365DomainInfoResult AddO365Domain([OrgItemId] int itemId, int domainId)
        {
            // Adding a domain needs the OrgDomains Renew right, not Add, so roles are checked
            // against Renew for this action.
            return _microsoftOnlineServicesController.AddO365Domain(itemId, domainId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Add)]
        public ResultObject ChangeO365DomainType([OrgItemId] int itemId, int domainId, MosDomainTypes type)
        {
            // The new type is passed as a `MosDomainTypes` value and applied by the delegate; the
            // result object reports the outcome.
            return _microsoftOnlineServicesController.ChangeO365DomainType(itemId, domainId, type);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Add)]
        [AiExposed]
        public O365DomainInfo GetO365Domain([OrgItemId] int itemId, int domainId)
        {
            // Although this is a read, it carries the Office365 Add right rather than Read.
            return _microsoftOnlineServicesController.GetO365Domain(itemId, domainId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Add, AccountTypes = PeerPermContext.Tenant)]
        [AiExposed]
        public List<O365DomainInfo> GetO365AllTenantDomainsByTenantId(string tenantId)
        {
            // This is the only domain lookup here keyed by a tenant id string with no
            // `[OrgItemId]` parameter. Its `Access` attribute adds `AccountTypes =
            // PeerPermContext.Tenant`.
            return _microsoftOnlineServicesController.GetO365AllTenantDomainsByTenantId(tenantId);
        }

        [HttpPost]
        [UnrestrictedAccess("O365 Domains - GetO365DefaultDomain")]
        [AiExposed]
        public O365DomainInfo GetO365DefaultDomain([OrgItemId] int itemId)
        {
            // Marked `UnrestrictedAccess` with a label string in place of a permission, as are the
            // two DNS reads below.
            return _microsoftOnlineServicesController.GetO365DefaultDomain(itemId);
        }

        [HttpPost]
        [UnrestrictedAccess("O365 Domains - GetO365DomainDnsRecords")]
        [AiExposed]
        public List<DnsRecord> GetO365DomainDnsRecords([OrgItemId] int itemId, int domainId)
        {
            // Returns the DNS records the delegate gives for the domain; this method does no
            // filtering.
            return _microsoftOnlineServicesController.GetO365DomainDnsRecords(itemId, domainId);
        }

        [HttpPost]
        [UnrestrictedAccess("O365 Domains - GetO365DomainVerificationDns")]
        [AiExposed]
        public O365DomainVerificationDns GetO365DomainVerificationDns([OrgItemId] int itemId, int domainId)
        {
            // Returns only the verification DNS data, separate from the full record list above.
            return _microsoftOnlineServicesController.GetO365DomainVerificationDns(itemId, domainId);
        }

        [HttpPost]
        [Access(PeerPerm.OrgDomains, RoleAccessType.Add)]
        public ResultObject VerifyO365Domain([OrgItemId] int itemId, int domainId)
        {
            return _microsoftOnlineServicesController.VerifyO365Domain(itemId, domainId);
        }

        [AiExposed("Microsoft 365 — Lists the objects that still depend on a domain (domainId) in the organization (itemId). Use this to find what blocks a domain removal before attempting it.")]
        [HttpPost]
        [UnrestrictedAccess("O365 Domains - GetO365DomainDependencies")]
        public IList<O365DomainDependencyInfo> GetO365DomainDependencies([OrgItemId] int itemId, int domainId)
        {
            // The `AiExposed` text advises calling this before `RemoveO365Domain`, to find what
            // blocks a removal.
            return _microsoftOnlineServicesController.GetO365DomainDependencies(itemId, domainId);
        }

        [HttpPost]
        [Access(PeerPerm.OrgDomains, RoleAccessType.Delete)]
        public ResultObject RemoveO365Domain([OrgItemId] int itemId, int domainId)
        {
            // Removal needs the OrgDomains Delete right; it does not call the dependency lookup
            // first, so checking dependencies is up to the caller.
            return _microsoftOnlineServicesController.RemoveO365Domain(itemId, domainId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Add)]
        public ResultObject SyncOrgDomainsWithO365Domains([OrgItemId] int itemId)
        {
            // Takes only the org item; which domains are synced is decided by the delegate.
            return _microsoftOnlineServicesController.SyncOrgDomainsWithO365Domains(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.ExchangeMailboxes, RoleAccessType.Add)]
        [AiExposed]
        public int IsO365Domain([OrgItemId] int itemId, int domainId)
        {
            // Returns the delegate's `int` unchanged rather than a bool; this endpoint does not
            // interpret its values.
            return _microsoftOnlineServicesController.IsO365Domain(itemId, domainId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Users, RoleAccessType.Read)]
        [AiExposed]
        public bool IsAccountUseO365Domain([OrgItemId] int itemId, string userPrincipalName)
        {
            // Checks by user principal name, not account id, so no `_securityContext` account
            // check runs here.
            return _microsoftOnlineServicesController.IsAccountUseO365Domain(itemId, userPrincipalName);
        }

        [HttpPost]
        [Access(PeerPerm.OrgDomains, RoleAccessType.Add)]
        public ResultObject AutoVerifyO365Domain([OrgItemId] int itemId, int domainId)
        {
            // Uses the same OrgDomains Add right as manual verification above.
            return _microsoftOnlineServicesController.AutoVerifyO365Domain(itemId, domainId);
        }

        [HttpPost]
        // Admin Portal
        [Access(PeerPerm.AdminPortal, RoleAccessType.Read)]
        // Org Domains
        [Access(PeerPerm.OrgDomains, RoleAccessType.Read)]
        // User Accounts
        [Access(PeerPerm.UserAccounts, RoleAccessType.Read)]
        [AiExposed]
        public DnsRecord GetOffice365DomainDnsRecord(string domain, DnsRecordType dnsRecordType)
        {
            // Delegates to `_office365DomainsController` and is keyed by a domain name and record
            // type with no org item, so nothing here ties the domain to the caller's organization.
            return _office365DomainsController.GetDnsRecord(domain, dnsRecordType);
        }

        [HttpPost]
        [Access(PeerPerm.ExchangeMailboxes, RoleAccessType.Read)]
        [Access(PeerPerm.ExchangeArchiving, RoleAccessType.Read)]
        [AiExposed]
        public bool IsEDiscoverySearchInProgress(int accountId)
        {
            // The `&&` short-circuits: the search status is queried only when
            // `HasAccessToExchangeAccount` is true. Otherwise `false` comes back, which looks the
            // same as "no search running".
            return _securityContext.HasAccessToExchangeAccount(accountId)
                && _microsoftOnlineServicesController.IsEDiscoverySearchInProgress(accountId);
        }

        [HttpPost]
        [Access(PeerPerm.ExchangeMailboxes, RoleAccessType.Add)]
        [Access(PeerPerm.ExchangeArchiving, RoleAccessType.Add)]
        public int StartEDiscoverySearch(
            [PackageId(false)] int packageId,
            [OrgItemId] int itemId,
            int accountId,
            int[] archiveIds,
            PstSearchFilters filters,
            string sendReportTo,
            int createdBy
        )
        {
            // The account must belong to the org item given, so that the org item check cannot be
            // passed with one organization while an account from another is searched.
            if (!_securityContext.AccountBelongsToOrganization(accountId, itemId))
            {
                // Thrown before any delegate call, so no search is created for a rejected account.
                throw new System.UnauthorizedAccessException("Access to the account is denied.");
            }
            // The creator sent to the delegate is the signed-in user's id from
            // `_securityContext.User`, not a value from the request body.
            return _microsoftOnlineServicesController.StartEDiscoverySearch(packageId, itemId, accountId, archiveIds, filters, sendReportTo, _securityContext.User.UserId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        [AiExposed]
        public List<RiskyUserModel> GetRiskyUsers([OrgItemId] int itemId)
        {
            // Passes a constant `false` as the last argument, so every call through this endpoint
            // uses the same value.
            return _microsoftOnlineServicesController.GetRiskyUsers(itemId, false);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        [AiExposed]
        public List<RiskDetection> GetRiskDetections([OrgItemId] int itemId, int? startWithinLastXDays)
        {
            // `startWithinLastXDays` is nullable and is forwarded unchanged, null included; a
            // value such as 7 is passed on as 7 without range checks here.
            return _microsoftOnlineServicesController.GetRiskDetections(itemId, startWithinLastXDays, false);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        [AiExposed]
        public List<RiskySignIn> GetRiskySignIns([OrgItemId] int itemId, int? startWithinLastXDays,
            RiskySignInRiskState[] riskStates)
        {
            // `riskStates` is forwarded as given, including null or an empty array, together with
            // the same constant `false` used by the other risk reads.
            return _microsoftOnlineServicesController.GetRiskySignIns(itemId, startWithinLastXDays, riskStates, false);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        [AiExposed]
        public List<RiskDetection> GetRiskDetectionsForUser([OrgItemId] int itemId, int accountId)
        {
            // Same membership check as in `StartEDiscoverySearch`: a per-user risk query is
            // allowed only when the account belongs to the org item.
            if (!_securityContext.AccountBelongsToOrganization(accountId, itemId))
            {
                throw new System.UnauthorizedAccessException("Access to the account is denied.");
            }
            // Unlike the tenant-wide risk reads, this call passes no constant `false` flag.
            return _microsoftOnlineServicesController.GetRiskDetectionsForUser(itemId, accountId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        [AiExposed]
        public ApplicationExpiration[] GetTenantApplicationExpirations([OrgItemId] int itemId)
        {
            // The app endpoints below all need Office365 Read and return the delegate's array
            // unchanged for the org item.
            return _microsoftOnlineServicesController.GetTenantApplicationExpirations(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        [AiExposed]
        public ConsentedAppReportItem[] GetTenantConsentedApps([OrgItemId] int itemId)
        {
            // Lists consented apps; the audit view of the same apps comes from
            // `GetTenantConsentedAppsAudit`.
            return _microsoftOnlineServicesController.GetTenantConsentedApps(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        [AiExposed]
        public AppRegistrationHygieneItem[] GetTenantAppRegistrationHygiene([OrgItemId] int itemId)
        {
            // Returns the delegate's hygiene items as is; this method does no scoring or sorting.
            return _microsoftOnlineServicesController.GetTenantAppRegistrationHygiene(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        [AiExposed]
        public AppConsentAuditItem[] GetTenantConsentedAppsAudit([OrgItemId] int itemId)
        {
            // Returns audit items, a separate type from the plain consented-app report above.
            return _microsoftOnlineServicesController.GetTenantConsentedAppsAudit(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Read)]
        [AiExposed]
        public AppSignInActivityItem[] GetTenantServicePrincipalSignInActivities([OrgItemId] int itemId)
        {
            // Service principal sign-in activity is returned as is; the delegate decides the time
            // window.
            return _microsoftOnlineServicesController.GetTenantServicePrincipalSignInActivities(itemId);
        }
    }
}
