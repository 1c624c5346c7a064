/*
 * Exposes asynchronous operations for Exchange Online dynamic distribution groups and their
 * settings, mailbox full-access permissions, mailbox usage, Azure AD devices,
 * information-protection labels, templates, classifications and mail contacts. Every method is a
 * one-line pass-through: it hands its arguments unchanged to the same-named method on the
 * inherited Channel and returns that Task without awaiting it. This part of the class keeps no
 * state and imposes no call order, and it does no validation or null handling of its own.
 */
using System;
using System.Diagnostics;
using System.Web.Services;
using System.Xml.Serialization;

using TalleRex.Core.Web;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
    {
        /// <summary>
        /// DebuggerStepThrough, which every method here carries, tells the debugger not to stop
        /// inside these forwarding bodies when stepping.
        /// </summary>
        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroup[]> GetExchangeOnlineDynamicDistributionGroupsAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            // Because the channel's Task is returned directly rather than awaited, an exception
            // thrown synchronously by the channel call reaches the caller at once instead of being
            // stored in the returned Task. The same holds for every method below.
            return base.Channel.GetExchangeOnlineDynamicDistributionGroupsAsync(credentials, identity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<string> CreateExchangeOnlineDynamicDistributionGroupAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group)
        {
            // The string result is whatever the channel produces. Nothing here interprets or
            // checks it.
            return base.Channel.CreateExchangeOnlineDynamicDistributionGroupAsync(credentials, group);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> UpdateExchangeOnlineDynamicDistributionGroupAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group)
        {
            // The bool result of this method, and of the other Update and Remove methods, comes
            // straight from the channel. This layer adds no success check and does not throw on
            // false.
            return base.Channel.UpdateExchangeOnlineDynamicDistributionGroupAsync(credentials, group);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> RemoveExchangeOnlineDynamicDistributionGroupAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return base.Channel.RemoveExchangeOnlineDynamicDistributionGroupAsync(credentials, identity);
        }

        /// <summary>
        /// This method and the ones that follow form five Get/Update pairs, for mail tip, delivery
        /// management, delegation, message approval and email options. Each Get looks a group up by
        /// the identity string, and each Update takes the same type that its Get returns.
        /// </summary>
        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroupMailTip> GetDynamicDistributionGroupMailTipAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return base.Channel.GetDynamicDistributionGroupMailTipAsync(credentials, identity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupMailTipAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMailTip group)
        {
            return base.Channel.UpdateDynamicDistributionGroupMailTipAsync(credentials, group);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroupDeliveryManagement> GetDynamicDistributionGroupDeliveryManagementAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return base.Channel.GetDynamicDistributionGroupDeliveryManagementAsync(credentials, identity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupDeliveryManagementAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
        {
            return base.Channel.UpdateDynamicDistributionGroupDeliveryManagementAsync(credentials, group);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroupDelegation> GetDynamicDistributionGroupDelegationAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return base.Channel.GetDynamicDistributionGroupDelegationAsync(credentials, identity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupDelegationAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            return base.Channel.UpdateDynamicDistributionGroupDelegationAsync(credentials, group);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroupMessageApproval> GetDynamicDistributionGroupMessageApprovalAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return base.Channel.GetDynamicDistributionGroupMessageApprovalAsync(credentials, identity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupMessageApprovalAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            return base.Channel.UpdateDynamicDistributionGroupMessageApprovalAsync(credentials, group);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroupEmailOptions> GetDynamicDistributionGroupEmailOptionsAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return base.Channel.GetDynamicDistributionGroupEmailOptionsAsync(credentials, identity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupEmailOptionsAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            return base.Channel.UpdateDynamicDistributionGroupEmailOptionsAsync(credentials, group);
        }

        /// <summary>
        /// Unlike the Exchange calls, this one takes an OrganizationO365Settings rather than
        /// ExchangeOnlineCredentials. The AadDevice array is returned exactly as the channel gives
        /// it.
        /// </summary>
        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<AadDevice[]> GetAllDevicesAsync(OrganizationO365Settings o365Setting)
        {
            return base.Channel.GetAllDevicesAsync(o365Setting);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> AddMailboxPermissionFullAccessAsync(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity)
        {
            // Both identities are plain strings, so the compiler cannot catch a swap. Callers must
            // keep accessForIdentity first and accessByIdentity second, which matches the order
            // passed to the channel.
            return base.Channel.AddMailboxPermissionFullAccessAsync(credentials, accessForIdentity, accessByIdentity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> IsMailboxPermissionFullAccessExistAsync(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity)
        {
            // The existence check takes the same argument pair in the same order as the add call
            // above.
            return base.Channel.IsMailboxPermissionFullAccessExistAsync(credentials, accessForIdentity, accessByIdentity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineMailboxUsageLimitOnly> GetExchangeOnlineMailboxUsageAndLimitOnlyAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            return base.Channel.GetExchangeOnlineMailboxUsageAndLimitOnlyAsync(credentials, mailboxName);
        }

        /// <summary>
        /// The return attribute marks the byte-array result as base64Binary for XML serialization.
        /// The document bytes, label Guid, custom permissions and file extension all go to the
        /// channel as given, and no copy of the input array is made here.
        /// </summary>
        [DebuggerStepThrough()]
        [return: XmlElement(DataType = "base64Binary")]
        public System.Threading.Tasks.Task<byte[]> AddAipLabelAndProtectDocumentAsync(byte[] document, Guid labelId, CustomPermissions customPermissions, string fileExtension)
        {
            return base.Channel.AddAipLabelAndProtectDocumentAsync(document, labelId, customPermissions, fileExtension);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<Label[]> GetAipLabelsAsync()
        {
            // This is the only method in the file with no parameters, so no credentials or
            // settings are supplied at this layer.
            return base.Channel.GetAipLabelsAsync();
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineRMSTemplate[]> GetRMSTemplateAsync(ExchangeOnlineCredentials credentials)
        {
            // This method, GetOMEConfigurationAsync and GetDataClassificationAsync each take only
            // the credentials and return an array from the channel. An empty result is not
            // normalised here.
            return base.Channel.GetRMSTemplateAsync(credentials);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineOMEConfiguration[]> GetOMEConfigurationAsync(ExchangeOnlineCredentials credentials)
        {
            return base.Channel.GetOMEConfigurationAsync(credentials);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineDataClassification[]> GetDataClassificationAsync(ExchangeOnlineCredentials credentials)
        {
            return base.Channel.GetDataClassificationAsync(credentials);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<bool> ContactExistWithEmailAsync(ExchangeOnlineCredentials credentials, string email)
        {
            // The email string is forwarded without trimming or format checks, and the bool answer
            // comes from the channel.
            return base.Channel.ContactExistWithEmailAsync(credentials, email);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineContactsTableItem[]> GetMailContactsAsync(ExchangeOnlineCredentials credentials, long filter)
        {
            // The long filter is forwarded without interpretation, so its meaning is set entirely
            // by the channel.
            return base.Channel.GetMailContactsAsync(credentials, filter);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task RemoveContactAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            // Removing, creating and setting a contact return a plain Task with no result. Success
            // shows only as the task completing, and failure only as a fault.
            return base.Channel.RemoveContactAsync(credentials, identity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task CreateContactAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateContact newContact)
        {
            return base.Channel.CreateContactAsync(credentials, newContact);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineContact> GetContactAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            // The contact object is returned as the channel produced it. No null check is made
            // when the identity matches nothing.
            return base.Channel.GetContactAsync(credentials, identity);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task SetContactAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContact contact)
        {
            // The identity is passed separately from the contact object, and both are forwarded as
            // given. This layer does not reconcile the two.
            return base.Channel.SetContactAsync(credentials, identity, contact);
        }

        [DebuggerStepThrough()]
        public System.Threading.Tasks.Task<ExchangeOnlineContactMailFlow> GetContactMailFlowAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            // Mail-flow settings are fetched by identity as a separate object from
            // GetContactAsync, so reading both needs two channel calls.
            return base.Channel.GetContactMailFlowAsync(credentials, identity);
        }
    }
}
