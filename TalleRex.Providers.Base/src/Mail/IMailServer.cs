// The mail server contract that the server agent's "MailServer" service (TalleRex.Providers.WebServices) casts its provider to; its members
// are the calls of TalleRex.Server's MailServerController. The data classes are the ones that the agent, the portal (TalleRex.Portal.Modules's
// PortalUtils) and the providers name under TalleRex.Providers.Mail: MailAccount, MailAlias and MailGroup are
// TalleRex.Providers.Base's Base.Mail classes under this name; MailDomain and MailList are service items.
using System;

namespace TalleRex.Providers.Mail
{
    public interface IMailServer
    {
        Boolean DomainExists(String domainName);
        MailDomain GetDomain(String domainName);
        String[] GetDomains();
        void CreateDomain(MailDomain domain);
        void UpdateDomain(MailDomain domain);
        void DeleteDomain(String domainName);
        String GetDKIMCert(String domainName);
        String GenerateDKIMCert(String domainName);
        Boolean setEnableDKIMSigning(String domainName);
        Boolean DomainAliasExists(String domainName, String aliasName);
        String[] GetDomainAliases(String domainName);
        void AddDomainAlias(String domainName, String aliasName);
        void DeleteDomainAlias(String domainName, String aliasName);
        Boolean AccountExists(String accountName);
        MailAccount[] GetAccounts(String domainName);
        MailAccount GetAccount(String accountName);
        void CreateAccount(MailAccount account);
        void UpdateAccount(MailAccount account);
        void DeleteAccount(String accountName);
        Boolean MailAliasExists(String mailAliasName);
        MailAlias[] GetMailAliases(String domainName);
        MailAlias GetMailAlias(String mailAliasName);
        void CreateMailAlias(MailAlias mailAlias);
        void UpdateMailAlias(MailAlias mailAlias);
        void DeleteMailAlias(String mailAliasName);
        Boolean GroupExists(String groupName);
        MailGroup[] GetGroups(String domainName);
        MailGroup GetGroup(String groupName);
        void CreateGroup(MailGroup group);
        void UpdateGroup(MailGroup group);
        void DeleteGroup(String groupName);
        Boolean ListExists(String listName);
        MailList[] GetLists(String domainName);
        MailList GetList(String listName);
        void CreateList(MailList list);
        void UpdateList(MailList list);
        void DeleteList(String listName);
    }

    [Serializable]
    public class MailAccount : TalleRex.Providers.Base.Mail.MailAccount
    {
    }

    [Serializable]
    public class MailAlias : TalleRex.Providers.Base.Mail.MailAlias
    {
    }

    [Serializable]
    public class MailGroup : TalleRex.Providers.Base.Mail.MailGroup
    {
    }

    [Serializable]
    public class MailDomain : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
    }

    [Serializable]
    public class MailList : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
    }
}
