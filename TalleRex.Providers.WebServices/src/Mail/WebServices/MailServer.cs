// The "MailServer" service that TalleRex.Server's MailServerController creates with `new MailServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Core.Web;
using TalleRex.Providers.Mail;

namespace TalleRex.Providers.Mail.WebServices
{
    public class MailServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.Mail.IMailServer MailServerProvider
        {
            get { return (TalleRex.Providers.Mail.IMailServer)Provider; }
        }

        public Boolean DomainExists(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DomainExists", ProviderSettings.ProviderName);
                var result = MailServerProvider.DomainExists(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' DomainExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DomainExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailDomain GetDomain(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDomain", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetDomain(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDomain", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String[] GetDomains()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDomains", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetDomains();
                TalleRex.Core.Log.WriteEnd("'{0}' GetDomains", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDomains", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateDomain(MailDomain domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateDomain", ProviderSettings.ProviderName);
                MailServerProvider.CreateDomain(domain);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateDomain(MailDomain domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDomain", ProviderSettings.ProviderName);
                MailServerProvider.UpdateDomain(domain);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteDomain(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDomain", ProviderSettings.ProviderName);
                MailServerProvider.DeleteDomain(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String GetDKIMCert(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDKIMCert", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetDKIMCert(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDKIMCert", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDKIMCert", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String GenerateDKIMCert(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GenerateDKIMCert", ProviderSettings.ProviderName);
                var result = MailServerProvider.GenerateDKIMCert(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' GenerateDKIMCert", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GenerateDKIMCert", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean setEnableDKIMSigning(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' setEnableDKIMSigning", ProviderSettings.ProviderName);
                var result = MailServerProvider.setEnableDKIMSigning(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' setEnableDKIMSigning", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' setEnableDKIMSigning", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean DomainAliasExists(String domainName, String aliasName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DomainAliasExists", ProviderSettings.ProviderName);
                var result = MailServerProvider.DomainAliasExists(domainName, aliasName);
                TalleRex.Core.Log.WriteEnd("'{0}' DomainAliasExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DomainAliasExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String[] GetDomainAliases(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDomainAliases", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetDomainAliases(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDomainAliases", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDomainAliases", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddDomainAlias(String domainName, String aliasName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddDomainAlias", ProviderSettings.ProviderName);
                MailServerProvider.AddDomainAlias(domainName, aliasName);
                TalleRex.Core.Log.WriteEnd("'{0}' AddDomainAlias", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddDomainAlias", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteDomainAlias(String domainName, String aliasName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDomainAlias", ProviderSettings.ProviderName);
                MailServerProvider.DeleteDomainAlias(domainName, aliasName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDomainAlias", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDomainAlias", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean AccountExists(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AccountExists", ProviderSettings.ProviderName);
                var result = MailServerProvider.AccountExists(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' AccountExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AccountExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailAccount[] GetAccounts(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAccounts", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetAccounts(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetAccounts", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAccounts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailAccount GetAccount(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAccount", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetAccount(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetAccount", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAccount", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateAccount(MailAccount account)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateAccount", ProviderSettings.ProviderName);
                MailServerProvider.CreateAccount(account);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateAccount", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateAccount", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateAccount(MailAccount account)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateAccount", ProviderSettings.ProviderName);
                MailServerProvider.UpdateAccount(account);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateAccount", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateAccount", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteAccount(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteAccount", ProviderSettings.ProviderName);
                MailServerProvider.DeleteAccount(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteAccount", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteAccount", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean MailAliasExists(String mailAliasName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MailAliasExists", ProviderSettings.ProviderName);
                var result = MailServerProvider.MailAliasExists(mailAliasName);
                TalleRex.Core.Log.WriteEnd("'{0}' MailAliasExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MailAliasExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailAlias[] GetMailAliases(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailAliases", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetMailAliases(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailAliases", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailAliases", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailAlias GetMailAlias(String mailAliasName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailAlias", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetMailAlias(mailAliasName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailAlias", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailAlias", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateMailAlias(MailAlias mailAlias)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateMailAlias", ProviderSettings.ProviderName);
                MailServerProvider.CreateMailAlias(mailAlias);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateMailAlias", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateMailAlias", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateMailAlias(MailAlias mailAlias)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateMailAlias", ProviderSettings.ProviderName);
                MailServerProvider.UpdateMailAlias(mailAlias);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateMailAlias", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateMailAlias", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteMailAlias(String mailAliasName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteMailAlias", ProviderSettings.ProviderName);
                MailServerProvider.DeleteMailAlias(mailAliasName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteMailAlias", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteMailAlias", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean GroupExists(String groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GroupExists", ProviderSettings.ProviderName);
                var result = MailServerProvider.GroupExists(groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' GroupExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GroupExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailGroup[] GetGroups(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGroups", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetGroups(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGroups", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGroups", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailGroup GetGroup(String groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGroup", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetGroup(groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateGroup(MailGroup group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateGroup", ProviderSettings.ProviderName);
                MailServerProvider.CreateGroup(group);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateGroup(MailGroup group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateGroup", ProviderSettings.ProviderName);
                MailServerProvider.UpdateGroup(group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteGroup(String groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteGroup", ProviderSettings.ProviderName);
                MailServerProvider.DeleteGroup(groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean ListExists(String listName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ListExists", ProviderSettings.ProviderName);
                var result = MailServerProvider.ListExists(listName);
                TalleRex.Core.Log.WriteEnd("'{0}' ListExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ListExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailList[] GetLists(String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetLists", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetLists(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetLists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetLists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailList GetList(String listName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetList", ProviderSettings.ProviderName);
                var result = MailServerProvider.GetList(listName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetList", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetList", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateList(MailList list)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateList", ProviderSettings.ProviderName);
                MailServerProvider.CreateList(list);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateList", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateList", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateList(MailList list)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateList", ProviderSettings.ProviderName);
                MailServerProvider.UpdateList(list);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateList", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateList", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteList(String listName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteList", ProviderSettings.ProviderName);
                MailServerProvider.DeleteList(listName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteList", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteList", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
