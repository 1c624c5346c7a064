/*
 * Exposes Exchange Online mailbox, distribution group and contact operations as blocking calls
 * that each forward to a remote endpoint through the inherited ServiceProxy request methods. Every
 * method except TestConnection packs its credentials and other arguments into an anonymous object,
 * posts it to the address named by an EnviromentHelper member, and waits for the result through
 * AsyncHelpers.RunSync so it can return a plain value rather than a Task. Each response is checked
 * the same way. A failed call becomes a plain Exception carrying the response's Error text. A
 * successful call yields its Data, or nothing for the void methods.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using Newtonsoft.Json;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
   public partial class MicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Reads a distribution group's general settings. The anonymous object takes its member
        /// names from the parameters, so the payload has members named credentials and identity,
        /// and renaming a parameter renames that member. In SendPostRequestAsync&lt;TResult,
        /// object&gt;, the first type argument is the type Data is read as and the second, object,
        /// is the payload type.
        /// </summary>
        public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDistributionGroupGeneralSettings, object>(EnviromentHelper.GetDistributionGroupGeneralSettings, new
            {
                credentials,
                identity
            }));

            // A failed response becomes a base Exception whose message is the Error text, so
            // callers cannot tell failures apart by exception type. Data is read only after this
            // check passes.
            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        public void SetDistributionGroupGeneralSettings(ExchangeOnlineCredentials credentials, ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            // Void methods use the overload without type arguments, so only IsSuccess and Error
            // are inspected and no data is read back. Here the payload member is named newSettings
            // and carries no separate identity, unlike the other setters.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionGroupGeneralSettings, new
            {
                credentials,
                newSettings
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            // The bare return has no effect; ending the method without it behaves the same, as
            // RemoveContact and CreateContact do.
            return;
        }

        public ExchangeOnlineMailbox GetExchangeOnlineMailbox(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailbox, object>(EnviromentHelper.GetExchangeOnlineMailbox, new
            {
                credentials,
                identity
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// The list is returned exactly as Data holds it; no null or empty check is made here.
        /// </summary>
        public List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineEmailAddress>, object>(EnviromentHelper.GetDistributionGroupEmailAdresses, new
            {
                credentials,
                identity
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        public void SetDistributionGroupEmailAdresses(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineEmailAddress[] addresses)
        {
            // The array is sent as given under the member name addresses, next to identity; its
            // contents and length are not checked before sending.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionGroupEmailAdresses, new
            {
                credentials,
                identity,
                addresses
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return;
        }

        public bool CheckEmailAdressesAvailability(ExchangeOnlineCredentials credentials, ExchangeOnlineEmailAddress address)
        {
            // Availability is requested as a string rather than a bool, so the endpoint's text
            // answer is taken as is.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CheckEmailAdressesAvailability, new
            {
                credentials,
                address
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            // ToBool turns that string into the returned bool, so the answer depends on how that
            // extension reads the endpoint's text. A failed request throws above rather than
            // returning false.
            return response.Data.ToBool();
        }

        public ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDistributionGroup, object>(EnviromentHelper.GetExchangeOnlineDistributionGroup, new
            {
                credentials,
                identity
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        public void UpdateDistributionGroupMemberOf(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate updates)
        {
            // identity names the group, and the whole updates object goes in the same single
            // request.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateDistributionGroupMemberOf, new
            {
                credentials,
                identity,
                updates
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return;
        }

        public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDistributionGroupPermissions, object>(EnviromentHelper.GetDistributionGroupPermissions, new
            {
                credentials,
                identity
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        public void SetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
        {
            // Permissions are sent in the same type GetDistributionGroupPermissions returns, so a
            // returned object can be edited and passed back.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionGroupPermissions, new
            {
                credentials,
                identity,
                permissions
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return;
        }

        public bool TestConnection()
        {
            // This is the only call here that uses GET and sends no body or credentials, so its
            // result cannot depend on any caller-supplied credentials.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.TestConnection));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            // A false result comes only from ToBool on a successful response; a failed request
            // still throws instead of returning false.
            return response.Data.ToBool();
        }

        public void EnableMailbox(ExchangeOnlineCredentials credentials, string identity)
        {
            // Enables the mailbox named by identity; nothing is returned on success.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.EnableMailbox, new
            {
                credentials,
                identity
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return;
        }

        public void DisableMailbox(ExchangeOnlineCredentials credentials, string identity)
        {
            // The endpoint key is MosDisableMailbox, not a name that mirrors the method as
            // EnableMailbox's does, so the two keys are separate and renaming one leaves the other
            // alone.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MosDisableMailbox, new
            {
                credentials,
                identity
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return;
        }
        public ExchangeOnlineOutOfOffice GetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity)
        {
            // Out-of-office settings are read into the same type that SetMailboxOofSettings sends.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineOutOfOffice, object>(EnviromentHelper.GetMailboxOofSettings, new
            {
                credentials,
                identity
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        public void SetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineOutOfOffice settings)
        {
            // The settings object goes whole as the member settings, next to identity, so a read,
            // edit and write round trip can reuse what GetMailboxOofSettings returned.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxOofSettings, new
            {
                credentials,
                identity,
                settings
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return;
        }
        public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDistributionGroupMailFlow, object>(EnviromentHelper.GetDistributionGroupMailFlow, new
            {
                credentials,
                identity
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        public void SetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            // Mail flow settings are sent under the member name mailFlow, in the same type
            // GetDistributionGroupMailFlow returns.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionGroupMailFlow, new
            {
                credentials,
                identity,
                mailFlow
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return;
        }

        public ExchangeOnlineAccount GetAccount(ExchangeOnlineCredentials credentials, string identity)
        {
            // Uses the MosGetAccount endpoint key, so it does not mirror the method name.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineAccount, object>(EnviromentHelper.MosGetAccount, new
            {
                credentials,
                identity
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        public bool ContactExistWithEmail(ExchangeOnlineCredentials credentials, string email)
        {
            // The address travels under the member name email, and the string reply goes through
            // ToBool just as CheckEmailAdressesAvailability's does.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.ContactExistWithEmail, new
            {
                credentials,
                email
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data.ToBool();
        }

        public List<ExchangeOnlineContactsTableItem> GetMailContacts(ExchangeOnlineCredentials credentials, long filter)
        {
            // filter is a long sent unchanged under the member name filter; no value is checked or
            // mapped here before the request.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineContactsTableItem>, object>(EnviromentHelper.GetMailContacts, new
            {
                credentials,
                filter
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        public void RemoveContact(ExchangeOnlineCredentials credentials, string identity)
        {
            // Removes the contact named by identity; success returns nothing and failure throws.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveContact, new
            {
                credentials,
                identity
            }));

            // With no trailing return, the method ends here, behaving the same as the other void
            // methods.
            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        public void CreateContact(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateContact newContact)
        {
            // The trailing comma after newContact is allowed in an anonymous object initializer
            // and adds no member. The endpoint key is MosCreateContact.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MosCreateContact, new
            {
                credentials,
                newContact,
            }));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

    }
}
