/*
 * Thin async client calls for mailbox rules and transport rules, implemented as part of a partial
 * class that derives from HostingServiceProviderWebServiceProxy. Every method builds an object
 * array from its parameters, in parameter order, and passes it with a fixed operation-name string
 * to the inherited InvokeTaskAsync. It awaits the returned object array and casts its first
 * element to the method's return type. No method keeps state of its own or depends on another
 * being called first.
 */
using System;
using System.Web.Services;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using System.ServiceModel.Dispatcher;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, TalleRex.Providers.MicrosoftOnline.IMicrosoftOnlineServicesContract
    {
        #region IMicrosoftOnlineServicesContract implementation

        /// <summary>
        /// The four arguments go in the array in the order credentials, organizationId,
        /// accountName, rule. The string result is the first element of the reply; a null element
        /// yields a null string, and an element of another type throws InvalidCastException at the
        /// cast.
        /// </summary>
        public async System.Threading.Tasks.Task<string> CreateMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule rule)
        {
            object[] results = await this.InvokeTaskAsync("CreateMailboxRule", new object[] {
                    credentials,
                    organizationId,
                    accountName,
                    rule});
            return ((string)(results[0]));
        }

        /// <summary>
        /// Only the credentials are sent, with no organization or account argument, unlike the
        /// mailbox rule calls around it. A null first element is returned as a null array rather
        /// than an empty one.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[]> GetMessageClassificationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials)
        {
            object[] results = await this.InvokeTaskAsync("GetMessageClassification", new object[] {
                    credentials});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[])(results[0]));
        }

        /// <summary>
        /// The organizationid parameter fills the second slot, the same position organizationId
        /// takes in CreateMailboxRuleAsync. Identity is the fourth element.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[]> GetMailboxRulesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationid, string accountName, string identity)
        {
            object[] results = await this.InvokeTaskAsync("GetMailboxRules", new object[] {
                    credentials,
                    organizationid,
                    accountName,
                    identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[])(results[0]));
        }

        /// <summary>
        /// Unlike the create and get mailbox calls, no organization id is sent, only credentials,
        /// accountName and identity. The result is unboxed to bool, so a null first element throws
        /// NullReferenceException instead of reading as false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> EnableMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName, string identity)
        {
            object[] results = await this.InvokeTaskAsync("EnableMailboxRule", new object[] {
                    credentials,
                    accountName,
                    identity});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Same argument layout and bool unboxing as EnableMailboxRuleAsync; only the operation
        /// name differs.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> DisableMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName, string identity)
        {
            object[] results = await this.InvokeTaskAsync("DisableMailboxRule", new object[] {
                    credentials,
                    accountName,
                    identity});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The getOnlyBasicInfo flag is boxed into the third slot of the array.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[]> GetTransportRulesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, bool getOnlyBasicInfo)
        {
            object[] results = await this.InvokeTaskAsync("GetTransportRules", new object[] {
                    credentials,
                    identity,
                    getOnlyBasicInfo});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[])(results[0]));
        }

        /// <summary>
        /// The whole rule object travels as the second element. The reply's first element is cast
        /// to string.
        /// </summary>
        public async System.Threading.Tasks.Task<string> CreateTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule)
        {
            object[] results = await this.InvokeTaskAsync("CreateTransportRule", new object[] {
                    credentials,
                    rule});
            return ((string)(results[0]));
        }

        /// <summary>
        /// No separate identity argument is passed, so whatever identifies the rule must be carried
        /// inside the rule object itself.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule)
        {
            object[] results = await this.InvokeTaskAsync("UpdateTransportRule", new object[] {
                    credentials,
                    rule});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Removal is addressed by identity alone after the credentials. The bool result is
        /// unboxed, so a null reply element throws.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> RemoveTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await this.InvokeTaskAsync("RemoveTransportRule", new object[] {
                    credentials,
                    identity});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Same two-argument shape as RemoveTransportRuleAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> EnableTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await this.InvokeTaskAsync("EnableTransportRule", new object[] {
                    credentials,
                    identity});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Mirrors EnableTransportRuleAsync apart from the operation name.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> DisableTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await this.InvokeTaskAsync("DisableTransportRule", new object[] {
                    credentials,
                    identity});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The int priority is boxed into the third slot after credentials and identity. No range
        /// check is done here, so any int value, including a negative one, is sent as given.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateTransportRulePriorityAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, int priority)
        {
            object[] results = await this.InvokeTaskAsync("UpdateTransportRulePriority", new object[] {
                    credentials,
                    identity,
                    priority});
            return ((bool)(results[0]));
        }
        #endregion
    }
}
