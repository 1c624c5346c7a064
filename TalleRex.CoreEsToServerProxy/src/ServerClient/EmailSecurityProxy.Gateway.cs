using System.Collections.Generic;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// IEmailSecurity's gateway calls that TalleRex.EnterpriseServer.Code's EmailSecurityController makes and the EmailSecurity proxy lacks: each posts
    /// its arguments under the provider method's parameter names and throws when the server agent reports failure, as the
    /// proxy's other calls do.
    /// </summary>
    public partial class EmailSecurityProxy
    {
        /// <summary>An email user added without a password of its own (the two-argument form the controller calls).</summary>
        public EmailSecurityResult AddEmail(string name, string domain) => AddEmail(name, domain, null);

        /// <summary>All users of the role under the domain (no name filter).</summary>
        public EmailSecurityUser[] GetUsers(EmailSecurityUserRole role, string domain) => GetUsers(role, domain, null);

        public bool TestConnection(string schema, string url, string user, string password)
            => Post<bool>(EnviromentHelper.EmailSecurityTestConnection, new { Schema = schema, Url = url, User = user, Password = password });

        public EmailSecurityDomainLists GetDomainLists(string domain)
            => Post<EmailSecurityDomainLists>(EnviromentHelper.EmailSecurityGetDomainLists, new { Domain = domain });

        public EmailSecurityResult ChangeDomainListEntry(string domain, EmailSecurityListType listType, string address, bool add)
            => Post<EmailSecurityResult>(EnviromentHelper.EmailSecurityChangeDomainListEntry, new { Domain = domain, ListType = listType, Address = address, Add = add });

        public EmailSecurityMailLogResult SearchMailLog(EmailSecurityMailLogQuery query)
            => Post<EmailSecurityMailLogResult>(EnviromentHelper.EmailSecuritySearchMailLog, new { Query = query });

        public List<EmailSecurityEmailAlias> GetEmailAlias(string domain)
            => Post<List<EmailSecurityEmailAlias>>(EnviromentHelper.EmailSecurityGetEmailAlias, new { Domain = domain }) ?? new List<EmailSecurityEmailAlias>();

        public EmailSecurityResult AddEmailAlias(string domain, string localpart, string alias)
            => Post<EmailSecurityResult>(EnviromentHelper.EmailSecurityAddEmailAlias, new { Domain = domain, Localpart = localpart, Alias = alias });

        public EmailSecurityResult RemoveEmailAlias(string domain, string localpart, string alias)
            => Post<EmailSecurityResult>(EnviromentHelper.EmailSecurityRemoveEmailAlias, new { Domain = domain, Localpart = localpart, Alias = alias });

        private T Post<T>(global::System.Uri uri, object body)
        {
            ApiResponse<T> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(uri, body, true));
            if (!response.IsSuccess)
            {
                throw new global::System.Exception(response.Error);
            }

            return response.Data;
        }
    }
}
