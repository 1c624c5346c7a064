namespace TalleRex.Providers.MicrosoftOnline {
    using TalleRex.Core.Web;
    using TalleRex.Core.Web.Contracts;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.Common.BillingData;
    using TalleRex.Providers.Common.Bultin;
    using TalleRex.Providers.Common.CommonItems;
    using TalleRex.Providers.Common.Connection;
    using TalleRex.Providers.Common.Exceptions;
    using TalleRex.Providers.Common.ProviderConfigurator;
    using TalleRex.Providers.Common.Reporting;
    using TalleRex.Providers.Common.RequestTransaction;
    using TalleRex.Providers.Common.ServiceItem;
    using TalleRex.Providers.Common.ServicePlan;
    using TalleRex.Providers.Common.ServicePolicy;
    using TalleRex.Providers.Common.VisualEditor;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices.Journaling;
    using TalleRex.Providers.ExchangeOnlineServices.Retentions;
    using TalleRex.Providers.LyncOnlineServices;
    using TalleRex.Providers.LyncOnlineServices.Objects;
    using TalleRex.Providers.SharepointOnlineServices;
    using TalleRex.Providers.SharepointOnlineServices.Object;
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="MicrosoftOnlineServicesSoap", Namespace="http://smbsaas/TalleRex/server/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> UpdateRetentionPolicyTagAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("UpdateRetentionPolicyTag", new object[] {
                        credentials,
                        tag}));
            return ((ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task RemoveRetentionPolicyTagAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("RemoveRetentionPolicyTag", new object[] {
                        credentials,
                        identity}));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy[]> GetRetentionPoliciesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetRetentionPolicies", new object[] {
                        credentials}));
            return ((ExchangeOnlineRetentionPolicy[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy> GetRetentionPolicyAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetRetentionPolicy", new object[] {
                        credentials,
                        identity}));
            return ((ExchangeOnlineRetentionPolicy)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task CreateRetentionPolicyAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("CreateRetentionPolicy", new object[] {
                        credentials,
                        policy}));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateRetentionPolicyAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("UpdateRetentionPolicy", new object[] {
                        credentials,
                        policy}));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task RemoveRetentionPolicyAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("RemoveRetentionPolicy", new object[] {
                        credentials,
                        identity}));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig> GetTransportConfigAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetTransportConfig", new object[] {
                        credentials}));
            return ((ExchangeOnlineTransportConfig)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetAlternateJournalingAddressAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount account) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("SetAlternateJournalingAddress", new object[] {
                        credentials,
                        account}));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule[]> GetJournalingRulesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetJournalingRules", new object[] {
                        credentials}));
            return ((ExchangeOnlineJournalingRule[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule> GetJournalingRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetJournalingRule", new object[] {
                        credentials,
                        identity}));
            return ((ExchangeOnlineJournalingRule)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task CreateJournalingRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("CreateJournalingRule", new object[] {
                        credentials,
                        rule}));
        }
    }
}
