/*
 * Implements the asynchronous members of the windows agent contract on the service proxy. They
 * cover backup report notification settings, per-object backup history items, remote directory
 * users, generation of device and update report files, and the list of devices with directory sync
 * enabled. Each member packs its parameters into an object array in declaration order and awaits
 * InvokeTaskAsync with an operation name. Members that return a value cast the first element of
 * the returned array to the declared type. All members are explicit interface implementations, so
 * callers reach them only through an IesWindowsAgentContract reference.
 */
#pragma warning disable 1591

namespace TalleRex.EnterpriseServer {
    using TalleRex.Core.Web;
    using System.Xml.Serialization;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Web.Services;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using TalleRex.EnterpriseServer.Base.WindowsAgent;
    using TalleRex.EnterpriseServer.Base.WindowsAgent.LegacySupport.Commands;
    using TalleRex.EnterpriseServer.Base.WindowsAgent.LegacySupport.Reports;
    using TalleRex.EnterpriseServer.Base.WindowsAgent.LegacySupport.Reports.Parameters;
    using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
    
    
    public partial class esWindowsAgent : TalleRex.Core.Web.ServiceProxy, IesWindowsAgentContract {

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over these thin wrappers instead of stopping
        /// inside them.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportNotificationSettings> IesWindowsAgentContract.GetBackupReportNotificationSettings(int userId) {
            // The remote operation invoked is "GetNotificationSettings", not the interface
            // member's name, so renaming the method leaves the call unchanged while editing this
            // string changes which operation runs.
            object[] results = await this.InvokeTaskAsync("GetNotificationSettings", new object[] {
                        userId});
            // Only the first result slot is read, and a value of any other type there raises
            // InvalidCastException at this cast.
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportNotificationSettings)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task IesWindowsAgentContract.SetBackupReportNotificationSettings(int userId, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportNotificationSettings settings) {
            // No value comes back, so awaiting only surfaces failures of the call; the array is
            // positional, so userId must stay ahead of settings.
            await this.InvokeTaskAsync("SetNotificationSettings", new object[] {
                        userId,
                        settings});
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportObjectHistoryItem> IesWindowsAgentContract.GetLastBackupReportObjectHistoryItem(int deviceId, System.Guid objectId, System.Nullable<System.DateTime> date) {
            // date is nullable and is passed as is, so a missing date travels as a null array
            // element.
            object[] results = await this.InvokeTaskAsync("GetLastBackupReportObjectHistoryItem", new object[] {
                        deviceId,
                        objectId,
                        date});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportObjectHistoryItem)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task IesWindowsAgentContract.SetLastBackupReportObjectHistoryItem(int deviceId, System.Guid objectId, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportObjectHistoryItem item) {
            // The three arguments are positional, so deviceId, objectId and item must keep this
            // order.
            await this.InvokeTaskAsync("SetLastBackupReportObjectHistoryItem", new object[] {
                        deviceId,
                        objectId,
                        item});
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUser[]> IesWindowsAgentContract.GetOrgUserRemoteUsers(int itemId, int orgUserId) {
            object[] results = await this.InvokeTaskAsync("GetOrgUserRemoteUsers", new object[] {
                        itemId,
                        orgUserId});
            // If the first slot is null the method returns null, because casting null to an array
            // type yields null.
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUser[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task<TalleRex.Providers.Common.ResultObject> IesWindowsAgentContract.GenerateDevicesReportFile(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId) {
            // Six arguments in parameter order; excludeDeviceStorage and organizationLocationId
            // appear only on this report, while the other three generators send just item,
            // package, directory and file.
            object[] results = await this.InvokeTaskAsync("GenerateDevicesReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file,
                        excludeDeviceStorage,
                        organizationLocationId});
            // The outcome is the ResultObject from the first slot, and nothing here inspects it,
            // so callers must check it themselves.
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        /// <summary>
        /// Same four-argument pattern as the two generators below; only the operation name string
        /// differs between them.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task<TalleRex.Providers.Common.ResultObject> IesWindowsAgentContract.GenerateUnknownLocationsDevicesReportFile(int itemId, int packageId, string directory, string file) {
            object[] results = await this.InvokeTaskAsync("GenerateUnknownLocationsDevicesReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task<TalleRex.Providers.Common.ResultObject> IesWindowsAgentContract.GenerateMissingUpdatesReportFile(int itemId, int packageId, string directory, string file) {
            object[] results = await this.InvokeTaskAsync("GenerateMissingUpdatesReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task<TalleRex.Providers.Common.ResultObject> IesWindowsAgentContract.GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file) {
            object[] results = await this.InvokeTaskAsync("GenerateDevicesSoftwareReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        /// <summary>
        /// DeviceInfo is unqualified, so it resolves through the using directives at the top of the
        /// file.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        async Task<DeviceInfo[]> IesWindowsAgentContract.GetAdSyncEnabledDevices(int itemId) {
            // itemId is the only argument sent for this lookup.
            object[] results = await this.InvokeTaskAsync("GetAdSyncEnabledDevices", new object[] {
                        itemId});
            return ((DeviceInfo[])(results[0]));
        }
    }
}
#pragma warning restore 1591
