/*
 * Exposes asynchronous remote operations for directory devices, Exchange Online mailboxes and
 * groups, and document labeling and protection. Each method packs its parameters into an object
 * array in declaration order and awaits the inherited InvokeTaskAsync with an operation name
 * string. It then casts the first element of the returned array to its own result type. No state
 * is kept here between calls; credentials or settings travel with each request.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions> GetDynamicDistributionGroupEmailOptionsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            // The operation name string and the argument order are how the remote side matches
            // this call, so renaming the method does not change the request but editing the string
            // or reordering the array does.
            object[] results = await this.InvokeTaskAsync("GetDynamicDistributionGroupEmailOptions", new object[] {
                        credentials,
                        identity});
            // A null first result casts to a null reference here, while a result of another type
            // throws InvalidCastException; an empty results array would throw
            // IndexOutOfRangeException.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<bool> UpdateDynamicDistributionGroupEmailOptionsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions group) {
            // The group object is sent whole, so its serialized fields decide what the remote
            // update receives.
            object[] results = await this.InvokeTaskAsync("UpdateDynamicDistributionGroupEmailOptions", new object[] {
                        credentials,
                        group});
            // Unboxing to bool means a null first result throws NullReferenceException rather than
            // yielding false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.AadDevice[]> GetAllDevicesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Setting) {
            // Unlike the Exchange calls, this one sends organization settings instead of
            // credentials as its only argument.
            object[] results = await this.InvokeTaskAsync("GetAllDevices", new object[] {
                        o365Setting});
            // Callers should allow for a null array as well as an empty one, since the cast passes
            // a null result through unchanged.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureAD.AadDevice[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<bool> AddMailboxPermissionFullAccessAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity) {
            // The two identities are positional: the first names the mailbox being opened and the
            // second the one gaining access, so swapping them changes the grant.
            object[] results = await this.InvokeTaskAsync("AddMailboxPermissionFullAccess", new object[] {
                        credentials,
                        accessForIdentity,
                        accessByIdentity});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<bool> IsMailboxPermissionFullAccessExistAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity) {
            // Same argument order as the add call above, which lets a caller check for an existing
            // grant before adding a duplicate.
            object[] results = await this.InvokeTaskAsync("IsMailboxPermissionFullAccessExist", new object[] {
                        credentials,
                        accessForIdentity,
                        accessByIdentity});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsageLimitOnly> GetExchangeOnlineMailboxUsageAndLimitOnlyAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName) {
            // The mailbox name is passed as given, with no trimming or validation on this side.
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineMailboxUsageAndLimitOnly", new object[] {
                        credentials,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsageLimitOnly)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<byte[]> AddAipLabelAndProtectDocumentAsync(byte[] document, System.Guid labelId, TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.CustomPermissions customPermissions, string fileExtension) {
            // The whole document travels as one byte array and the label Guid is boxed into the
            // object array; the file extension goes last.
            object[] results = await this.InvokeTaskAsync("AddAipLabelAndProtectDocument", new object[] {
                        document,
                        labelId,
                        customPermissions,
                        fileExtension});
            // The returned bytes are the processed document, not the input array, so callers
            // should use this result in place of what they sent.
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.Label[]> GetAipLabelsAsync() {
            // An empty object array marks a call with no parameters; the remote operation still
            // returns a one-element results array holding the labels.
            object[] results = await this.InvokeTaskAsync("GetAipLabels", new object[0]);
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.Label[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineRMSTemplate[]> GetRMSTemplateAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            // Takes only credentials and returns the templates as an array.
            object[] results = await this.InvokeTaskAsync("GetRMSTemplate", new object[] {
                        credentials});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineRMSTemplate[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration[]> GetOMEConfigurationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            // Same single-credential pattern as the template query, differing only in operation
            // name and cast type.
            object[] results = await this.InvokeTaskAsync("GetOMEConfiguration", new object[] {
                        credentials});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDataClassification[]> GetDataClassificationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            // The cast type must match what the remote side serializes for this operation, or the
            // cast throws InvalidCastException.
            object[] results = await this.InvokeTaskAsync("GetDataClassification", new object[] {
                        credentials});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDataClassification[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<bool> ContactExistWithEmailAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string email) {
            // The email is sent as given; any case or format matching happens remotely, since
            // nothing here normalizes it.
            object[] results = await this.InvokeTaskAsync("ContactExistWithEmail", new object[] {
                        credentials,
                        email});
            return ((bool)(results[0]));
        }
    }
}
