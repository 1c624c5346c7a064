/*
 * Implements the domain registrar contract by forwarding each operation to a GodaddyService built
 * from per-owner registrar settings. The constructor picks whose settings apply: a fixed user for
 * package id 0, otherwise the package owner. The Settings property then chooses the production or
 * test group of URL, key, secret and name servers on every read. Each operation builds a fresh
 * service from those settings and returns its result unchanged, so no connection or cache is kept
 * between calls. Only TestSettings, GetAvailablePeriods and GetDefaultNameServers differ from this
 * pattern.
 */
using System;
using TalleRex.Providers.Base.DomainRegistrar;
using TalleRex.Providers.Base.DomainRegistrar.Godaddy;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.DomainRegistrar.ApiClient
{
    public class Godaddy : IDomainRegistrar
    {
        #region Properties
        /// <summary>
        /// Fixed at construction; decides whether Settings reads the production or the test keys.
        /// </summary>
        private readonly DomainRegistrarEnv _environment;
        /// <summary>
        /// Registrar policy settings of the chosen user; Settings indexes into them by key.
        /// </summary>
        private readonly UserSettings _userSettings;

        /// <summary>
        /// Builds a new GodaddySettings object on each read, so later changes to the underlying
        /// user settings are seen without rebuilding this class. Each field uses the production key
        /// when the environment is Prod and the test key otherwise. When the name-server setting is
        /// null or empty, both environments fall back to the same built-in two-entry list. The
        /// string is split on semicolons, so "a;b" gives ["a","b"], and a trailing semicolon adds
        /// an empty entry.
        /// </summary>
        public GodaddySettings Settings
        {
            get
            {
                return new GodaddySettings
                {
                    ApiUrl = _environment == DomainRegistrarEnv.Prod
                            ? _userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_PROD]
                            : _userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_TEST],
                    ApiKey = _environment == DomainRegistrarEnv.Prod
                            ? _userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_PROD]
                            : _userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_TEST],
                    ApiSecret = _environment == DomainRegistrarEnv.Prod
                            ? _userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_PROD]
                            : _userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_TEST],
                    NameServers = _environment == DomainRegistrarEnv.Prod
                            ? (string.IsNullOrEmpty(_userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_NAMESERVERS_PROD]) ? "ns01.ote.domaincontrol.com;ns02.ote.domaincontrol.com" : _userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_NAMESERVERS_PROD])
                            .Split(';')
                            : (string.IsNullOrEmpty(_userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_NAMESERVERS_TEST]) ? "ns01.ote.domaincontrol.com;ns02.ote.domaincontrol.com" : _userSettings[UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY_NAMESERVERS_TEST])
                            .Split(';')
                };
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Settings come from user id 1 when packageId is 0; otherwise they come from the owner of
        /// that package. The package lookup must return a package, because its UserId is read
        /// directly and a null result would throw here rather than later.
        /// </summary>
        public Godaddy(DomainRegistrarEnv environment, IUserController userController, IPackageController packageController, int packageId)
        {
            _environment = environment;
            if (packageId == 0)
            {
                _userSettings = userController.GetUserSettings(1, UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY);
            }
            else
            {
                PackageInfo package = packageController.GetPackage(packageId);
                _userSettings = userController.GetUserSettings(package.UserId, UserSettings.DEVICE_DOMAIN_REGISTRAR_POLICY);
            }
        }
        #endregion
        #region DomainRegistrar Members

        /// <summary>
        /// Uses the settings passed in rather than the stored ones, so candidate values can be
        /// tried before they are saved. It runs a check on a fixed public domain and discards the
        /// result.
        /// </summary>
        public void TestSettings(GodaddySettings settings)
        {
            GodaddyService godaddy = new GodaddyService(settings);
            godaddy.CheckDomain("google.com", false, true);
        }

        /// <summary>
        /// The third argument is fixed to false here, while TestSettings passes true for the same
        /// position.
        /// </summary>
        public DomainAvailableResult CheckDomain(string domain, bool forTransfer)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.CheckDomain(domain, forTransfer, false);
        }

        /// <summary>
        /// Nothing is returned, so any outcome of the validation reaches the caller only through
        /// the service call itself.
        /// </summary>
        public void ValidateContact(Contact contact, string domain)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.ValidateContact(contact, domain);
        }

        public void ValidatePurchase(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.ValidatePurchase(domain, registrant, autoRenew, periodYears, privacy);
        }

        /// <summary>
        /// Returns the identifier string produced by the service for the new shopper. Other methods
        /// take that identifier as shopperId.
        /// </summary>
        public string CreateShopper(Shopper shopper, string password)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.CreateShopper(shopper, password);
        }

        public void UpdateShopper(string shopperId, Shopper shopper)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.UpdateShopper(shopperId, shopper);
        }

        /// <summary>
        /// A fixed range of one to ten years, built locally without contacting the service.
        /// </summary>
        public int[] GetAvailablePeriods()
        {
            return new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        }

        public TopLevelDomain[] GetAvailableTopLevelDomains()
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.GetAvailableTopLevelDomains();
        }

        public DomainAgreement[] GetAgreements(string domain, bool privacy, bool forTransfer)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.GetAgreements(domain, privacy, forTransfer);
        }

        /// <summary>
        /// Each role gets its own contact. UpdateAllContacts below passes one registrant instead.
        /// </summary>
        public void UpdateContacts(string shopperId, string domain, Contact contactRegistrant,
            Contact contactAdmin, Contact contactTech, Contact contactBilling)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.UpdateContacts(shopperId, domain, contactRegistrant, contactAdmin, contactTech, contactBilling);
        }

        public void UpdateAllContacts(string shopperId, string domain, Contact registrant)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.UpdateAllContacts(shopperId, domain, registrant);
        }

        public void DeleteDomain(string shopperId, string domain)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.DeleteDomain(shopperId, domain);
        }

        /// <summary>
        /// The nullable flags and subaccountId are passed through unchanged, so the service decides
        /// what null means for each one.
        /// </summary>
        public void UpdateDomain(string shopperId, string domain, bool? locked, string[] nameServers, bool? renewAuto, string subaccountId)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.UpdateDomain(shopperId, domain, locked, nameServers, renewAuto, subaccountId);
        }

        /// <summary>
        /// Forwards to GetRegisteredDomains; the spelling differs between the interface name and
        /// the service name.
        /// </summary>
        public RegistredDomain[] GetRegistredDomains(string shopperId)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.GetRegisteredDomains(shopperId);
        }

        /// <summary>
        /// Maps to the service's DomainInfo call for a single domain.
        /// </summary>
        public RegistredDomain GetRegistredDomain(string shopperId, string domain)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.DomainInfo(shopperId, domain);
        }

        /// <summary>
        /// Returns the string result of the registration call as produced by the service.
        /// </summary>
        public string RegisterDomain(string shopperId, string domain, Contact registrant,
            bool autoRenew, int periodYears, bool privacy)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.RegisterDomain(shopperId, domain, registrant, autoRenew, periodYears, privacy);
        }

        public string OrderDomainPrivacy(string shopperId, string domain, string registratorName)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.OrderDomainPrivacy(shopperId, domain, registratorName);
        }

        public void DeleteDomainPrivacy(string shopperId, string domain)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.DeleteDomainPrivacy(shopperId, domain);
        }

        /// <summary>
        /// The first parameter is called user here but sits in the shopperId position used by the
        /// other calls.
        /// </summary>
        public string OrderDomainRenewal(string user, string domain, int period)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.OrderDomainRenewal(user, domain, period);
        }

        /// <summary>
        /// authInfo and registratorName are forwarded as given; this class does not check them.
        /// </summary>
        public string OrderDomainTransfer(string shopperId, string domain, int period, bool renewAuto,
            bool privacy, string authInfo, string registratorName)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.OrderDomainTransfer(shopperId, domain, period, renewAuto, privacy, authInfo, registratorName);
        }

        /// <summary>
        /// type, name, offset and limit are all optional and forwarded as given, so filtering and
        /// paging follow the service's rules.
        /// </summary>
        public DnsRecord[] GetDnsRecords(string shopperId, string domain, DnsRecordType? type, string name, int? offset, int? limit)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.GetDnsRecords(shopperId, domain, type, name, offset, limit);
        }

        /// <summary>
        /// Targets the records of one type and one name. UpdateDnsRecordsByType narrows by type
        /// only, and UpdateAllDnsRecords applies to the whole domain.
        /// </summary>
        public void UpdateDnsRecords(string shopperId, string domain, DnsRecordType type, string name, DnsRecord[] records)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.UpdateDnsRecords(shopperId, domain, type, name, records);
        }

        public void UpdateAllDnsRecords(string shopperId, string domain, DnsRecord[] records)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.UpdateAllDnsRecords(shopperId, domain, records);
        }

        public void UpdateDnsRecordsByType(string shopperId, string domain, DnsRecordType type, DnsRecord[] records)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            godaddy.UpdateDnsRecordsByType(shopperId, domain, type, records);
        }

        /// <summary>
        /// Reads the name servers from the current Settings, including the built-in fallback when
        /// none is configured; no service call is made.
        /// </summary>
        public string[] GetDefaultNameServers()
        {
            return Settings.NameServers;
        }

        /// <summary>
        /// count is optional and forwarded as given, so the service decides how many suggestions to
        /// return when it is null.
        /// </summary>
        public string[] Suggest(string shopperId, string query, string country, string city, string[] tlds, int? count)
        {
            GodaddyService godaddy = new GodaddyService(Settings);

            return godaddy.Suggest(shopperId, query, country, city, tlds, count);
        }

        #endregion
    }
}
