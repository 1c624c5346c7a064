/*
 * Client-side calls to the enterprise server for Exchange Online distribution groups (membership,
 * permissions, mail flow), mailbox out-of-office settings, account lookup and mail contacts. Most
 * operations come as a blocking method paired with an async method that posts the same anonymous
 * object to the same relative endpoint path, resolved through EnviromentHelper.GetUri. Each method
 * runs or awaits SendPostRequestAsync and checks IsSuccess. On failure it throws the exception the
 * response supplies; otherwise it returns the response's Data, and void operations skip that step.
 * No state is kept between calls, so they can be made in any order.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esExchangeOnline : ServiceProxy
    {
        /// <summary>
        /// Blocking read of one distribution group. itemId and identity go to the server unchanged,
        /// with no null or range checks here.
        /// </summary>
        public ExchangeOnlineDistributionGroup GetDistributionGroup(int itemId, string identity)
        {
            // RunSync wraps the async request, so this method returns only once the response is in
            // hand. The anonymous object is the request body, so its property names must match
            // what the GetDistributionGroup endpoint expects, and the path string must stay
            // identical to the one in the async method.
            ApiResponse<ExchangeOnlineDistributionGroup> response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ExchangeOnlineDistributionGroup, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroup"), new { itemId = itemId, identity = identity }));
            // IsSuccess is tested before Data is read, so a failed call never hands back Data. The
            // caller gets whatever exception GetException builds instead.
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async form of GetDistributionGroup. A failed response faults the returned task with the
        /// same exception the blocking version throws.
        /// </summary>
        public async Task<ExchangeOnlineDistributionGroup> GetDistributionGroupAsync(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineDistributionGroup> response = await SendPostRequestAsync<ExchangeOnlineDistributionGroup, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroup"), new { itemId = itemId, identity = identity });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Returns the groups the given identity belongs to. The first generic argument of
        /// SendPostRequestAsync fixes the type of Data, so here it is the array type
        /// ExchangeOnlineDistributionGroup[].
        /// </summary>
        public ExchangeOnlineDistributionGroup[] GetDistributionGroupMemberOf(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineDistributionGroup[]> response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ExchangeOnlineDistributionGroup[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupMemberOf"), new { itemId = itemId, identity = identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async form of the membership read, sending the same two fields to the same path.
        /// </summary>
        public async Task<ExchangeOnlineDistributionGroup[]> GetDistributionGroupMemberOfAsync(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineDistributionGroup[]> response = await SendPostRequestAsync<ExchangeOnlineDistributionGroup[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupMemberOf"), new { itemId = itemId, identity = identity });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Writes the membership changes described by update. The update object is nested under the
        /// update field of the body, next to itemId and identity, and nothing comes back on
        /// success.
        /// </summary>
        public void SetDistributionGroupMemberOf(int itemId, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate update)
        {
            // The non-generic SendPostRequestAsync yields a plain ApiResponse without Data, so
            // success shows only as the absence of an exception.
            ApiResponse response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupMemberOf"), new { itemId = itemId, identity = identity, update = update }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Async write of membership changes. Awaiting the task is what surfaces a failure.
        /// </summary>
        public async Task SetDistributionGroupMemberOfAsync(int itemId, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate update)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupMemberOf"), new { itemId = itemId, identity = identity, update = update });
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Reads a group's permission set. SetDistributionGroupPermissions takes the same
        /// ExchangeOnlineDistributionGroupPermissions type, so a read-modify-write can pass the
        /// returned object straight back in.
        /// </summary>
        public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineDistributionGroupPermissions> response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ExchangeOnlineDistributionGroupPermissions, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupPermissions"), new { itemId = itemId, identity = identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async permission read, with the same two-field body as the blocking call.
        /// </summary>
        public async Task<ExchangeOnlineDistributionGroupPermissions> GetDistributionGroupPermissionsAsync(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineDistributionGroupPermissions> response = await SendPostRequestAsync<ExchangeOnlineDistributionGroupPermissions, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupPermissions"), new { itemId = itemId, identity = identity });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Sends a whole permissions object under the permissions field. The client does not merge
        /// it with the current state, so the request carries exactly what the object holds.
        /// </summary>
        public void SetDistributionGroupPermissions(int itemId, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
        {
            ApiResponse response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupPermissions"), new { itemId = itemId, identity = identity, permissions = permissions }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Async permission write with the same body shape.
        /// </summary>
        public async Task SetDistributionGroupPermissionsAsync(int itemId, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupPermissions"), new { itemId = itemId, identity = identity, permissions = permissions });
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Out-of-office settings of a mailbox, keyed by itemId and identity just like the group
        /// calls.
        /// </summary>
        public ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineOutOfOffice> response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ExchangeOnlineOutOfOffice, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxOofSettings"), new { itemId = itemId, identity = identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async out-of-office read.
        /// </summary>
        public async Task<ExchangeOnlineOutOfOffice> GetMailboxOofSettingsAsync(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineOutOfOffice> response = await SendPostRequestAsync<ExchangeOnlineOutOfOffice, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxOofSettings"), new { itemId = itemId, identity = identity });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// The settings object travels under the settings field. Pairing this with
        /// GetMailboxOofSettings gives a read-modify-write cycle over one type.
        /// </summary>
        public void SetMailboxOofSettings(int itemId, string identity, ExchangeOnlineOutOfOffice settings)
        {
            ApiResponse response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxOofSettings"), new { itemId = itemId, identity = identity, settings = settings }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Async out-of-office write.
        /// </summary>
        public async Task SetMailboxOofSettingsAsync(int itemId, string identity, ExchangeOnlineOutOfOffice settings)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxOofSettings"), new { itemId = itemId, identity = identity, settings = settings });
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Reads a group's mail flow settings as one ExchangeOnlineDistributionGroupMailFlow
        /// object, which is also the type the matching set call sends.
        /// </summary>
        public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineDistributionGroupMailFlow> response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ExchangeOnlineDistributionGroupMailFlow, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupMailFlow"), new { itemId = itemId, identity = identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public async Task<ExchangeOnlineDistributionGroupMailFlow> GetDistributionGroupMailFlowAsync(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineDistributionGroupMailFlow> response = await SendPostRequestAsync<ExchangeOnlineDistributionGroupMailFlow, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupMailFlow"), new { itemId = itemId, identity = identity });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Sends the object under the mailFlow field. The property name is written out explicitly
        /// in the anonymous object, so renaming the parameter leaves the request unchanged.
        /// </summary>
        public void SetDistributionGroupMailFlow(int itemId, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            ApiResponse response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupMailFlow"), new { itemId = itemId, identity = identity, mailFlow = mailFlow }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Async mail flow write.
        /// </summary>
        public async Task SetDistributionGroupMailFlowAsync(int itemId, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupMailFlow"), new { itemId = itemId, identity = identity, mailFlow = mailFlow });
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Maps an Exchange Online identity to an int account id. The int is taken from Data with
        /// no client-side check and returned as is.
        /// </summary>
        public int GetAccountIdByEoIdentity(int itemId, string identity)
        {
            ApiResponse<int> response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/GetAccountIdByEoIdentity"), new { itemId = itemId, identity = identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async id lookup, with the same body as the blocking call.
        /// </summary>
        public async Task<int> GetAccountIdByEoIdentityAsync(int itemId, string identity)
        {
            ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/GetAccountIdByEoIdentity"), new { itemId = itemId, identity = identity });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Full account record for the identity, sent with the same body shape as the id lookup.
        /// </summary>
        public ExchangeOnlineAccount GetAccount(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineAccount> response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ExchangeOnlineAccount, object>(EnviromentHelper.GetUri("esExchangeOnline/GetAccount"), new { itemId = itemId, identity = identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async account read.
        /// </summary>
        public async Task<ExchangeOnlineAccount> GetAccountAsync(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineAccount> response = await SendPostRequestAsync<ExchangeOnlineAccount, object>(EnviromentHelper.GetUri("esExchangeOnline/GetAccount"), new { itemId = itemId, identity = identity });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// One page of mail contacts, filtered by filterColumn and filterValue and ordered by
        /// sortColumn. All six arguments reach the server unchanged, so a call with startRow 20 and
        /// maximumRows 10 sends exactly 20 and 10, and any range rule is left to the endpoint.
        /// </summary>
        public ExchangeOnlineContactsPaged GetMailContactsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // The body carries six fields, more than any other call here. Each property name must
            // match the endpoint's parameter name, and the same six names appear in the async
            // method.
            ApiResponse<ExchangeOnlineContactsPaged> response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ExchangeOnlineContactsPaged, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMailContactsPaged"), new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async page read with the same six fields.
        /// </summary>
        public async Task<ExchangeOnlineContactsPaged> GetMailContactsPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            ApiResponse<ExchangeOnlineContactsPaged> response = await SendPostRequestAsync<ExchangeOnlineContactsPaged, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMailContactsPaged"), new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Deletes the contact named by identity. Only success or an exception comes back.
        /// </summary>
        public void RemoveContact(int itemId, string identity)
        {
            ApiResponse response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveContact"), new { itemId = itemId, identity = identity }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Async delete.
        /// </summary>
        public async Task RemoveContactAsync(int itemId, string identity)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveContact"), new { itemId = itemId, identity = identity });
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Creates a contact from newContact. Unlike the other writes, the body has no identity
        /// field, only itemId and newContact.
        /// </summary>
        public void CreateContact(int itemId, ExchangeOnlineCreateContact newContact)
        {
            ApiResponse response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateContact"), new { itemId = itemId, newContact = newContact }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Async create, with the same two-field body.
        /// </summary>
        public async Task CreateContactAsync(int itemId, ExchangeOnlineCreateContact newContact)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateContact"), new { itemId = itemId, newContact = newContact });
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Reads one contact. The returned ExchangeOnlineContact is the same type SetContact sends,
        /// so it can be edited and passed back.
        /// </summary>
        public ExchangeOnlineContact GetContact(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineContact> response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ExchangeOnlineContact, object>(EnviromentHelper.GetUri("esExchangeOnline/GetContact"), new { itemId = itemId, identity = identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async contact read.
        /// </summary>
        public async Task<ExchangeOnlineContact> GetContactAsync(int itemId, string identity)
        {
            ApiResponse<ExchangeOnlineContact> response = await SendPostRequestAsync<ExchangeOnlineContact, object>(EnviromentHelper.GetUri("esExchangeOnline/GetContact"), new { itemId = itemId, identity = identity });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Updates a contact: identity picks the target, and contact carries the new values under
        /// the contact field.
        /// </summary>
        public void SetContact(int itemId, string identity, ExchangeOnlineContact contact)
        {
            // Wrapped in RunSync like the other blocking writes, so the method returns only after
            // the response arrives. A failed response is thrown rather than returned.
            ApiResponse response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetContact"), new { itemId = itemId, identity = identity, contact = contact }));
            if (!response.IsSuccess)
                throw response.GetException();
        }
    }
}
