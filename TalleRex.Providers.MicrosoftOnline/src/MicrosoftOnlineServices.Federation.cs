/*
 * Reads and changes a tenant's Skype for Business Online federation settings and its allowed and
 * blocked domain lists by running PowerShell cmdlets through a SkypeRunspaceHelper. Each public
 * federation method opens its own runspace for the tenant's default domain and disposes it when
 * done. Most of them read the current configuration first, apply only the changes needed, then
 * read the domain lists again to return the new state. The same class part holds provider settings
 * properties that pick between two sets of setting keys, and a constructor that builds the API
 * clients lazily. It also checks that the PowerShell modules are installed and verifies the
 * connection settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Reflection;
using TalleRex.Extensions;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.HostedSolution;
using Aspose.Email;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using Microsoft.Win32;
using TalleRex.Core;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.o365.Api;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnline,
                                            IMicrosoftOnlineServices,
                                            ISharePointOnlineService,
                                            IExchangeOnlineServer,
                                            IAzureService,
                                            ISkypeOnlineService,
                                            IAzureInformationProtectionService
    {
        /// <summary>
        /// Runs Get-CsTenantFederationConfiguration and converts the first returned object into
        /// TenantFederationSettings. ExternalAccessType is not a cmdlet property, so it is derived
        /// from two raw properties. If AllowFederatedUsers is false, the result is OffCompletely.
        /// Otherwise, if the AllowedDomains value's type name ends in ".AllowAllKnownDomains", the
        /// result is OnExceptForBlockingDomains, and any other allow-list type gives
        /// OnOnlyForAllowedDomains. An empty result raises ApplicationException, so every public
        /// caller fails before changing anything.
        /// </summary>
        private static TenantFederationSettings GetFederationSettingsInternal(SkypeRunspaceHelper runspaceHelper)
        {
            var command = new Command("Get-CsTenantFederationConfiguration");
            var res = runspaceHelper.ExecuteShellCommandWithException(command)
                                    .FirstOrDefault();
            if (res != null)
            {
                var federationSettings = res.ConvertTo<TenantFederationSettings>();
                // Example: AllowFederatedUsers true with an AllowedDomains value built by
                // New-CsEdgeAllowList fails the type-name test and maps to
                // OnOnlyForAllowedDomains. The cast unboxes the property value, so a null value
                // throws here.
                federationSettings.ExternalAccessType = !(bool)res.Properties["AllowFederatedUsers"].Value
                    ? FederationExternalAccessType.OffCompletely
                    : res.Properties["AllowedDomains"].TypeNameOfValue.EndsWith(".AllowAllKnownDomains")
                          ? FederationExternalAccessType.OnExceptForBlockingDomains
                          : FederationExternalAccessType.OnOnlyForAllowedDomains;
                return federationSettings;
            }
            throw new ApplicationException("Tenant Federation Settings is undefine");
        }

        /// <summary>
        /// Applies the public-users flag, then the external access mode, comparing each against one
        /// snapshot read before either change. It then reads the settings again and fills Domains
        /// with the blocked entries followed by the allowed entries, since
        /// GetFederationSettingsInternal leaves Domains unset.
        /// </summary>
        public TenantFederationSettings SetFederationSettings(OrganizationO365Settings o365Settings, TenantFederationSettings federationSettings)
        {
            var tenantDomain = o365Settings.TenantDefaultDomain;
            // Each `??` falls back on its own, so the user name and password can come from
            // different pairs when only one tenant admin value is configured.
            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName, MsolTenantAdminPassword ?? PartnerPassword, tenantDomain))
            {
                // This snapshot lets both setters skip cmdlets whose value already matches; it is
                // not refreshed between the two setters.
                var existingSettings = GetFederationSettingsInternal(runspaceHelper);

                SetFederationAllowPublicUsers(federationSettings.AllowPublicUsers, existingSettings, runspaceHelper);

                SetFederationExternalAccessType(federationSettings.ExternalAccessType, existingSettings, runspaceHelper);

                // The set cmdlets' results are not used, so the stored configuration is read back
                // to return what the tenant now holds.
                var updatedSettings = GetFederationSettingsInternal(runspaceHelper);
                updatedSettings.Domains = GetBlockedDomains(runspaceHelper).Select(s => new FederationDomain
                    {
                        Domain = s,
                        Status = DomainStatus.Blocked
                    }).Union(GetAllowedDomains(runspaceHelper).Select(s => new FederationDomain
                        {
                            Domain = s,
                            Status = DomainStatus.Allowed
                        })).ToArray();
                return updatedSettings;
            }
        }

        /// <summary>
        /// Issues cmdlets only when the requested mode differs from the snapshot. The switch has no
        /// default branch, so an unlisted enum value changes nothing.
        /// </summary>
        private static void SetFederationExternalAccessType(FederationExternalAccessType externalAccessType, TenantFederationSettings existingSettings, SkypeRunspaceHelper runspace)
        {
            // Switching to OffCompletely only clears AllowFederatedUsers and leaves the allowed
            // and blocked lists as they were.
            if (existingSettings.ExternalAccessType != externalAccessType)
                switch (externalAccessType)
                {
                    case FederationExternalAccessType.OffCompletely:
                        {
                            var command = new Command("Set-CsTenantFederationConfiguration");
                            command.Parameters.Add("AllowFederatedUsers", false);
                            runspace.ExecuteShellCommandWithException(command);
                        }
                        break;
                    case FederationExternalAccessType.OnExceptForBlockingDomains:
                        {
                            // Replaces the allowed list with an AllowAllKnownDomains object and
                            // then turns federation on. That object's type name is what
                            // GetFederationSettingsInternal tests to report
                            // OnExceptForBlockingDomains.
                            var queryStr = "$x = New-CsEdgeAllowAllKnownDomains" + "\n" +
                                            "Set-CsTenantFederationConfiguration -AllowedDomains $x";

                            runspace.ExecuteScriptWithException(queryStr);
                            var command = new Command("Set-CsTenantFederationConfiguration");
                            command.Parameters.Add("AllowFederatedUsers", true);
                            runspace.ExecuteShellCommandWithException(command);
                        }
                        break;
                    case FederationExternalAccessType.OnOnlyForAllowedDomains:
                        {
                            // Federation is turned on first, then the allowed list is replaced by
                            // an allow list built from $null. Its type no longer ends in
                            // AllowAllKnownDomains, so a later read reports
                            // OnOnlyForAllowedDomains. The mode therefore starts from a freshly
                            // built list rather than the previous one.
                            var command = new Command("Set-CsTenantFederationConfiguration");
                            command.Parameters.Add("AllowFederatedUsers", true);
                            runspace.ExecuteShellCommandWithException(command);

                            var queryStr = "$newAllowList = New-CsEdgeAllowList -AllowedDomain $null" + "\n" +
                                            "Set-CsTenantFederationConfiguration -AllowedDomains $newAllowList";
                            runspace.ExecuteScriptWithException(queryStr);
                        }
                        break;
                }
        }

        /// <summary>
        /// Sends Set-CsTenantFederationConfiguration only when the requested flag differs from the
        /// snapshot, so an unchanged value costs no remote call.
        /// </summary>
        private static void SetFederationAllowPublicUsers(bool allowPublicUsers, TenantFederationSettings existingSettings, SkypeRunspaceHelper runspace)
        {
            if (existingSettings.AllowPublicUsers != allowPublicUsers)
            {
                var command = new Command("Set-CsTenantFederationConfiguration");
                command.Parameters.Add("AllowPublicUsers", allowPublicUsers);
                runspace.ExecuteShellCommandWithException(command);
            }
        }

        public FederationDomain[] GetFederationDomains(OrganizationO365Settings o365Settings)
        {
            var tenantDomain = o365Settings.TenantDefaultDomain;
            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName, MsolTenantAdminPassword ?? PartnerPassword, tenantDomain))
            {
                return GetFederationDomainsInternal(runspaceHelper);
            }
        }

        /// <summary>
        /// Where the domain goes depends on the tenant's current mode. Under
        /// OnExceptForBlockingDomains it is added to the blocked list, and under
        /// OnOnlyForAllowedDomains to the allowed list. Under OffCompletely nothing is written and
        /// the current lists are returned unchanged.
        /// </summary>
        public FederationDomain[] AddFederationDomain(OrganizationO365Settings o365Settings, string domainName)
        {
            var tenantDomain = o365Settings.TenantDefaultDomain;
            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName, MsolTenantAdminPassword ?? PartnerPassword, tenantDomain))
            {
                var externalAccessType = GetFederationSettingsInternal(runspaceHelper).ExternalAccessType;
                switch (externalAccessType)
                {
                    case FederationExternalAccessType.OnExceptForBlockingDomains:
                        AddFederationDomainBlocked(domainName, runspaceHelper);
                        break;
                    case FederationExternalAccessType.OnOnlyForAllowedDomains:
                        AddFederationDomainAllowed(domainName, runspaceHelper);
                        break;
                }
                return GetFederationDomainsInternal(runspaceHelper);
            }
        }

        /// <summary>
        /// The allowed list is rewritten as a whole, not appended to. The current list is read, the
        /// name is added when no entry matches it ignoring case, and the full list is rebuilt.
        /// Re-adding "Example.com" when "example.com" exists therefore runs no cmdlet.
        /// </summary>
        private void AddFederationDomainAllowed(string domainName, SkypeRunspaceHelper runspaceHelper)
        {
            var allowedDomains = GetAllowedDomains(runspaceHelper);
            if (!allowedDomains.Any(d => d.Equals(domainName, StringComparison.InvariantCultureIgnoreCase)))
            {
                allowedDomains.Add(domainName);
                CreateAllowedDomains(allowedDomains, runspaceHelper);
            }
        }

        private static void AddFederationDomainBlocked(string domainName, SkypeRunspaceHelper runspaceHelper)
        {
            // Quotes in the domain are doubled before it is placed in the single-quoted literal.
            // The hashtable form @{Add=$x} adds one entry to the blocked list without rebuilding
            // the other entries.
            var queryStr = "$x = New-CsEdgeDomainPattern -Domain '" + EscapeSingleQuoted(domainName) + "'" + "\n" +
                            "Set-CsTenantFederationConfiguration -BlockedDomains @{Add=$x}";

            runspaceHelper.ExecuteScriptWithException(queryStr);
        }

        /// <summary>
        /// PowerShell escapes a quote inside a single-quoted string by doubling it, so o'x becomes
        /// o''x. A null input returns null, which string concatenation turns into an empty literal.
        /// </summary>
        private static string EscapeSingleQuoted(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Lists blocked domains before allowed ones and tags each with its status. The same domain
        /// name can appear once under each status.
        /// </summary>
        private FederationDomain[] GetFederationDomainsInternal(SkypeRunspaceHelper runspaceHelper)
        {
            return GetBlockedDomains(runspaceHelper).Select(s => new FederationDomain
            {
                Domain = s,
                Status = DomainStatus.Blocked
            })
            .Union(GetAllowedDomains(runspaceHelper)
                .Select(s => new FederationDomain
                {
                    Domain = s,
                    Status = DomainStatus.Allowed
                })).ToArray();
        }

        /// <summary>
        /// Builds one script that defines a variable per domain and passes them all to
        /// New-CsEdgeAllowList. For ["a.com","b.org"], it emits "$d0 = New-CsEdgeDomainPattern
        /// -Domain 'a.com'" and "$d1 = ... 'b.org'", then "-AllowedDomain $d0,$d1", then the Set
        /// line. An empty list produces the $null allow list, which leaves the tenant with no
        /// allowed domains.
        /// </summary>
        private static void CreateAllowedDomains(List<string> domainsList, SkypeRunspaceHelper runspaceHelper)
        {
            var domainList = "";
            var queryStr = "";
            if (domainsList.Any())
            {
                for (int i = 0; i < domainsList.Count; i++)
                {
                    // domainList collects the variable names while queryStr collects their
                    // definitions. Both use the same index, so $d{i} always refers to
                    // domainsList[i].
                    domainList += $"$d{i},";
                    queryStr += $"$d{i} = New-CsEdgeDomainPattern -Domain '{EscapeSingleQuoted(domainsList[i])}'\n";
                }
                // Removes the trailing comma, so "$d0,$d1," becomes "$d0,$d1", which PowerShell
                // reads as an array argument.
                domainList = domainList.TrimEnd(',');
                queryStr += "$newAllowList = New-CsEdgeAllowList -AllowedDomain " + domainList + "\n";
                queryStr += "Set-CsTenantFederationConfiguration -AllowedDomains $newAllowList";
                runspaceHelper.ExecuteScriptWithException(queryStr);
            }
            else
            {
                queryStr += "$newAllowList = New-CsEdgeAllowList -AllowedDomain $null\n";
                queryStr += "Set-CsTenantFederationConfiguration -AllowedDomains $newAllowList";
                runspaceHelper.ExecuteScriptWithException(queryStr);
            }
        }

        /// <summary>
        /// Expands AllowedDomains and then its AllowedDomain entries, keeping each entry's Domain
        /// value and dropping null or empty ones. Any exception returns an empty list instead of
        /// propagating, so callers proceed as if no domains were allowed.
        /// </summary>
        private List<string> GetAllowedDomains(SkypeRunspaceHelper runspaceHelper)
        {
            try
            {
                var queryStr = "Get-CsTenantFederationConfiguration | Select-Object -ExpandProperty AllowedDomains | Select-Object -ExpandProperty AllowedDomain";
                return runspaceHelper.ExecuteScriptWithException(queryStr)
                                      .Select(o => o.Properties["Domain"].Value?.ToString())
                                      .Where(s => !string.IsNullOrEmpty(s))
                                      .ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Unlike the allowed-domain reader, this has no catch, so a failed query propagates to the
        /// public caller.
        /// </summary>
        private List<string> GetBlockedDomains(SkypeRunspaceHelper runspaceHelper)
        {
            const string queryStr = "Get-CsTenantFederationConfiguration | Select-Object -ExpandProperty BlockedDomains";
            return runspaceHelper.ExecuteScriptWithException(queryStr)
                                  .Select(o => o.Properties["Domain"].Value?.ToString())
                                  .Where(s => !string.IsNullOrEmpty(s))
                                  .ToList();
        }

        /// <summary>
        /// Removes one domain from the list that matches its Status, then returns both lists as
        /// read after the change.
        /// </summary>
        public FederationDomain[] RemoveFederationDomain(OrganizationO365Settings o365Settings, FederationDomain domain)
        {
            var tenantDomain = o365Settings.TenantDefaultDomain;
            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName, MsolTenantAdminPassword ?? PartnerPassword, tenantDomain))
            {
                RemoveFederationDomainInternal(domain, runspaceHelper);
                return GetFederationDomainsInternal(runspaceHelper);
            }
        }

        private void RemoveFederationDomainInternal(FederationDomain domain, SkypeRunspaceHelper runspace)
        {
            // Allowed entries have no per-item removal here: the whole list is read, and if it
            // contains the name, the list is rebuilt without it. Blocked entries are removed with
            // @{Remove=$x}. Any other status falls through and changes nothing.
            switch (domain.Status)
            {
                case DomainStatus.Allowed:
                    var allowedDomains = GetAllowedDomains(runspace);
                    if (allowedDomains.Any(d => d.Equals(domain.Domain, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        allowedDomains.Remove(domain.Domain);
                        CreateAllowedDomains(allowedDomains, runspace);
                    }
                    break;
                case DomainStatus.Blocked:
                    var queryStr = "$x = New-CsEdgeDomainPattern -Domain '" + EscapeSingleQuoted(domain.Domain) + "'" + "\n" +
                                    "Set-CsTenantFederationConfiguration -BlockedDomains @{Remove=$x}";

                    runspace.ExecuteScriptWithException(queryStr);
                    break;
            }
        }

        /// <summary>
        /// Unlike the combined setter, this returns the domain lists rather than the settings.
        /// Switching modes can replace the allowed list, so the returned lists show the effect.
        /// </summary>
        public FederationDomain[] SetFederationExternalAccessType(OrganizationO365Settings o365Settings, FederationExternalAccessType accessType)
        {
            var tenantDomain = o365Settings.TenantDefaultDomain;
            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName, MsolTenantAdminPassword ?? PartnerPassword, tenantDomain))
            {
                var existingSettings = GetFederationSettingsInternal(runspaceHelper);

                SetFederationExternalAccessType(accessType, existingSettings, runspaceHelper);

                return GetFederationDomainsInternal(runspaceHelper);
            }
        }

        /// <summary>
        /// Reads the settings only to compare against the requested flag. It returns nothing, so
        /// callers must read the settings again to see the result.
        /// </summary>
        public void SetFederationAllowPublicUsers(OrganizationO365Settings o365Settings, bool allowPublicUsers)
        {
            var tenantDomain = o365Settings.TenantDefaultDomain;
            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName, MsolTenantAdminPassword ?? PartnerPassword, tenantDomain))
            {
                var existingSettings = GetFederationSettingsInternal(runspaceHelper);

                SetFederationAllowPublicUsers(allowPublicUsers, existingSettings, runspaceHelper);
            }
        }

        /// <summary>
        /// Removes the old name and adds the new one within the same list, chosen by status. Any
        /// status other than Allowed goes to the blocked branch. Unlike AddFederationDomain, it
        /// does not consult the access mode. If the old name is absent, the new one is still added.
        /// </summary>
        public FederationDomain[] ChangeFederationDomain(OrganizationO365Settings o365Settings, string domainOld, string domainNew, DomainStatus status)
        {
             var tenantDomain = o365Settings.TenantDefaultDomain;
             using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName, MsolTenantAdminPassword ?? PartnerPassword, tenantDomain))
             {
                 RemoveFederationDomainInternal(new FederationDomain { Domain = domainOld, Status = status}, runspaceHelper);

                 if (status == DomainStatus.Allowed)
                     AddFederationDomainAllowed(domainNew, runspaceHelper);
                 else
                     AddFederationDomainBlocked(domainNew, runspaceHelper);

                 return GetFederationDomainsInternal(runspaceHelper);
             }
        }

        /// <summary>
        /// Parsed on every access, so a change to the setting takes effect at once. bool.Parse
        /// throws unless the value is "true" or "false" in any letter case, and every property
        /// below that checks it inherits that failure.
        /// </summary>
        private bool UsePolicyProperties => bool.Parse(ProviderSettings["MsolUsePolicyProperties"]);

        internal string PrimaryDomainController => ProviderSettings["PrimaryDomainController"];
        private string RootDomain               => ServerSettings.ADRootDomain;
        [Obsolete]
        private string ApiBaseUrl               => ProviderSettings["ApiBaseUrl"];

        /// <summary>
        /// When policy properties are on, this returns null instead of a URL; VerifyServiceSettings
        /// places it into its error message as an empty string.
        /// </summary>
        private string CommunicationApiUrl
        {
            get
            {
                if (UsePolicyProperties)
                    return null;

                return ProviderSettings["CommunicationApiUrl"];
            }
        }

        /// <summary>
        /// This and the properties below follow one rule: the plain setting key is used when
        /// MsolUsePolicyProperties is false, and the Msol or TalleRexApplication key when it is
        /// true.
        /// </summary>
        private string ResourceUrl
        {
            get
            {
                if (!UsePolicyProperties)
                    return ProviderSettings["ResourceUrl"];
                else 
                    return ProviderSettings["MsolResourceUrl"];
            }
        }

        private string MicrosoftLoginUrl
        {
            get
            {
                if(!UsePolicyProperties)
                    return ProviderSettings["MicrosoftLoginUrl"];
                else 
                    return ProviderSettings["MsolMicrosoftLoginUrl"];
            }
        }

        private string DefaultDomain
        {
            get
            {
                if(!UsePolicyProperties)
                    return ProviderSettings["DefaultDomain"];
                else 
                    return ProviderSettings["MsolDefaultDomain"];
            }
        }

        private string ClientId
        {
            get
            {
                if (!UsePolicyProperties)
                    return ProviderSettings["ClientId"];

                return ProviderSettings["TalleRexApplicationClientId"];
            }
        }

        private string ClientSecret
        {
            get
            {
                if (!UsePolicyProperties)
                    return ProviderSettings["ClientSecret"];

                return ProviderSettings["TalleRexApplicationClientSecret"];
            }
        }

        protected string ClientIdNative
        {
            get
            {
                if(!UsePolicyProperties)
                    return ProviderSettings["ClientIdNative"];

                return ProviderSettings["MsolClientIdNative"];
            }
        }

        /// <summary>
        /// With policy properties on, the account id comes from the same CSPartnerId setting that
        /// the CSPartnerId property exposes.
        /// </summary>
        protected string AccountId
        {
            get
            {
                if (!UsePolicyProperties)
                    return ProviderSettings["AccountId"];
                
                return ProviderSettings["CSPartnerId"];
            }
        }

        protected override string PartnerUserName
        {
            get
            {
                if(!UsePolicyProperties)
                    return ProviderSettings["PartnerUserName"];
                return ProviderSettings["MsolPartnerUserName"];
            }
        }

        protected override string PartnerPassword
        {
            get
            {
                if(!UsePolicyProperties)
                    return ProviderSettings["PartnerPassword"];
                return "null";
            }
        }

        /// <summary>
        /// Unlike the partner credentials, these keys do not depend on MsolUsePolicyProperties. A
        /// null value here makes the federation methods fall back to the partner name or password.
        /// </summary>
        protected override string MsolTenantAdminUserName   
        { 
            get { return ProviderSettings["MsolTenantAdminUserName"]; }
        }

        protected override string MsolTenantAdminPassword
        {
            get { return ProviderSettings["MsolTenantAdminPassword"]; }
        }

        protected string CSPartnerId => ProviderSettings["CSPartnerId"];
        protected string TalleRexApplicationClientId => ProviderSettings["TalleRexApplicationClientId"];
        protected string TalleRexApplicationClientSecret => ProviderSettings["TalleRexApplicationClientSecret"];
        protected string TalleRexApplicationDisplayName => ProviderSettings["MsolApplicationDisplayName"];
        protected string ApiAuthRefreshToken => ProviderSettings["ApiAuthRefreshToken"];
        /// <summary>
        /// Read on each access, like UsePolicyProperties, and throws the same way for a value
        /// bool.Parse rejects.
        /// </summary>
        protected bool UseRefreshTokenForApiAuth => bool.Parse(ProviderSettings["UseRefreshTokenForApiAuth"]);
        protected string MsolDirectoryForDocsProtection  => ProviderSettings["MsolDirectoryForDocsProtection"];


        /// <summary>
        /// Each Lazy delays reading ProviderSettings until the client's Value is first used, so
        /// settings supplied after construction are still picked up. The runspace helpers are
        /// created immediately, and the license is loaded last.
        /// </summary>
        public MicrosoftOnlineServices()
        {
            _customersApiClient = new Lazy<CustomersCrestApiClient>(() =>
            {
                var crestEndpoint = new Uri(ApiBaseUrl);
                Uri adEndpoint = new Uri(new Uri(MicrosoftLoginUrl), DefaultDomain);
                return new CustomersCrestApiClient(crestEndpoint, adEndpoint.ToString(), ClientId, ClientSecret, ResourceUrl, AccountId);
            });

            _communicationApiClient = new Lazy<CommunicationApiClient>(() =>
            {
                return new CommunicationApiClient(CommunicationApiUrl, PartnerUserName, PartnerPassword);
            });

            _partnerCenterApiClient = new Lazy<PartnerCenterApiClientAzure>(() =>
                                                              new PartnerCenterApiClientAzure(ClientIdNative,
                                                                                              PartnerUserName,
                                                                                              PartnerPassword,
                                                                                              TalleRexApplicationClientId,
                                                                                              TalleRexApplicationClientSecret,
                                                                                              CSPartnerId,
                                                                                              ApiAuthRefreshToken,
                                                                                              UseRefreshTokenForApiAuth));
                                                                    
            _runspaceHelper = new O365RunspaceHelper();
            _azureRunspaceHelper = new AzureRunspaceHelper();
            PartnerCenterApiClientCustomers = new Lazy<PartnerCenterApiClientCustomers>(() =>
                                                              new PartnerCenterApiClientCustomers(ClientIdNative,
                                                                                        PartnerUserName,
                                                                                        PartnerPassword,
                                                                                        TalleRexApplicationClientId,
                                                                                        TalleRexApplicationClientSecret,
                                                                                        CSPartnerId,
                                                                                        ApiAuthRefreshToken,
                                                                                        UseRefreshTokenForApiAuth));

            PartnerCenterApiClientSubscriptions= new Lazy<PartnerCenterApiClientSubscriptions>(() =>
                                                              new PartnerCenterApiClientSubscriptions(ClientIdNative,
                                                                                        PartnerUserName,
                                                                                        PartnerPassword,
                                                                                        TalleRexApplicationClientId,
                                                                                        TalleRexApplicationClientSecret,
                                                                                        CSPartnerId,
                                                                                        ApiAuthRefreshToken,
                                                                                        UseRefreshTokenForApiAuth));

            PartnerCenterRestApiClientAzurePlan = new Lazy<PartnerCenterRestApiClientAzurePlan>(() =>
                                                              new PartnerCenterRestApiClientAzurePlan(CSPartnerId,
                                                                                        TalleRexApplicationClientId,
                                                                                        TalleRexApplicationClientSecret,
                                                                                        ApiAuthRefreshToken));

            InitialAsposeEmailLicense();
        }

        /// <summary>
        /// Loads the license from an embedded resource in this assembly. A missing resource yields
        /// a null stream and is skipped. Any exception while applying the license is swallowed, so
        /// construction never fails on it.
        /// </summary>
        private static void InitialAsposeEmailLicense()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = "TalleRex.Providers.MicrosoftOnline.Aspose.Email.lic";
            try
            {
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        new License().SetLicense(stream);
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        /// <summary>
        /// Copies the base installer's messages into a new array; this class adds none of its own.
        /// </summary>
        public override string[] Install()
        {
            var result = new List<string>();

            result.AddRange(base.Install());
            return result.ToArray();
        }

        /// <summary>
        /// Reports installed only when the helper confirms all three named modules.
        /// </summary>
        public override bool IsInstalled()
        {
            return _runspaceHelper.AreModulesInstalled(new string[] { "MSOnline", "PartnerCenter", "SkypeOnlineConnector" });
        }

        public override string NotInstalledErrorMessage()
        {
            return "Last versions of these PowerShell modules should be installed: 'MSOnline', 'PartnerCenter', 'SkypeOnlineConnector'";
        }

        /// <summary>
        /// Connects to MSOnline with the last argument set to true, so this check uses the refresh
        /// token regardless of UseRefreshTokenForApiAuth. Any returned warning means failure.
        /// Exceptions are logged and reported as false.
        /// </summary>
        public bool VerifyRefreshToken()
        {
            try
            {
                var runspace = _runspaceHelper.OpenRunspace();
                object[] warnings;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out warnings, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, true);
                runspace.Close();
                return !warnings.Any();
            }
            catch (Exception exception)
            {
                Log.WriteError("VerifyRefreshToken", exception);
                return false;
            }
        }

        /// <summary>
        /// Works in two stages on one result, which starts out successful. Warnings from connecting
        /// or from Get-MsolDomain are added and returned immediately. An exception in the first
        /// stage adds the generic message and then continues to the second stage. The communication
        /// check runs only when refresh-token auth is off.
        /// </summary>
        public IntResult VerifyServiceSettings()
        {
            string errorMessage = "Please check Default domain, ClientId, Client Secret, AccountId values.";
            var result = new IntResult{ IsSuccess = true };
            try
            {
                var runspace = _runspaceHelper.OpenRunspace();
                object[] warnings;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out warnings, 
                    TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                if (warnings.Any())
                {
                    AddErrors(result, warnings);
                    return result;
                }
                    
                var getDomains = new Command("Get-MsolDomain");
                // Listing domains confirms the connection has permissions; connecting alone can
                // succeed without them.
                _runspaceHelper.ExecuteShellCommand(runspace, getDomains, false, out warnings);

                if (warnings.Any())
                {
                    AddErrors(result, warnings);
                    return result;
                }
            }
            catch (Exception e)
            {
                result.AddError(errorMessage, e);
            }
            // When refresh-token auth is on, the communication API check is skipped and the
            // MSOnline result stands alone.
            if (UseRefreshTokenForApiAuth)
                return result;

            // The message names the URL and the user name but not the password.
            errorMessage = "Please check Service Communication Url, Username and Password values. '" + CommunicationApiUrl + "', " + PartnerUserName;
            try
            {
                if (!VerifyCommunicationSettings().IsSuccess)
                    result.AddError(errorMessage, null);
            }
            catch (Exception e)
            {
                result.AddError(errorMessage, e); 
            }

            return result;
        }
    }
}
