/*
 * Implements the domain-registrar provider by reading its configuration from ProviderSettings and
 * forwarding each operation to a GodaddyService. Most operations build a fresh Settings object and
 * a new GodaddyService on every call, so no state is kept between calls and a configuration change
 * takes effect on the next call. Arguments pass through unchanged, and the service's results or
 * exceptions reach the caller directly. GetAvailablePeriods and IsInstalled answer without
 * building a service or reading settings. GetDefaultNameServers also builds no service, but it
 * does read ProviderSettings through the Settings property.
 */
using TalleRex.Providers.DNS;
using System;


namespace TalleRex.Providers.DomainRegistrar.Godaddy
{
    public class Godaddy : HostingServiceProviderBase, IDomainRegistrar
    {
        /// <summary>
        /// Builds a new GodaddySettings on every read, so each access reads ProviderSettings again
        /// and two reads give two separate objects. The ApiSecret value comes from the key named
        /// ApiSecretPassword, not ApiSecret.
        /// </summary>
        public GodaddySettings Settings
        {
            get
            {
                GodaddySettings settings = new GodaddySettings();

                settings.ApiUrl = ProviderSettings["ApiUrl"];
                settings.ApiKey = ProviderSettings["ApiKey"];
                settings.ApiSecret = ProviderSettings["ApiSecretPassword"];

                // An empty or missing NameServers entry falls back to the two fixed host names.
                // Otherwise the value is split on semicolons: "a;b" gives two entries, and "a;b;"
                // gives a third, empty entry.
                settings.NameServers = string.IsNullOrEmpty(ProviderSettings["NameServers"]) ? new[] { "ns01.ote.domaincontrol.com", "ns02.ote.domaincontrol.com" } : ProviderSettings["NameServers"].Split(';');

                return settings;
            }
        }

        /// <summary>
        /// Tests the settings passed in, not the stored ones, by running one availability check
        /// against a fixed domain. Success is simply the absence of an exception; any failure from
        /// the service propagates to the caller.
        /// </summary>
        public void TestSettings(GodaddySettings settings)
        {
            GodaddyService service = new GodaddyService(settings);
            
            // Passes true as the last flag, where CheckDomain passes false.
            service.CheckDomain("google.com", false, true);
        }


        #region Domains

        /// <summary>
        /// Uses the stored settings and always passes false as the service's last flag.
        /// </summary>
        public DomainAvailableResult CheckDomain(string domain, bool forTransfer)
        {
            GodaddyService service = new GodaddyService(Settings);
            return service.CheckDomain(domain, forTransfer, false);
        }

        public void ValidateContact(Contact contact, string domain)
        {
            GodaddyService service = new GodaddyService(Settings);
            
            service.ValidateContact(contact, domain);
        }

