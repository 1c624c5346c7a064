/*
 * Wraps the service proxy's Begin/End asynchronous pairs as awaitable Task methods for transport
 * rules, dynamic distribution groups and their settings, RMS templates, OME configuration, data
 * classifications, accounts, paged mailbox and public folder lists, and mailbox details. Each
 * method hands its arguments to Task.Factory.FromAsync, which calls the matching Begin method,
 * then calls the End method when the call completes and puts End's return value into the task. No
 * state is shared between the wrappers, and none checks or changes its inputs or results. Any
 * exception from Begin or End comes out where the caller awaits the returned task.
 */
using System;
using System.Threading.Tasks;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer
{
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract
    {
        /// <summary>
        /// Updates a transport rule. The generic arguments &lt;int, ExchangeOnlineTransportRule,
        /// bool&gt; pick the FromAsync overload whose Begin delegate takes (int,
        /// ExchangeOnlineTransportRule, AsyncCallback, object), so BeginUpdateTransportRule must
        /// keep that signature for this to compile. The awaited bool is whatever
        /// EndUpdateTransportRule returns.
        /// </summary>
        public async Task<bool> UpdateTransportRuleAsync(int itemId, ExchangeOnlineTransportRule rule)
        {
            // No argument named object state is passed here, so TaskCreationOptions.None binds to
            // the object state parameter and reaches Begin as a boxed async-state value. The task
            // is created with default options.
            return await Task.Factory.FromAsync<int, ExchangeOnlineTransportRule, bool>(
                BeginUpdateTransportRule,
                EndUpdateTransportRule,
                itemId, rule,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Removes a rule by identity. The identity string is forwarded as given, including null or
        /// empty. This wrapper never validates it, so any rejection comes from the service through
        /// EndRemoveTransportRule.
        /// </summary>
        public async Task<bool> RemoveTransportRuleAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, bool>(
                BeginRemoveTransportRule,
                EndRemoveTransportRule,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Enabling and disabling are separate, independent round trips. Nothing here orders two
        /// pending calls for the same identity, so if both are in flight their completion order is
        /// not set by this code.
        /// </summary>
        public async Task<bool> EnableTransportRuleAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, bool>(
                BeginEnableTransportRule,
                EndEnableTransportRule,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Mirrors EnableTransportRuleAsync. Only the Begin/End pair differs, and the bool comes
        /// from EndDisableTransportRule.
        /// </summary>
        public async Task<bool> DisableTransportRuleAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, bool>(
                BeginDisableTransportRule,
                EndDisableTransportRule,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Uses the three-argument FromAsync overload, the largest that takes arguments directly.
        /// moveDown is the third argument and TaskCreationOptions.None again fills the state slot.
        /// </summary>
        public async Task<bool> MoveTransportRuleAsync(int itemId, string identity, bool moveDown)
        {
            return await Task.Factory.FromAsync<int, string, bool, bool>(
                BeginMoveTransportRule,
                EndMoveTransportRule,
                itemId, identity, moveDown,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Single-argument overload: only itemId goes to Begin. The array from End is returned
        /// as-is, with no null check or copy here.
        /// </summary>
        public async Task<ExchangeOnlineDynamicDistributionGroup[]> GetExchangeOnlineDynamicDistributionGroupsAsync(int itemId)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineDynamicDistributionGroup[]>(
                BeginGetExchangeOnlineDynamicDistributionGroups,
                EndGetExchangeOnlineDynamicDistributionGroups,
                itemId,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Fetches one dynamic distribution group by identity. This is the read counterpart of the
        /// list call above.
        /// </summary>
        public async Task<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroupAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineDynamicDistributionGroup>(
                BeginGetExchangeOnlineDynamicDistributionGroup,
                EndGetExchangeOnlineDynamicDistributionGroup,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// The string result comes straight from EndCreateExchangeOnlineDynamicDistributionGroup.
        /// The wrapper does not inspect it or treat any value as failure.
        /// </summary>
        public async Task<string> CreateExchangeOnlineDynamicDistributionGroupAsync(int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineDynamicDistributionGroup, string>(
                BeginCreateExchangeOnlineDynamicDistributionGroup,
                EndCreateExchangeOnlineDynamicDistributionGroup,
                itemId, group,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Sends the whole group object through Begin. Whatever fields it carries are serialized by
        /// the proxy, not by this method.
        /// </summary>
        public async Task<bool> UpdateExchangeOnlineDynamicDistributionGroupAsync(int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineDynamicDistributionGroup, bool>(
                BeginUpdateExchangeOnlineDynamicDistributionGroup,
                EndUpdateExchangeOnlineDynamicDistributionGroup,
                itemId, group,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// The bool from End is the only outcome reported. A false result is returned, not thrown.
        /// </summary>
        public async Task<bool> RemoveExchangeOnlineDynamicDistributionGroupAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, bool>(
                BeginRemoveExchangeOnlineDynamicDistributionGroup,
                EndRemoveExchangeOnlineDynamicDistributionGroup,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// The Get/Update pairs from here to email options share one shape. Get takes (itemId,
        /// identity) and returns a settings object; Update takes (itemId, settings object) and
        /// returns a bool. The Get result has the type Update accepts, but the wrapper does not
        /// require round-tripping.
        /// </summary>
        public async Task<ExchangeOnlineDynamicDistributionGroupMailTip> GetDynamicDistributionGroupMailTipAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineDynamicDistributionGroupMailTip>(
                BeginGetDynamicDistributionGroupMailTip,
                EndGetDynamicDistributionGroupMailTip,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// The parameter is named group but is the mail tip settings object. The identity the
        /// update targets is not passed separately and must come from that object or the service
        /// side.
        /// </summary>
        public async Task<bool> UpdateDynamicDistributionGroupMailTipAsync(int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineDynamicDistributionGroupMailTip, bool>(
                BeginUpdateDynamicDistributionGroupMailTip,
                EndUpdateDynamicDistributionGroupMailTip,
                itemId, group,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Same pattern as the mail tip getter, bound to the delivery management Begin/End pair.
        /// </summary>
        public async Task<ExchangeOnlineDynamicDistributionGroupDeliveryManagement> GetDynamicDistributionGroupDeliveryManagementAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineDynamicDistributionGroupDeliveryManagement>(
                BeginGetDynamicDistributionGroupDeliveryManagement,
                EndGetDynamicDistributionGroupDeliveryManagement,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Each update is one call. Calling several settings updates for the same group does not
        /// batch them, and each can succeed or fail on its own.
        /// </summary>
        public async Task<bool> UpdateDynamicDistributionGroupDeliveryManagementAsync(int itemId, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineDynamicDistributionGroupDeliveryManagement, bool>(
                BeginUpdateDynamicDistributionGroupDeliveryManagement,
                EndUpdateDynamicDistributionGroupDeliveryManagement,
                itemId, group,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Delegation read; the result type matches the parameter of
        /// UpdateDynamicDistributionGroupDelegationAsync.
        /// </summary>
        public async Task<ExchangeOnlineDynamicDistributionGroupDelegation> GetDynamicDistributionGroupDelegationAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineDynamicDistributionGroupDelegation>(
                BeginGetDynamicDistributionGroupDelegation,
                EndGetDynamicDistributionGroupDelegation,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Forwards the delegation object unchanged; the bool is from
        /// EndUpdateDynamicDistributionGroupDelegation.
        /// </summary>
        public async Task<bool> UpdateDynamicDistributionGroupDelegationAsync(int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineDynamicDistributionGroupDelegation, bool>(
                BeginUpdateDynamicDistributionGroupDelegation,
                EndUpdateDynamicDistributionGroupDelegation,
                itemId, group,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Message approval read, keyed by itemId and identity.
        /// </summary>
        public async Task<ExchangeOnlineDynamicDistributionGroupMessageApproval> GetDynamicDistributionGroupMessageApprovalAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineDynamicDistributionGroupMessageApproval>(
                BeginGetDynamicDistributionGroupMessageApproval,
                EndGetDynamicDistributionGroupMessageApproval,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Message approval write; same two-argument overload as the other updates.
        /// </summary>
        public async Task<bool> UpdateDynamicDistributionGroupMessageApprovalAsync(int itemId, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineDynamicDistributionGroupMessageApproval, bool>(
                BeginUpdateDynamicDistributionGroupMessageApproval,
                EndUpdateDynamicDistributionGroupMessageApproval,
                itemId, group,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Email options read.
        /// </summary>
        public async Task<ExchangeOnlineDynamicDistributionGroupEmailOptions> GetDynamicDistributionGroupEmailOptionsAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineDynamicDistributionGroupEmailOptions>(
                BeginGetDynamicDistributionGroupEmailOptions,
                EndGetDynamicDistributionGroupEmailOptions,
                itemId, identity,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Email options write; the last of the Get/Update pairs.
        /// </summary>
        public async Task<bool> UpdateDynamicDistributionGroupEmailOptionsAsync(int itemId, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineDynamicDistributionGroupEmailOptions, bool>(
                BeginUpdateDynamicDistributionGroupEmailOptions,
                EndUpdateDynamicDistributionGroupEmailOptions,
                itemId, group,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Takes only itemId. The result is an array of templates despite the singular method name.
        /// </summary>
        public async Task<ExchangeOnlineRMSTemplate[]> GetRMSTemplateAsync(int itemId)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineRMSTemplate[]>(
                BeginGetRMSTemplate,
                EndGetRMSTemplate,
                itemId,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Same one-argument shape, returning OME configuration entries.
        /// </summary>
        public async Task<ExchangeOnlineOMEConfiguration[]> GetOMEConfigurationAsync(int itemId)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineOMEConfiguration[]>(
                BeginGetOMEConfiguration,
                EndGetOMEConfiguration,
                itemId,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Same one-argument shape, returning data classifications.
        /// </summary>
        public async Task<ExchangeOnlineDataClassification[]> GetDataClassificationAsync(int itemId)
        {
            return await Task.Factory.FromAsync<int, ExchangeOnlineDataClassification[]>(
                BeginGetDataClassification,
                EndGetDataClassification,
                itemId,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// accountTypes is passed as one string. Any list format inside it is interpreted by the
        /// service, not parsed here.
        /// </summary>
        public async Task<ExchangeAccount[]> GetExchangeOnlineAccountsAsync(int itemId, string accountTypes)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeAccount[]>(
                BeginGetExchangeOnlineAccounts,
                EndGetExchangeOnlineAccounts,
                itemId, accountTypes,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Both type arguments are int, so argument order matters. itemId is first and accountId
        /// second, and swapping them would still compile.
        /// </summary>
        public async Task<ExchangeAccount> GetAccountByIdAsync(int itemId, int accountId)
        {
            return await Task.Factory.FromAsync<int, int, ExchangeAccount>(
                BeginGetAccountById,
                EndGetAccountById,
                itemId, accountId,
                TaskCreationOptions.None
                );
        }

        /// <summary>
        /// Ten arguments exceed what FromAsync accepts directly, so a lambda captures them and
        /// calls Begin itself. Optional parameters default to writeErrorToLog true,
        /// populateEmailSecurity false and simpleVariant false, and are forwarded unchanged. For
        /// example, startRow 0 and maximumRows 20 reach Begin as 0 and 20 with no range check here.
        /// </summary>
        public async Task<ExchangeOnlineMailboxesPaged> GetExchangeOnlineMailboxesAsync(
            int itemId, 
            string accountTypes, 
            string filterColumn, 
            string filterValue,
            string sortColumn, 
            int startRow, 
            int maximumRows,
            bool writeErrorToLog = true, 
            bool populateEmailSecurity = false, 
            bool simpleVariant = false
        )
        {
            // FromAsync<TResult>(beginMethod, endMethod, state) supplies the AsyncCallback and
            // state to the lambda. The lambda must pass both on to Begin so the completion
            // callback fires and End is called. The trailing null is that state.
            return await Task.Factory.FromAsync<ExchangeOnlineMailboxesPaged>(
                (callback, state) => BeginGetExchangeOnlineMailboxes(
                    itemId,
                    accountTypes,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                    writeErrorToLog,
                    populateEmailSecurity,
                    simpleVariant,
                    callback,
                    state),
                EndGetExchangeOnlineMailboxes,
                null
            );
        }

        /// <summary>
        /// Uses the same lambda technique as the mailbox list, with six captured arguments and no
        /// optional flags.
        /// </summary>
        public async Task<ExchangeOnlinePublicFoldersPaged> GetExchangeOnlinePublicFoldersAsync(
            int itemId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows
        )
        {
            // Captured values are read when FromAsync invokes the lambda, which happens during
            // this call, before the await.
            return await Task.Factory.FromAsync<ExchangeOnlinePublicFoldersPaged>(
                (callback, state) => BeginGetExchangeOnlinePublicFolders(
                    itemId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                    callback,
                    state),
                EndGetExchangeOnlinePublicFolders,
                null
            );
        }

        /// <summary>
        /// Back to the two-argument overload: itemId and mailboxName are forwarded and the general
        /// data object comes from End.
        /// </summary>
        public async Task<ExchangeOnlineMailboxGeneral> GetExchangeOnlineMaiboxGeneralDataAsync(int itemId, string mailboxName)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineMailboxGeneral>(
                BeginGetExchangeOnlineMaiboxGeneralData,
                EndGetExchangeOnlineMaiboxGeneralData,
                itemId,
                mailboxName,
                TaskCreationOptions.None
            );
        }

        /// <summary>
        /// Same shape as the general data call, bound to the contact information pair.
        /// </summary>
        public async Task<ExchangeOnlineMailboxContactInformation> GetExchangeOnlineMaiboxContactInformationAsync(int itemId, string mailboxName)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineMailboxContactInformation>(
                BeginGetExchangeOnlineMaiboxContactInformation,
                EndGetExchangeOnlineMaiboxContactInformation,
                itemId,
                mailboxName,
                TaskCreationOptions.None
            );
        }

        /// <summary>
        /// Returns the mailbox's mail tips object. It is a different type from the dynamic group
        /// mail tip above.
        /// </summary>
        public async Task<ExchangeOnlineMailboxMailTips> GetExchangeOnlineMaiboxMailTipAsync(int itemId, string mailboxName)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineMailboxMailTips>(
                BeginGetExchangeOnlineMaiboxMailTip,
                EndGetExchangeOnlineMaiboxMailTip,
                itemId,
                mailboxName,
                TaskCreationOptions.None
            );
        }

        /// <summary>
        /// Keyed by identity rather than mailboxName. The address array from End is returned
        /// unchanged.
        /// </summary>
        public async Task<ExchangeOnlineEmailAddress[]> GetMailboxEmailAddressAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineEmailAddress[]>(
                BeginGetMailboxEmailAddress,
                EndGetMailboxEmailAddress,
                itemId, identity,
                TaskCreationOptions.None
            );
        }

        /// <summary>
        /// Last wrapper; same two-argument pattern, returning the mailbox's mail flow object.
        /// </summary>
        public async Task<ExchangeOnlineMailboxMailFlow> GetMailboxMailFlowAsync(int itemId, string identity)
        {
            return await Task.Factory.FromAsync<int, string, ExchangeOnlineMailboxMailFlow>(
                BeginGetMailboxMailFlow,
                EndGetMailboxMailFlow,
                itemId, identity,
                TaskCreationOptions.None
            );
        }
    }
}
