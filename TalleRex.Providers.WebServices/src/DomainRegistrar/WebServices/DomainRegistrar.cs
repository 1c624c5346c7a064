// The "DomainRegistrar" service that TalleRex.Server's DomainRegistrarController creates with `new DomainRegistrar()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Xml.Serialization;
using TalleRex.Core.Web;
using TalleRex.Providers.DomainRegistrar;
using TalleRex.Providers.DomainRegistrar.Godaddy;
using TalleRex.Providers.DNS;
using DnsRecordType = TalleRex.Providers.Base.DNS.DnsRecordType;

namespace TalleRex.Providers.DomainRegistrar.WebServices
{
    public class DomainRegistrar : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.DomainRegistrar.IDomainRegistrar DomainRegistrarProvider
        {
            get { return (TalleRex.Providers.DomainRegistrar.IDomainRegistrar)Provider; }
        }

        public void TestSettings(GodaddySettings stgs)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' TestSettings", ProviderSettings.ProviderName);
                DomainRegistrarProvider.TestSettings(stgs);
                TalleRex.Core.Log.WriteEnd("'{0}' TestSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' TestSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public DomainAvailableResult CheckDomain(string domain, bool forTransfer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckDomain", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.CheckDomain(domain, forTransfer);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckDomain", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ValidateContact(Contact contact, string domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ValidateContact", ProviderSettings.ProviderName);
                DomainRegistrarProvider.ValidateContact(contact, domain);
                TalleRex.Core.Log.WriteEnd("'{0}' ValidateContact", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ValidateContact", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ValidatePurchase(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ValidatePurchase", ProviderSettings.ProviderName);
                DomainRegistrarProvider.ValidatePurchase(domain, registrant, autoRenew, periodYears, privacy);
                TalleRex.Core.Log.WriteEnd("'{0}' ValidatePurchase", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ValidatePurchase", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateAllContacts(string shopperId, string domain, Contact registrant)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateAllContacts", ProviderSettings.ProviderName);
                DomainRegistrarProvider.UpdateAllContacts(shopperId, domain, registrant);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateAllContacts", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateAllContacts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteDomain(string shopperId, string domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDomain", ProviderSettings.ProviderName);
                DomainRegistrarProvider.DeleteDomain(shopperId, domain);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateDomain(string shopperId, string domain, Nullable<bool> locked, string[] nameServers, Nullable<bool> renewAuto, string subaccountId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDomain", ProviderSettings.ProviderName);
                DomainRegistrarProvider.UpdateDomain(shopperId, domain, locked, nameServers, renewAuto, subaccountId);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public RegistredDomain GetRegistredDomain(string shopperId, string domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRegistredDomain", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.GetRegistredDomain(shopperId, domain);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRegistredDomain", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRegistredDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string OrderDomainRenewal(string user, string domain, int period)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' OrderDomainRenewal", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.OrderDomainRenewal(user, domain, period);
                TalleRex.Core.Log.WriteEnd("'{0}' OrderDomainRenewal", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' OrderDomainRenewal", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string OrderDomainTransfer(string shopperId, string domain, int period, bool renewAuto, bool privacy, string authInfo, string registratorName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' OrderDomainTransfer", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.OrderDomainTransfer(shopperId, domain, period, renewAuto, privacy, authInfo, registratorName);
                TalleRex.Core.Log.WriteEnd("'{0}' OrderDomainTransfer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' OrderDomainTransfer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteDomainPrivacy(string shopperId, string domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDomainPrivacy", ProviderSettings.ProviderName);
                DomainRegistrarProvider.DeleteDomainPrivacy(shopperId, domain);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDomainPrivacy", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDomainPrivacy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string OrderDomainPrivacy(string shopperId, string domain, string registratorName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' OrderDomainPrivacy", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.OrderDomainPrivacy(shopperId, domain, registratorName);
                TalleRex.Core.Log.WriteEnd("'{0}' OrderDomainPrivacy", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' OrderDomainPrivacy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public DnsRecord[] GetDnsRecords(string shopperId, string domain, Nullable<DnsRecordType> type, string name, Nullable<int> offset, Nullable<int> limit)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDnsRecords", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.GetDnsRecords(shopperId, domain, type, name, offset, limit);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDnsRecords", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDnsRecords", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateDnsRecords(string shopperId, string domain, DnsRecordType type, string name, DnsRecord[] records)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDnsRecords", ProviderSettings.ProviderName);
                DomainRegistrarProvider.UpdateDnsRecords(shopperId, domain, type, name, records);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDnsRecords", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDnsRecords", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateAllDnsRecords(string shopperId, string domain, DnsRecord[] records)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateAllDnsRecords", ProviderSettings.ProviderName);
                DomainRegistrarProvider.UpdateAllDnsRecords(shopperId, domain, records);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateAllDnsRecords", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateAllDnsRecords", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateDnsRecordsByType(string shopperId, string domain, DnsRecordType type, DnsRecord[] records)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDnsRecordsByType", ProviderSettings.ProviderName);
                DomainRegistrarProvider.UpdateDnsRecordsByType(shopperId, domain, type, records);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDnsRecordsByType", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDnsRecordsByType", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateContacts(string shopperId, string domain, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateContacts", ProviderSettings.ProviderName);
                DomainRegistrarProvider.UpdateContacts(shopperId, domain, contactRegistrant, contactAdmin, contactTech, contactBilling);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateContacts", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateContacts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public RegistredDomain[] GetRegistredDomains(string shopperId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRegistredDomains", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.GetRegistredDomains(shopperId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRegistredDomains", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRegistredDomains", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int[] GetAvailablePeriods()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAvailablePeriods", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.GetAvailablePeriods();
                TalleRex.Core.Log.WriteEnd("'{0}' GetAvailablePeriods", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAvailablePeriods", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TopLevelDomain[] GetAvailableTopLevelDomains()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAvailableTopLevelDomains", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.GetAvailableTopLevelDomains();
                TalleRex.Core.Log.WriteEnd("'{0}' GetAvailableTopLevelDomains", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAvailableTopLevelDomains", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public DomainAgreement[] GetAgreements(string domain, bool privacy, bool forTransfer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAgreements", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.GetAgreements(domain, privacy, forTransfer);
                TalleRex.Core.Log.WriteEnd("'{0}' GetAgreements", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAgreements", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string CreateShopper(Shopper shopper, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateShopper", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.CreateShopper(shopper, password);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateShopper", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateShopper", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateShopper(string shopperId, Shopper shopper)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateShopper", ProviderSettings.ProviderName);
                DomainRegistrarProvider.UpdateShopper(shopperId, shopper);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateShopper", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateShopper", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string RegisterDomain(string shopperId, string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RegisterDomain", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.RegisterDomain(shopperId, domain, registrant, autoRenew, periodYears, privacy);
                TalleRex.Core.Log.WriteEnd("'{0}' RegisterDomain", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RegisterDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetDefaultNameServers()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDefaultNameServers", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.GetDefaultNameServers();
                TalleRex.Core.Log.WriteEnd("'{0}' GetDefaultNameServers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDefaultNameServers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] Suggest(string shopperId, string query, string country, string city, string[] tlds, Nullable<int> count)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Suggest", ProviderSettings.ProviderName);
                var result = DomainRegistrarProvider.Suggest(shopperId, query, country, city, tlds, count);
                TalleRex.Core.Log.WriteEnd("'{0}' Suggest", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Suggest", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
