/*
 * Wraps a remote mail-management HTTP service as blocking calls covering domains, domain aliases,
 * DKIM certificates, accounts, mail aliases, groups and lists. Every method builds its endpoint
 * from an EnviromentHelper member, sends it through a GET, POST, PATCH or DELETE helper inherited
 * from Base.ServiceProxy, and waits for the outcome through AsyncHelpers.RunSync. Each result is
 * checked the same way: a false IsSuccess becomes a plain System.Exception carrying result.Error;
 * otherwise Data is returned or, for commands, dropped. The class keeps no state of its own and
 * checks no prerequisites, such as a domain existing before an account is created in it.
 */
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Mail;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Everything beyond choosing the endpoint, the payload and the success check comes from
    /// Base.ServiceProxy.
    /// </summary>
    public class MailServer : Base.ServiceProxy
    {
        /// <summary>
        /// The reply is requested as a string and turned into a bool with ToBool, so the service's
        /// text answer decides the result; a failed call throws instead of returning false.
        /// </summary>
        public bool DomainExists(string domainName)
        {
            // The request is passed as a lambda so RunSync starts it itself; the method does not
            // continue until RunSync hands back the result.
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.DomainExists(domainName)));

            // Throws System.Exception with only the service's error text, so callers can tell
            // failure kinds apart by message, not by type.
            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data.ToBool();
        }

        /// <summary>
        /// The reply is deserialized straight into MailDomain, the same type CreateDomain and
        /// UpdateDomain send, so a domain read here can be edited and posted back.
        /// </summary>
        public MailDomain GetDomain(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<MailDomain>(EnviromentHelper.GetDomain(domainName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        /// <summary>
        /// EnviromentHelper.GetDomains is used as a value with no argument, unlike the per-domain
        /// endpoints, and the reply is plain domain names rather than MailDomain objects.
        /// </summary>
        public string[] GetDomains()
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string[]>(EnviromentHelper.GetDomains));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        /// <summary>
        /// Posts the whole MailDomain; the typed result's Data is never read, so only success or
        /// failure reaches the caller.
        /// </summary>
        public void CreateDomain(MailDomain domain)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailDomain>(EnviromentHelper.CreateDomain, domain));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Sent as a POST like CreateDomain, so only the EnviromentHelper endpoint separates an
        /// update from a create.
        /// </summary>
        public void UpdateDomain(MailDomain domain)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailDomain>(EnviromentHelper.UpdateDomain, domain));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Uses the EnviromentHelper.MailDeleteDomain endpoint and the non-generic delete helper,
        /// whose result is checked only for IsSuccess.
        /// </summary>
        public void DeleteDomain(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendDeleteRequestAsync(EnviromentHelper.MailDeleteDomain(domainName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Returns the certificate as the raw string the service sends, with no parsing here.
        /// </summary>
        public string GetDKIMCert(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.GetDKIMCert(domainName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        /// <summary>
        /// Same request shape as GetDKIMCert, a GET returning a string; only the endpoint differs,
        /// so the service decides what this call changes.
        /// </summary>
        public string GenerateDKIMCert(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.GenerateDKIMCert(domainName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        /// <summary>
        /// The domain name goes out twice, in the endpoint and as the string body of the PATCH; the
        /// string reply is then converted with ToBool, so the return value is the service's answer,
        /// not a local flag.
        /// </summary>
        public bool SetEnableDKIMSigning(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPatchRequestAsync<string, string>(EnviromentHelper.SetEnableDKIMSigning(domainName), domainName));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data.ToBool();
        }
        
        /// <summary>
        /// Both names go into the endpoint, so an alias is checked within its domain rather than
        /// across all domains.
        /// </summary>
        public bool DomainAliasExists(string domainName, string aliasName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.DomainAliasExists(domainName, aliasName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data.ToBool();
        }

        /// <summary>
        /// Returns alias names only, as strings, in whatever order the service sends.
        /// </summary>
        public string[] GetDomainAliases(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string[]>(EnviromentHelper.GetDomainAliases(domainName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        public void AddDomainAlias(string domainName, string aliasName)
        {
            // Unlike the typed creates, this post uses the non-generic helper with an anonymous
            // object, so the body's member names come from the parameter names domainName and
            // aliasName; renaming those parameters changes the payload sent.
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.AddDomainAlias(domainName, aliasName), new { domainName, aliasName }));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        public void DeleteDomainAlias(string domainName, string aliasName)
        {
            // Both names go into the delete endpoint; no body is sent.
            var result = AsyncHelpers.RunSync(() => this.SendDeleteRequestAsync(EnviromentHelper.DeleteDomainAlias(domainName, aliasName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Accounts are addressed by accountName alone, while GetAccounts below is scoped by
        /// domainName.
        /// </summary>
        public bool AccountExists(string accountName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.MailAccountExists(accountName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data.ToBool();
        }

        /// <summary>
        /// Returns full MailAccount objects for the domain, unlike GetDomains and GetDomainAliases,
        /// which return only names.
        /// </summary>
        public MailAccount[] GetAccounts(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<MailAccount[]>(EnviromentHelper.GetMailAccounts(domainName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        public MailAccount GetAccount(string accountName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<MailAccount>(EnviromentHelper.GetMailAccount(accountName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        /// <summary>
        /// The account carries its own identity, so no separate name argument is passed; the
        /// reply's Data is ignored.
        /// </summary>
        public void CreateAccount(MailAccount account)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailAccount>(EnviromentHelper.CreateMailAccount, account));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Posted to the update endpoint with the same POST helper and payload type as
        /// CreateAccount.
        /// </summary>
        public void UpdateAccount(MailAccount account)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailAccount>(EnviromentHelper.UpdateMailAccount, account));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Throws on failure, so a caller that wants deleting a missing account to be harmless must
        /// call AccountExists first or catch the exception.
        /// </summary>
        public void DeleteAccount(string accountName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendDeleteRequestAsync(EnviromentHelper.DeleteMailAccount(accountName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }
        
        /// <summary>
        /// Mail aliases repeat the account pattern: exists, list by domain, get, create, update by
        /// POST, and delete, each single item keyed by one name.
        /// </summary>
        public bool MailAliasExists(string mailAliasName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.MailAliasExists(mailAliasName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data.ToBool();
        }

        /// <summary>
        /// Scoped by domainName like GetAccounts, returning full MailAlias objects.
        /// </summary>
        public MailAlias[] GetMailAliases(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<MailAlias[]>(EnviromentHelper.GetMailAliases(domainName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        public MailAlias GetMailAlias(string mailAliasName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<MailAlias>(EnviromentHelper.GetMailAlias(mailAliasName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        /// <summary>
        /// Create and update both post the whole MailAlias, differing only in endpoint.
        /// </summary>
        public void CreateMailAlias(MailAlias mailAlias)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailAlias>(EnviromentHelper.CreateMailAlias, mailAlias));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        public void UpdateMailAlias(MailAlias mailAlias)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailAlias>(EnviromentHelper.UpdateMailAlias, mailAlias));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        public void DeleteMailAlias(string mailAliasName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendDeleteRequestAsync(EnviromentHelper.DeleteMailAlias(mailAliasName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }
        
        /// <summary>
        /// Groups follow the same six-call pattern, with the existence answer again read as text
        /// and converted by ToBool.
        /// </summary>
        public bool GroupExists(string groupName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.GroupExists(groupName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data.ToBool();
        }

        /// <summary>
        /// Returns full MailGroup objects for one domain.
        /// </summary>
        public MailGroup[] GetGroups(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<MailGroup[]>(EnviromentHelper.GetGroups(domainName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        public MailGroup GetGroup(string groupName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<MailGroup>(EnviromentHelper.GetGroup(groupName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        /// <summary>
        /// Posts the whole MailGroup; success is the only thing reported back.
        /// </summary>
        public void CreateGroup(MailGroup group)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailGroup>(EnviromentHelper.CreateGroup, group));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        public void UpdateGroup(MailGroup group)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailGroup>(EnviromentHelper.UpdateGroup, group));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        public void DeleteGroup(string groupName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendDeleteRequestAsync(EnviromentHelper.DeleteGroup(groupName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }
        
        /// <summary>
        /// Lists close the class with the same pattern; ListExists throws on a failed request
        /// rather than reporting false.
        /// </summary>
        public bool ListExists(string listName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.ListExists(listName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data.ToBool();
        }

        /// <summary>
        /// Returns full MailList objects for one domain.
        /// </summary>
        public MailList[] GetLists(string domainName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<MailList[]>(EnviromentHelper.GetLists(domainName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        public MailList GetList(string listName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<MailList>(EnviromentHelper.GetList(listName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);

            return result.Data;
        }

        public void CreateList(MailList list)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailList>(EnviromentHelper.CreateList, list));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Sent as a POST to the update endpoint, like every other update here.
        /// </summary>
        public void UpdateList(MailList list)
        {
            var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<MailList>(EnviromentHelper.UpdateList, list));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Last delete in the class, following the same throw-on-failure check as the others.
        /// </summary>
        public void DeleteList(string listName)
        {
            var result = AsyncHelpers.RunSync(() => this.SendDeleteRequestAsync(EnviromentHelper.DeleteList(listName)));

            if (result.IsSuccess == false) throw new System.Exception(result.Error);
        }
    }
}
