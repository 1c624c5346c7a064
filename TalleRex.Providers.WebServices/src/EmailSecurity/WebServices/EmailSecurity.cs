// The "EmailSecurity" service that TalleRex.Server's EmailSecurityController creates with `new EmailSecurity()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Xml.Serialization;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.EmailSecurity;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.Providers.EmailSecurity.WebServices
{
    public class EmailSecurity : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.EmailSecurity.IEmailSecurity EmailSecurityProvider
        {
            get { return (TalleRex.Providers.EmailSecurity.IEmailSecurity)Provider; }
        }

        public EmailSecurityResult AddDomain(string domain, string password, string email, string[] destinations)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddDomain", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.AddDomain(domain, password, email, destinations);
                TalleRex.Core.Log.WriteEnd("'{0}' AddDomain", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult DeleteDomain(string domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDomain", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.DeleteDomain(domain);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDomain", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult AddEmail(string name, string domain, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddEmail", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.AddEmail(name, domain, password);
                TalleRex.Core.Log.WriteEnd("'{0}' AddEmail", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddEmail", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult DeleteEmail(string email)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteEmail", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.DeleteEmail(email);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteEmail", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteEmail", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult SetEmailUserPassword(string email, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetEmailUserPassword", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.SetEmailUserPassword(email, password);
                TalleRex.Core.Log.WriteEnd("'{0}' SetEmailUserPassword", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetEmailUserPassword", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult SetDomainUserPassword(string name, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDomainUserPassword", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.SetDomainUserPassword(name, password);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDomainUserPassword", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDomainUserPassword", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult SetDomainDestinations(string name, string[] destinations)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDomainDestinations", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.SetDomainDestinations(name, destinations);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDomainDestinations", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDomainDestinations", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityUser[] GetUsers(EmailSecurityUserRole role, string domain, string[] filter)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUsers", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.GetUsers(role, domain, filter);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUsers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUsers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult GetAuthticket(string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAuthticket", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.GetAuthticket(name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetAuthticket", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAuthticket", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetDomainDestinations(string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDomainDestinations", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.GetDomainDestinations(name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDomainDestinations", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDomainDestinations", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityUser GetUser(int? id, string username)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUser", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.GetUser(id, username);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult SetDomainUser(string domain, string password, string email)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDomainUser", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.SetDomainUser(domain, password, email);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDomainUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDomainUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult SetDomainAdminContact(string domain, string email)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDomainAdminContact", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.SetDomainAdminContact(domain, email);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDomainAdminContact", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDomainAdminContact", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult GetDomainAdminContact(string domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDomainAdminContact", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.GetDomainAdminContact(domain);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDomainAdminContact", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDomainAdminContact", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult SetDomainContact(string domain, string email)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDomainContact", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.SetDomainContact(domain, email);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDomainContact", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDomainContact", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult EnableDailyRecipientProtectionReportWithServiceSettings(string domain, string recipient, string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableDailyRecipientProtectionReportWithServiceSettings", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.EnableDailyRecipientProtectionReportWithServiceSettings(domain, recipient, destination, frequency);
                TalleRex.Core.Log.WriteEnd("'{0}' EnableDailyRecipientProtectionReportWithServiceSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableDailyRecipientProtectionReportWithServiceSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult EnableRecipientProtectionReport(string domain, string recipient, string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency, string languageCode, bool includeExtraSpamTable, string reportFormat, string reportTemplate)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableRecipientProtectionReport", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.EnableRecipientProtectionReport(domain, recipient, destination, frequency, languageCode, includeExtraSpamTable, reportFormat, reportTemplate);
                TalleRex.Core.Log.WriteEnd("'{0}' EnableRecipientProtectionReport", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableRecipientProtectionReport", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityResult DisableRecipientProtectionReport(string domain, string recipient)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DisableRecipientProtectionReport", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.DisableRecipientProtectionReport(domain, recipient);
                TalleRex.Core.Log.WriteEnd("'{0}' DisableRecipientProtectionReport", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DisableRecipientProtectionReport", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(string domain, string recipient)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRecipientProtectionReport", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.GetRecipientProtectionReport(domain, recipient);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRecipientProtectionReport", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRecipientProtectionReport", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetProtectionReportTemplate(string domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetProtectionReportTemplate", ProviderSettings.ProviderName);
                var result = EmailSecurityProvider.GetProtectionReportTemplate(domain);
                TalleRex.Core.Log.WriteEnd("'{0}' GetProtectionReportTemplate", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetProtectionReportTemplate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