        public void ValidatePurchase(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
        {
            GodaddyService service = new GodaddyService(Settings);
            
            service.ValidatePurchase(domain, registrant, autoRenew, periodYears, privacy);
        }

        public string CreateShopper(Shopper shopper, string password)
        {
            GodaddyService service = new GodaddyService(Settings);

            return service.CreateShopper(shopper, password);
        }

        public void UpdateShopper(string shopperId, Shopper shopper)
        {
            GodaddyService service = new GodaddyService(Settings);

            service.UpdateShopper(shopperId, shopper);
        }

        /// <summary>
        /// A fixed range of one to ten years, returned without contacting the API.
        /// </summary>
        public int[] GetAvailablePeriods()
        {
            return new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        }

        public TopLevelDomain[] GetAvailableTopLevelDomains()
        {
            GodaddyService service = new GodaddyService(Settings);
            return service.GetAvailableTopLevelDomains();
        }

        public DomainAgreement[] GetAgreements(string domain, bool privacy, bool forTransfer)
        {
            GodaddyService service = new GodaddyService(Settings);

            return service.GetAgreements(domain, privacy, forTransfer);
        }

        public void UpdateContacts(string shopperId, string domain, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling)
        {
            GodaddyService service = new GodaddyService(Settings);

            service.UpdateContacts(shopperId, domain, contactRegistrant, contactAdmin, contactTech, contactBilling);
        }

        public void UpdateAllContacts(string shopperId, string domain, Contact registrant)
        {
            GodaddyService service = new GodaddyService(Settings);

            service.UpdateAllContacts(shopperId, domain, registrant);
        }

        public void DeleteDomain(string shopperId, string domain)
        {
            GodaddyService service = new GodaddyService(Settings);

            // The service method is named DeleteDoamin; this wrapper keeps the DeleteDomain name
            // for callers.
            service.DeleteDoamin(shopperId, domain);
        }

        /// <summary>
        /// Null for locked or renewAuto is handed to the service as is, together with the
        /// name-server array and subaccountId.
        /// </summary>
        public void UpdateDomain(string shopperId, string domain, bool? locked, string[] nameServers, bool? renewAuto, string subaccountId)
        {
            GodaddyService service = new GodaddyService(Settings);

            service.UpdateDomain(shopperId, domain, locked, nameServers, renewAuto, subaccountId);
        }

        public RegistredDomain[] GetRegistredDomains(string shopperId)
        {
            GodaddyService service = new GodaddyService(Settings);

            return service.GetRegistredDomains(shopperId);
        }

        /// <summary>
        /// The single-domain lookup goes through the service's DomainInfo call.
        /// </summary>
        public RegistredDomain GetRegistredDomain(string shopperId, string domain)
        {
            GodaddyService service = new GodaddyService(Settings);

            return service.DomainInfo(shopperId, domain);
        }

        public string RegisterDomain(string shopperId, string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
        {
            GodaddyService service = new GodaddyService(Settings);
           
            return service.RegisterDomain(shopperId, domain, registrant, autoRenew, periodYears, privacy);
        }

        public string OrderDomainPrivacy(string shopperId, string domain, string registratorName)
        {
            GodaddyService service = new GodaddyService(Settings);

            return service.OrderDomainPrivacy(shopperId, domain, registratorName);
        }

        public void DeleteDomainPrivacy(string shopperId, string domain)
        {
            GodaddyService service = new GodaddyService(Settings);

            service.DeleteDomainPrivacy(shopperId, domain);
        }

        /// <summary>
        /// The first argument is forwarded in the position where the other order methods pass a
        /// shopper id.
        /// </summary>
        public string OrderDomainRenewal(string user, string domain, int period)
        {
            GodaddyService service = new GodaddyService(Settings);

            return service.OrderDomainRenewal(user, domain, period);
        }

        public string OrderDomainTransfer(string shopperId, string domain, int period, bool renewAuto, bool privacy, string authInfo, string registratorName)
        {
            GodaddyService service = new GodaddyService(Settings);

            return service.OrderDomainTransfer(shopperId, domain, period, renewAuto, privacy, authInfo, registratorName);
        }

        public DnsRecord[] GetDnsRecords(string shopperId, string domain, DnsRecordType? type, string name, int? offset, int? limit)
        {
            GodaddyService service = new GodaddyService(Settings);

            return service.GetDnsRecords(shopperId, domain, type, name, offset, limit);
        }

        public void UpdateDnsRecords(string shopperId, string domain, DnsRecordType type, string name, DnsRecord[] records)
        {
            GodaddyService service = new GodaddyService(Settings);

            service.UpdateDnsRecords(shopperId, domain, type, name, records);
        }

        public void UpdateAllDnsRecords(string shopperId, string domain, DnsRecord[] records)
        {
            GodaddyService service = new GodaddyService(Settings);

            service.UpdateAllDnsRecords(shopperId, domain, records);
        }


        public void UpdateDnsRecordsByType(string shopperId, string domain, DnsRecordType type, DnsRecord[] records)
        {
            GodaddyService service = new GodaddyService(Settings);

            service.UpdateDnsRecordsByType(shopperId, domain, type, records);
        }



        /// <summary>
        /// Returns the same fallback-or-split array as the Settings property, so it gives the two
        /// fixed hosts when NameServers is unset.
        /// </summary>
        public string[] GetDefaultNameServers()
        {
            return this.Settings.NameServers;
        }

        #endregion


        /// <summary>
        /// tlds and count may be null; both are forwarded without checks.
        /// </summary>
        public string[] Suggest(string shopperId, string query, string country, string city, string[] tlds, int? count)
        {
            GodaddyService service = new GodaddyService(Settings);

            return service.Suggest(shopperId, query, country, city, tlds, count);
        }

        /// <summary>
        /// Reports installed unconditionally; no settings or connectivity check is made here.
        /// </summary>
        public override bool IsInstalled()
        {
            return true;
        }
    }
}
