/*
 * Exposes mailbox, group and forwarding operations for Exchange Online items as remote calls, one
 * sync/async pair per server route. Every method builds a URI from a relative route via
 * EnviromentHelper.GetUri, posts an anonymous object whose property names equal the parameter
 * names, and then checks IsSuccess on the response. Failed responses are thrown through
 * GetException; successful getters return Data, and successful save methods return nothing. The
 * synchronous member of each pair wraps the same SendPostRequestAsync call in
 * AsyncHelpers.RunSync, so both members of a pair hit the identical route with the identical body.
 * The methods share no state of their own and may be called in any order.
 */
using TalleRex.Base.BaseProxy.Helpers;

#region Using Directives

using System;

using System.Threading.Tasks;

using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.ExchangeOnlineServices;

#endregion

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esExchangeOnline : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        #region Service methods

        /// <summary>
        /// Returns the folder access entries for the contacts of the mailbox named by mailboxName
        /// within item itemId. It is the blocking twin of GetMailboxContactsAccessUsersAsync and
        /// posts the same body to the same route.
        /// </summary>
        public ExchangeOnlineMailboxFolderAccessItem[] GetMailboxContactsAccessUsers(int itemId, string mailboxName)
        {
            // RunSync takes a lambda that starts the request and returns its response directly, so
            // the calling thread waits for the whole round trip. The route string is repeated in
            // the async twin, so renaming the endpoint means changing both places.
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ExchangeOnlineMailboxFolderAccessItem[], object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetMailboxContactsAccessUsers"), new { itemId = itemId, mailboxName = mailboxName }));
            // IsSuccess must be tested before Data is read, so that a failed call reaches the
            // caller as the exception from GetException rather than as a returned value.
            if (!__response.IsSuccess) { throw __response.GetException(); }
            // Data is returned as received, with no copy, filtering or null check added here; an
            // empty or null array from the server passes straight through.
            return __response.Data;
        }

        /// <summary>
        /// Non-blocking form of GetMailboxContactsAccessUsers; awaiting it yields the same array or
        /// throws the same exception on failure.
        /// </summary>
        public async Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxContactsAccessUsersAsync(int itemId, string mailboxName)
        {
            // The request is awaited directly instead of going through RunSync, which is the only
            // difference from the synchronous version.
            var __response = await this.SendPostRequestAsync<ExchangeOnlineMailboxFolderAccessItem[], object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetMailboxContactsAccessUsers"), new { itemId = itemId, mailboxName = mailboxName });
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Requests one page of distribution groups for item itemId. The filter, sort and paging
        /// arguments are not checked or adjusted here, so a negative startRow or a zero maximumRows
        /// reaches the server unchanged.
        /// </summary>
        public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // All six arguments become properties of one body object. For example, a call with (5,
            // "DisplayName", "sales", "DisplayName", 0, 20) posts itemId 5, filterColumn
            // "DisplayName", filterValue "sales", sortColumn "DisplayName", startRow 0 and
            // maximumRows 20.
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ExchangeOnlineDistributionGroupsPaged, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineDistributionGroups"), new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Async twin of GetExchangeOnlineDistributionGroups with the same parameters, route and
        /// paged result type.
        /// </summary>
        public async Task<ExchangeOnlineDistributionGroupsPaged> GetExchangeOnlineDistributionGroupsAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var __response = await this.SendPostRequestAsync<ExchangeOnlineDistributionGroupsPaged, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineDistributionGroups"), new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows });
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Has the same parameter list and the same ExchangeOnlineDistributionGroupsPaged result
        /// type as GetExchangeOnlineDistributionGroups. Only the route differs, so the caller picks
        /// the kind of group listed by choosing the method, not by passing any argument.
        /// </summary>
        public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineMailEnabledSecurityGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ExchangeOnlineDistributionGroupsPaged, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailEnabledSecurityGroups"), new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Async twin of GetExchangeOnlineMailEnabledSecurityGroups, posting to the same route with
        /// the same paging body.
        /// </summary>
        public async Task<ExchangeOnlineDistributionGroupsPaged> GetExchangeOnlineMailEnabledSecurityGroupsAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var __response = await this.SendPostRequestAsync<ExchangeOnlineDistributionGroupsPaged, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailEnabledSecurityGroups"), new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows });
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Fetches the group memberships of one mailbox. SaveMailboxMemberOf writes memberships
        /// back, but with a different type, ExchangeOnlineMailboxMemberOfUpdate.
        /// </summary>
        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName)
        {
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ExchangeOnlineMailboxMemberOf, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetMailboxMemberOf"), new { itemId = itemId, mailboxName = mailboxName }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Awaitable form of GetMailboxMemberOf; it returns or throws exactly as the synchronous
        /// form does.
        /// </summary>
        public async Task<ExchangeOnlineMailboxMemberOf> GetMailboxMemberOfAsync(int itemId, string mailboxName)
        {
            var __response = await this.SendPostRequestAsync<ExchangeOnlineMailboxMemberOf, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetMailboxMemberOf"), new { itemId = itemId, mailboxName = mailboxName });
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Sends the general settings for one mailbox. The method returns nothing, so completing
        /// without an exception is the only sign that the server accepted the data.
        /// </summary>
        public void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, ExchangeOnlineMailboxGeneral generalInfo)
        {
            // The non-generic SendPostRequestAsync overload is used because no result body is
            // expected; only IsSuccess and GetException are consulted.
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveExchangeOnlineMailboxGeneralData"), new { itemId = itemId, mailboxName = mailboxName, generalInfo = generalInfo }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Async counterpart of SaveExchangeOnlineMailboxGeneralData, with the same route, body and
        /// failure handling.
        /// </summary>
        public async Task SaveExchangeOnlineMailboxGeneralDataAsync(int itemId, string mailboxName, ExchangeOnlineMailboxGeneral generalInfo)
        {
            var __response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveExchangeOnlineMailboxGeneralData"), new { itemId = itemId, mailboxName = mailboxName, generalInfo = generalInfo });
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Writes the custom attributes of a mailbox. The attributes object travels under the body
        /// property name "attributes", matching the parameter name.
        /// </summary>
        public void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveExchangeOnlineMailboxCustomAttributes"), new { itemId = itemId, mailboxName = mailboxName, attributes = attributes }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Async form of SaveExchangeOnlineMailboxCustomAttributes.
        /// </summary>
        public async Task SaveExchangeOnlineMailboxCustomAttributesAsync(int itemId, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            var __response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveExchangeOnlineMailboxCustomAttributes"), new { itemId = itemId, mailboxName = mailboxName, attributes = attributes });
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Saves contact details for a mailbox; the argument is posted under the property name
        /// "contact".
        /// </summary>
        public void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, ExchangeOnlineMailboxContactInformation contact)
        {
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveExchangeOnlineMailboxContactInformation"), new { itemId = itemId, mailboxName = mailboxName, contact = contact }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Awaitable version of SaveExchangeOnlineMailboxContactInformation; a failure is thrown
        /// when the task is awaited.
        /// </summary>
        public async Task SaveExchangeOnlineMailboxContactInformationAsync(int itemId, string mailboxName, ExchangeOnlineMailboxContactInformation contact)
        {
            var __response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveExchangeOnlineMailboxContactInformation"), new { itemId = itemId, mailboxName = mailboxName, contact = contact });
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Saves mail tip settings for a mailbox; the ExchangeOnlineMailboxMailTips argument is
        /// posted as "tip".
        /// </summary>
        public void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip)
        {
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveExchangeOnlineMailboxTip"), new { itemId = itemId, mailboxName = mailboxName, tip = tip }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Async twin of SaveExchangeOnlineMailboxTip.
        /// </summary>
        public async Task SaveExchangeOnlineMailboxTipAsync(int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip)
        {
            var __response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveExchangeOnlineMailboxTip"), new { itemId = itemId, mailboxName = mailboxName, tip = tip });
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// The only save method here that takes an extra accountId next to itemId and mailboxName.
        /// The addresses array is posted as one property, so the whole set goes in a single
        /// request.
        /// </summary>
        public void SaveMailBoxAddresses(int itemId, string mailboxName, ExchangeOnlineEmailAddress[] addresses, int accountId)
        {
            // The body carries four properties, and accountId follows the array, in the same order
            // as the parameters.
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveMailBoxAddresses"), new { itemId = itemId, mailboxName = mailboxName, addresses = addresses, accountId = accountId }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Async form of SaveMailBoxAddresses with the same four-property body.
        /// </summary>
        public async Task SaveMailBoxAddressesAsync(int itemId, string mailboxName, ExchangeOnlineEmailAddress[] addresses, int accountId)
        {
            var __response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveMailBoxAddresses"), new { itemId = itemId, mailboxName = mailboxName, addresses = addresses, accountId = accountId });
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Posts an organization update for the mailbox, using
        /// ExchangeOnlineMailboxOrganizationUpdate rather than a read model type.
        /// </summary>
        public void SaveMailboxOrganization(int itemId, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveMailboxOrganization"), new { itemId = itemId, mailboxName = mailboxName, organization = organization }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Awaitable version of SaveMailboxOrganization.
        /// </summary>
        public async Task SaveMailboxOrganizationAsync(int itemId, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            var __response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveMailboxOrganization"), new { itemId = itemId, mailboxName = mailboxName, organization = organization });
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Sends a delegation update for the mailbox under the property name "delegation".
        /// </summary>
        public void SaveMailboxDelegation(int itemId, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveMailboxDelegation"), new { itemId = itemId, mailboxName = mailboxName, delegation = delegation }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Async twin of SaveMailboxDelegation.
        /// </summary>
        public async Task SaveMailboxDelegationAsync(int itemId, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            var __response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveMailboxDelegation"), new { itemId = itemId, mailboxName = mailboxName, delegation = delegation });
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Identifies the mailbox by accountName instead of mailboxName, so the body property is
        /// "accountName". All forwarding values are sent even when enableForwarding is false,
        /// because nothing here drops or clears them.
        /// </summary>
        public void SetForwardingAddress(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress, bool forwardToBoth)
        {
            // The six flags and names are posted together in one request, so the forwarding
            // target, the SMTP address and forwardToBoth are set in a single call instead of
            // separate ones.
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SetForwardingAddress"), new { itemId = itemId, accountName = accountName, enableForwarding = enableForwarding, forwardingAccountName = forwardingAccountName, forwardingSmtpAddress = forwardingSmtpAddress, forwardToBoth = forwardToBoth }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Async form of SetForwardingAddress; it posts the same six-property body.
        /// </summary>
        public async Task SetForwardingAddressAsync(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress, bool forwardToBoth)
        {
            var __response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SetForwardingAddress"), new { itemId = itemId, accountName = accountName, enableForwarding = enableForwarding, forwardingAccountName = forwardingAccountName, forwardingSmtpAddress = forwardingSmtpAddress, forwardToBoth = forwardToBoth });
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Writes membership changes for a mailbox as one ExchangeOnlineMailboxMemberOfUpdate
        /// object named "memberOfList".
        /// </summary>
        public void SaveMailboxMemberOf(int itemId, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveMailboxMemberOf"), new { itemId = itemId, mailboxName = mailboxName, memberOfList = memberOfList }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Awaitable version of SaveMailboxMemberOf.
        /// </summary>
        public async Task SaveMailboxMemberOfAsync(int itemId, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            var __response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esExchangeOnline/SaveMailboxMemberOf"), new { itemId = itemId, mailboxName = mailboxName, memberOfList = memberOfList });
            if (!__response.IsSuccess) { throw __response.GetException(); }
        }

        /// <summary>
        /// Reads the feature settings of a mailbox into an ExchangeOnlineMailoboxFeatures object;
        /// the type name is used exactly as declared.
        /// </summary>
        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName)
        {
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ExchangeOnlineMailoboxFeatures, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetMailboxFeatures"), new { itemId = itemId, mailboxName = mailboxName }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Async twin of GetMailboxFeatures.
        /// </summary>
        public async Task<ExchangeOnlineMailoboxFeatures> GetMailboxFeaturesAsync(int itemId, string mailboxName)
        {
            var __response = await this.SendPostRequestAsync<ExchangeOnlineMailoboxFeatures, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetMailboxFeatures"), new { itemId = itemId, mailboxName = mailboxName });
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Takes the same arguments and returns the same type as GetMailboxFeatures but posts to a
        /// separate route, so the two can be swapped at a call site without any other change.
        /// </summary>
        public ExchangeOnlineMailoboxFeatures GetMailboxFeaturesWithUsingOwnRunSpace(int itemId, string mailboxName)
        {
            // Differs from the GetMailboxFeatures body only in the route string passed to GetUri.
            var __response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ExchangeOnlineMailoboxFeatures, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetMailboxFeaturesWithUsingOwnRunSpace"), new { itemId = itemId, mailboxName = mailboxName }));
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        /// <summary>
        /// Awaitable form of GetMailboxFeaturesWithUsingOwnRunSpace; it returns Data or throws the
        /// exception from GetException.
        /// </summary>
        public async Task<ExchangeOnlineMailoboxFeatures> GetMailboxFeaturesWithUsingOwnRunSpaceAsync(int itemId, string mailboxName)
        {
            var __response = await this.SendPostRequestAsync<ExchangeOnlineMailoboxFeatures, object>(this.EnviromentHelper.GetUri("esExchangeOnline/GetMailboxFeaturesWithUsingOwnRunSpace"), new { itemId = itemId, mailboxName = mailboxName });
            if (!__response.IsSuccess) { throw __response.GetException(); }
            return __response.Data;
        }

        #endregion
    }
}
