/*
 * Exposes a hosted mail service's mailbox statistics, journaling rules, outbound connectors and
 * mobile devices as awaitable calls on a web service proxy. Each method packs its arguments, in
 * parameter order, into an object array and passes it with an operation name to InvokeTaskAsync,
 * inherited from HostingServiceProviderWebServiceProxy. Methods that return a value take the first
 * element of the awaited result array and cast it to their return type; the others ignore the
 * results. No method here reads or writes a field, so the calls need no set order.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using TalleRex.Core.Web;
    using System.ServiceModel;
    
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <summary>
        /// The operation name string and the argument order must match what the remote service
        /// expects. The result array is awaited only so that a failed call surfaces as an exception
        /// from the returned task; its contents are never read.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateJournalingRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule) {
            object[] results = await base.InvokeTaskAsync("UpdateJournalingRule", new object[] {
                        credentials,
                        identity,
                        rule});
        }

        /// <summary>
        /// This calls through base, so any InvokeTaskAsync override in this partial class is
        /// skipped here. The methods that call through this would use such an override.
        /// </summary>
        public async System.Threading.Tasks.Task RemoveJournalingRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            object[] results = await base.InvokeTaskAsync("RemoveJournalingRule", new object[] {
                        credentials,
                        identity});
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics> GetMailboxStatisticsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            object[] results = await this.InvokeTaskAsync("GetMailboxStatistics", new object[] {
                        credentials,
                        identity});
            // If the first element is null, the cast yields null. An element of another type
            // throws InvalidCastException, and an empty result array throws
            // IndexOutOfRangeException.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics[]> GetMailboxesStatisticsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string[] identities) {
            // identities travels as one array argument, so the service receives a single parameter
            // rather than one per identity. The length and order of the returned array are set by
            // the service, not matched here.
            object[] results = await this.InvokeTaskAsync("GetMailboxesStatistics", new object[] {
                        credentials,
                        identities});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics[])(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector[]> GetOutboundConnectorListAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            // Only credentials are sent, so the argument array has one element.
            object[] results = await this.InvokeTaskAsync("GetOutboundConnectorList", new object[] {
                        credentials});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector[])(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector> GetOutboundConnectorAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            object[] results = await this.InvokeTaskAsync("GetOutboundConnector", new object[] {
                        credentials,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector)(results[0]));
        }

        /// <summary>
        /// The whole connector object is sent with no separate identity, so the connector itself
        /// must carry whatever identifies it to the service.
        /// </summary>
        public async System.Threading.Tasks.Task SetOutboundConnector(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector connector) {
            object[] results = await base.InvokeTaskAsync("SetOutboundConnector", new object[] {
                        credentials,
                        connector});
        }

        public async System.Threading.Tasks.Task RemoveOutboundConnector(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            object[] results = await base.InvokeTaskAsync("RemoveOutboundConnector", new object[] {
                        credentials,
                        identity});
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice[]> GetMobileDevicesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName) {
            // This looks devices up by accountName, while the single-device calls below take a
            // device id.
            object[] results = await this.InvokeTaskAsync("GetMobileDevices", new object[] {
                        credentials,
                        accountName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice[])(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice> GetMobileDeviceAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id) {
            object[] results = await this.InvokeTaskAsync("GetMobileDevice", new object[] {
                        credentials,
                        id});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice)(results[0]));
        }

        /// <summary>
        /// Completion of this task only means the remote call returned without error; no result is
        /// read back to show the wipe's state.
        /// </summary>
        public async System.Threading.Tasks.Task WipeDataFromDevice(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id) {
            object[] results = await base.InvokeTaskAsync("WipeDataFromDevice", new object[] {
                        credentials,
                        id});
        }

        public async System.Threading.Tasks.Task CancelRemoteWipeRequest(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id) {
            // This takes the same kind of device id as WipeDataFromDevice and likewise discards
            // the results.
            object[] results = await base.InvokeTaskAsync("CancelRemoteWipeRequest", new object[] {
                        credentials,
                        id});
        }
    }
}
