/*
 * Forwards Office 365 role, user, group, license and credential operations, and Exchange Online
 * public folder and mailbox operations, to a remote service as POST requests. Every method follows
 * one pattern: it builds a request body from its arguments, runs SendPostRequestAsync through
 * AsyncHelpers.RunSync and uses the result directly, and throws a plain Exception carrying
 * response.Error when IsSuccess is false. The endpoint for each call comes from the matching
 * EnviromentHelper member. None of these methods reads or writes a field, so they can be called in
 * any order.
 */
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// The service replies with a string, and ToInt turns it into the number that is cast to
        /// O365UserRoles. A reply of "3" becomes (O365UserRoles)3. A cast from int never checks
        /// that the value is a defined member, so an unexpected number passes through unchanged.
        /// </summary>
        public O365UserRoles GetO365UserRoles(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId)
        {
            // The anonymous object takes its property names from the parameters. Renaming a
            // parameter therefore renames that property in the object that is sent.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetO365UserRoles,
                new { orgSettings, userPrincipalName, azureObjectId }));
            // Every unsuccessful response becomes a base Exception with only the server's message.
            // Callers cannot tell kinds of failure apart by exception type.
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return (O365UserRoles) response.Data.ToInt();
        }

        /// <summary>
        /// The return type is fully qualified. GetAllO365OrgUsers uses the unqualified
        /// OrganizationUser, which resolves through this file's using directives, so the two
        /// results need not be the same type.
        /// </summary>
        public TalleRex.Providers.HostedSolution.OrganizationUser[] GetO365UsersRoles(OrganizationO365Settings orgSettings, ExchangeAccount[] accounts)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.HostedSolution.OrganizationUser[], object>(EnviromentHelper.GetO365UsersRoles,
                new { orgSettings, accounts }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }
        
        /// <summary>
        /// This uses the SendPostRequestAsync overload without a result type because nothing comes
        /// back. The caller learns of success only from the absence of an exception.
        /// </summary>
        public void SetO365UserRoles(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, O365UserRoles newRoles)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetO365UserRoles,
                new { orgSettings, userPrincipalName, azureObjectId, newRoles }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// The settings object itself is the request body here, rather than being wrapped in an
        /// anonymous object as in the calls that take several arguments.
        /// </summary>
        public List<ExchangeAccount> GetAllO365Users(OrganizationO365Settings orgSettings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeAccount>, OrganizationO365Settings>(EnviromentHelper.GetAllO365Users,
                orgSettings));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// This returns the unqualified OrganizationUser, resolved through this file's usings,
        /// unlike the array returned by GetO365UsersRoles.
        /// </summary>
        public List<OrganizationUser> GetAllO365OrgUsers(OrganizationO365Settings orgSettings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<OrganizationUser>, OrganizationO365Settings>(EnviromentHelper.GetAllO365OrgUsers,
                orgSettings));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// All six arguments go out in one request. The proxy does not compare members with
        /// oldMembers itself, so any diffing, removal of unmatched users or check-only handling
        /// happens at the remote end. The result is returned unexamined.
        /// </summary>
        public SyncGroupWithO365Result SyncGroupWithO365(OrganizationO365Settings orgSettings, 
            OrganizationSecurityGroup groupToSync, ExchangeAccount[] members, ExchangeAccount[] oldMembers, 
            bool deleteUnmatchedUsers, bool onlyChecking)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SyncGroupWithO365Result, object>(EnviromentHelper.SyncGroupWithO365,
                new { orgSettings, groupToSync, members, oldMembers, deleteUnmatchedUsers, onlyChecking}));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// Only the settings and the group are sent. No member list is involved, unlike
        /// SyncGroupWithO365.
        /// </summary>
        public void UnSyncGroupWithO365(OrganizationO365Settings orgSettings,
            OrganizationSecurityGroup groupToSync)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UnSyncGroupWithO365,
                new { orgSettings, groupToSync }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Returns a List, while GetO365SecurityGroups returns an array of the same element type.
        /// The two are separate endpoints, not two views of one call.
        /// </summary>
        public List<OrganizationSecurityGroup> GetAllO365Groups(OrganizationO365Settings orgSettings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<OrganizationSecurityGroup>, OrganizationO365Settings>(EnviromentHelper.GetAllO365Groups,
                orgSettings));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public OrganizationSecurityGroup[] GetO365SecurityGroups(OrganizationO365Settings orgSettings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationSecurityGroup[], OrganizationO365Settings>(EnviromentHelper.GetO365SecurityGroups,
                orgSettings));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// The group is identified only by its display name, which is passed through unchanged.
        /// </summary>
        public ExchangeAccount[] GetO365GroupMembers(OrganizationO365Settings orgSettings, string groupDisplayName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetO365GroupMembers,
                new { orgSettings, groupDisplayName }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// The parameter has the same name as its type. Inside the lambda the identifier binds to
        /// the parameter, so the caller's settings object is what gets sent.
        /// </summary>
        public OrganizationSecurityGroup[] GetO365DistributionListGroups(OrganizationO365Settings OrganizationO365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationSecurityGroup[], OrganizationO365Settings>(EnviromentHelper.GetO365DistributionListGroups,
                OrganizationO365Settings));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// Each call removes one account. Removing several accounts takes one request per account.
        /// </summary>
        public void RemoveUserFromO365Group(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync, ExchangeAccount account)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveUserFromO365Group,
                new { orgSettings, groupToSync , account}));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Adding is the mirror of RemoveUserFromO365Group: one account per request, with the same
        /// body shape.
        /// </summary>
        public void AddUserToO365Group(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync, ExchangeAccount account)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.AddUserToO365Group,
                new { orgSettings, groupToSync, account }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// The settings object is sent directly as the body. The returned list is passed back as
        /// received.
        /// </summary>
        public List<MsolAccountLicense> GetAllAssignedLicenses(OrganizationO365Settings settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<MsolAccountLicense>, OrganizationO365Settings>(
                EnviromentHelper.GetAllAssignedLicenses,
                settings));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// The credentials travel in the request body, and the string reply goes through ToBool. A
        /// service failure throws rather than returning false, so false comes only from a
        /// successful reply whose data ToBool reads as false.
        /// </summary>
        public bool CheckAccountCredentials(string username, string password)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                EnviromentHelper.MosCheckAccountCredentials,
                new { username, password }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>The one-argument form: every mailbox of the tenant.</summary>
        public ExchangeOnlineMailboxTableItem[] GetExchangeOnlineMailBoxes(ExchangeOnlineCredentials credentials) => GetExchangeOnlineMailBoxes(credentials, null);

        /// <summary>
        /// The Exchange Online methods take ExchangeOnlineCredentials instead of
        /// OrganizationO365Settings. Otherwise they follow the same send, check and throw pattern,
        /// and the credentials object is the whole body.
        /// </summary>
        public ExchangeOnlinePublicFolder[] GetExchangeOnlinePublicFolders(ExchangeOnlineCredentials credentials)
        {
            var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlinePublicFolder[], ExchangeOnlineCredentials>(
                EnviromentHelper.GetExchangeOnlinePublicFolders,
                credentials));

            if (!res.IsSuccess)
                throw new Exception(res.Error);

            return res.Data;
        }

        /// <summary>
        /// The mailbox is named by a string and sent together with the credentials.
        /// </summary>
        public ExchangeOnlineMailboxGeneral GetMailboxGeneralInformation(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxGeneral, object>(
                EnviromentHelper.GetMailboxGeneralInformation,
                new { credentials, mailboxName }));

            if (!res.IsSuccess)
                throw new Exception(res.Error);

            return res.Data;
        }

        /// <summary>
        /// There are two levels of failure here. A failed response throws, but a successful one
        /// still carries a ResultObject whose own outcome the caller must inspect, because this
        /// method returns it unexamined.
        /// </summary>
        public ResultObject CreateMailbox(ExchangeOnlineCredentials credentials, string mailboxName, string password, ExchangeOnlineMailboxShortGeneral generalInformation)
        {
            var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.CreateMailbox,
                new { credentials, mailboxName, password, generalInformation }));

            if (!res.IsSuccess)
                throw new Exception(res.Error);

            return res.Data;
        }

        /// <summary>
        /// Sends the short general information to be applied to the named mailbox. No data is
        /// returned.
        /// </summary>
        public void SetMailboxGeneralInformation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxShortGeneral generalInformation)
        {
            var res = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.SetMailboxGeneralInformation,
                new { credentials, mailboxName, generalInformation }));

            if (!res.IsSuccess)
                throw new Exception(res.Error);
        }

        /// <summary>
        /// Reads the contact information that SetMailBoxContactInformation writes, using the same
        /// credentials and mailbox name.
        /// </summary>
        public ExchangeOnlineMailboxContactInformation GetMailBoxContactInformation(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxContactInformation, object>(
                EnviromentHelper.GetMailBoxContactInformation,
                new { credentials, mailboxName }));

            if (!res.IsSuccess)
                throw new Exception(res.Error);

            return res.Data;
        }

        /// <summary>
        /// Sends the whole contact information object, so the receiving side gets every field it
        /// carries, not only the changed ones.
        /// </summary>
        public void SetMailBoxContactInformation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxContactInformation contactInformation)
        {
            var res = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.SetMailBoxContactInformation,
                new { credentials, mailboxName, contactInformation }));

            if (!res.IsSuccess)
                throw new Exception(res.Error);
        }

        /// <summary>
        /// Custom attributes are sent as a single object with the credentials and mailbox name.
        /// Failure surfaces only as an exception.
        /// </summary>
        public void SetMailBoxCustomAttributes(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            var res = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.SetMailBoxCustomAttributes,
                new { credentials, mailboxName, attributes }));

            if (!res.IsSuccess)
                throw new Exception(res.Error);
        }
    }
}
