/*
 * Gives the asynchronous mailbox-detail operations of IesExchangeOnlineContract a client-side
 * implementation on top of ServiceProxy. Each method hands its operation name and arguments to
 * base.InvokeTaskAsync, awaits the object array that comes back, and casts its first element to
 * the declared result type. The methods share no state and can be called in any order. None of
 * them checks its arguments before forwarding them.
 */
namespace TalleRex.EnterpriseServer
{
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Threading.Tasks;
    using TalleRex.Core;
    using TalleRex.Core.Web;
    using TalleRex.Providers;


    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
        /// <summary>
        /// These methods are explicit interface implementations, so callers reach them only through
        /// an IesExchangeOnlineContract reference, not through an esExchangeOnline variable. The
        /// string literal is the operation name sent, and it is written out separately from the
        /// member name. Renaming the method therefore leaves the call unchanged, and both must stay
        /// in step by hand.
        /// </summary>
        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName) {
            // The object array is positional: itemId goes first and mailboxName second, so
            // reordering its elements changes what each one is sent as.
            object[] results = await base.InvokeTaskAsync("GetExchangeOnlineMaiboxGeneralData", new object[] {
                        itemId,
                        mailboxName});
            // Only element 0 of the results is read. A plain cast throws InvalidCastException if
            // that element holds another type, while a null reference passes through to the caller
            // as null.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral)(results[0]));
        }

        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName) {
            object[] results = await base.InvokeTaskAsync("GetExchangeOnlineMaiboxContactInformation", new object[] {
                        itemId,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation)(results[0]));
        }

        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName) {
            object[] results = await base.InvokeTaskAsync("GetExchangeOnlineMaiboxMailTip", new object[] {
                        itemId,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips)(results[0]));
        }

        /// <summary>
        /// Unlike most of its neighbours, this operation takes an identity argument rather than a
        /// mailboxName, and that value is forwarded unchanged in the second slot.
        /// </summary>
        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[]> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetMailboxEmailAddress(int itemId, string identity) {
            object[] results = await base.InvokeTaskAsync("GetMailboxEmailAddress", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[])(results[0]));
        }

        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetMailboxMailFlow(int itemId, string identity) {
            object[] results = await base.InvokeTaskAsync("GetMailboxMailFlow", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow)(results[0]));
        }

        /// <summary>
        /// The call is awaited only so that its completion or exception reaches the caller. Any
        /// returned values are discarded because the task carries no result.
        /// </summary>
        async System.Threading.Tasks.Task TalleRex.EnterpriseServer.IesExchangeOnlineContract.SetMailboxMailFlow(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow mailFlow) {
            await base.InvokeTaskAsync("SetMailboxMailFlow", new object[] {
                        itemId,
                        identity,
                        mailFlow});
        }

        /// <summary>
        /// The accountTypeId is forwarded as is, with no range check here.
        /// </summary>
        async System.Threading.Tasks.Task<int> TalleRex.EnterpriseServer.IesExchangeOnlineContract.SetMailboxType(int itemId, string identity, int accountTypeId) {
            object[] results = await base.InvokeTaskAsync("SetMailboxType", new object[] {
                        itemId,
                        identity,
                        accountTypeId});
            // Unboxing a null or a non-int element to int throws at this point. A response with no
            // value therefore fails as an exception instead of yielding 0.
            return ((int)(results[0]));
        }

        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganization> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetMailboxOrganization(int itemId, string mailboxName) {
            object[] results = await base.InvokeTaskAsync("GetMailboxOrganization", new object[] {
                        itemId,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganization)(results[0]));
        }

        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsage> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetMailboxUsage(int itemId, string mailboxName) {
            object[] results = await base.InvokeTaskAsync("GetMailboxUsage", new object[] {
                        itemId,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsage)(results[0]));
        }

        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegation> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetMailboxDelegation(int itemId, string mailboxName) {
            object[] results = await base.InvokeTaskAsync("GetMailboxDelegation", new object[] {
                        itemId,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegation)(results[0]));
        }

        /// <summary>
        /// This is the only operation here with paging and filtering arguments. The six values are
        /// sent in the order shown, and startRow and maximumRows are not bounded or validated
        /// locally.
        /// </summary>
        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupsPaged> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetExchangeOnlineDistributionGroups(
                    int itemId, 
                    string filterColumn, 
                    string filterValue, 
                    string sortColumn, 
                    int startRow, 
                    int maximumRows) {
            // The array order must match the parameter list. For example, with startRow 20 and
            // maximumRows 10, 20 sits at index 4 and 10 at index 5.
            object[] results = await base.InvokeTaskAsync("GetExchangeOnlineDistributionGroups", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            // Whatever paging the reply reflects comes back in this single object, which is cast
            // like every other result.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupsPaged)(results[0]));
        }

        async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf> TalleRex.EnterpriseServer.IesExchangeOnlineContract.GetMailboxMemberOf(int itemId, string mailboxName) {
            object[] results = await base.InvokeTaskAsync("GetMailboxMemberOf", new object[] {
                        itemId,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf)(results[0]));
        }

        /// <summary>
        /// generalInfo is passed by reference inside the argument array with no null check. Like
        /// SetMailboxMailFlow, this method completes only when the awaited call does.
        /// </summary>
        async System.Threading.Tasks.Task TalleRex.EnterpriseServer.IesExchangeOnlineContract.SetMailboxGeneralSettings(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral generalInfo) {
            await base.InvokeTaskAsync("SetMailboxGeneralSettings", new object[] {
                        itemId,
                        mailboxName,
                        generalInfo});
        }
    }
}
