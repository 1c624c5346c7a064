/*
 * Client-side SOAP proxy calls that forward backup reporting, notification settings, object
 * history, report-file generation, device listing, IoT twin and agent-settings operations to the
 * enterprise server. Each method packs its parameters into an object array in declaration order
 * and passes it, with the operation name, to Invoke or InvokeAsync from the ServiceProxy base. It
 * then casts the first element of the returned array to its own return type. The synchronous
 * methods carry a SoapDocumentMethod attribute that fixes the SOAPAction, the request and response
 * namespaces, literal use and wrapped parameters, while the asynchronous methods at the end await
 * InvokeAsync. The methods here keep no state of their own and need no particular call order.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Providers.Common;

namespace TalleRex.EnterpriseServer
{
	public partial class esWindowsAgent : ServiceProxy, IesWindowsAgentContract {
		/// <summary>
		/// The attribute's first argument is the SOAPAction sent with the request. Wrapped style
		/// puts the parameters inside one element named after the operation, in the given
		/// namespace, and literal use serializes them by their XML schema rather than with SOAP
		/// encoding.
		/// </summary>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SyncBackups", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void SyncBackups(System.Guid deviceGuid, BackupPackage package) {
			// The return value of Invoke is dropped because the operation is void, so a caller
			// learns of success only by the call not throwing. The array order follows the
			// method's parameter list; swapping deviceGuid and package would send each value under
			// the wrong element.
			this.Invoke("SyncBackups", new object[] {
						deviceGuid,
						package});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupTimeMark", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupTimeMark GetBackupTimeMark(System.Guid deviceGuid) {
			object[] results = this.Invoke("GetBackupTimeMark", new object[] {
						deviceGuid});
			// results[0] holds the single return value. The cast passes a null reference through
			// unchanged and throws InvalidCastException if the deserialized object is some other
			// type.
			return ((BackupTimeMark)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDeviceBackupUsers", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public UserInfo[] GetDeviceBackupUsers() {
			// An empty array is passed because the operation takes no arguments; with wrapped
			// style the request still carries the empty operation element.
			object[] results = this.Invoke("GetDeviceBackupUsers", new object[0]);
			return ((UserInfo[])(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDeviceBackupMetrics", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public DataTable GetDeviceBackupMetrics([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId) {
			object[] results = this.Invoke("GetDeviceBackupMetrics", new object[] {
						userId});
			// The DataTable comes back with whatever columns the server response defines; nothing
			// here checks its schema.
			return ((DataTable)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDeviceBackupMetricDetails", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public DataTable GetDeviceBackupMetricDetails([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId, BackupReportMetric metric) {
			// For example, userId 7 with a metric produces the array {7, metric}, and a null
			// userId produces {null, metric}, with the null sent as a nil element.
			object[] results = this.Invoke("GetDeviceBackupMetricDetails", new object[] {
						userId,
						metric});
			return ((DataTable)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupReportPolicyByDate", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupReportPolicy GetBackupReportPolicyByDate([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId, System.DateTime date) {
			// The date is sent as an ordinary DateTime element, while userId may be nil. The
			// server operation chosen by the name string decides how the date selects a policy.
			object[] results = this.Invoke("GetBackupReportPolicyByDate", new object[] {
						userId,
						date});
			return ((BackupReportPolicy)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetLatestDeviceBackupReportDate", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public System.Nullable<System.DateTime> GetLatestDeviceBackupReportDate() {
			object[] results = this.Invoke("GetLatestDeviceBackupReportDate", new object[0]);
			// Casting a null object to Nullable<DateTime> gives a value with HasValue false rather
			// than throwing, so callers must check HasValue before reading Value.
			return ((System.Nullable<System.DateTime>)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupReportEvents", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId, System.DateTime start, System.DateTime end) {
			// The four values travel in the order viewType, userId, start, end. Passing start and
			// end in reverse order would send each under the other's element name, because the
			// values are placed by position.
			object[] results = this.Invoke("GetBackupReportEvents", new object[] {
						viewType,
						userId,
						start,
						end});
			return ((BackupReportEvent[])(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupReportObjectsByDate", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public DataTable GetBackupReportObjectsByDate([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId, System.DateTime date, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> result, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> category, BackupReportMetric metric) {
			// Three of the five parameters (userId, result, category) are nullable and each goes
			// out as a nil element when empty. For example, a call with only userId 3 set sends
			// {3, date, nil, nil, metric}.
			object[] results = this.Invoke("GetBackupReportObjectsByDate", new object[] {
						userId,
						date,
						result,
						category,
						metric});
			return ((DataTable)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupReportObjectCopies", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public DataTable GetBackupReportObjectCopies(int deviceId, int objectId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> result) {
			// objectId here is an int, whereas GetObjectHistory and GetObjectBriefHistory take a
			// Guid object id, so an id from one family cannot be passed to the other.
			object[] results = this.Invoke("GetBackupReportObjectCopies", new object[] {
						deviceId,
						objectId,
						result});
			return ((DataTable)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetObjectHistory", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public DataTable GetObjectHistory(int deviceId, System.Guid objectId, System.DateTime date) {
			// GetObjectHistory and GetObjectBriefHistory have the same parameters and differ only
			// in the operation name string, which alone selects the server operation that runs.
			object[] results = this.Invoke("GetObjectHistory", new object[] {
						deviceId,
						objectId,
						date});
			return ((DataTable)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetObjectBriefHistory", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public DataTable GetObjectBriefHistory(int deviceId, System.Guid objectId, System.DateTime date) {
			// Same argument order as GetObjectHistory (deviceId, objectId, date); only the
			// operation name differs.
			object[] results = this.Invoke("GetObjectBriefHistory", new object[] {
						deviceId,
						objectId,
						date});
			return ((DataTable)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupReportCopyRestorePoints", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId) {
			// Returns a BackupRestorePoint array keyed by an int copyId within the device. A null
			// array is passed through unchanged, so callers should handle both null and empty
			// results.
			object[] results = this.Invoke("GetBackupReportCopyRestorePoints", new object[] {
						deviceId,
						copyId});
			return ((BackupRestorePoint[])(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupJob", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupJob GetBackupJob(int deviceId, System.Guid id) {
			// Jobs are looked up by the pair of an int device id and a Guid job id, and both
			// values are sent.
			object[] results = this.Invoke("GetBackupJob", new object[] {
						deviceId,
						id});
			return ((BackupJob)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupJobSession", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupJobSession GetBackupJobSession(int deviceId, System.Guid id) {
			// Sessions use the same device-plus-Guid key shape as GetBackupJob, but the Guid names
			// a session rather than a job.
			object[] results = this.Invoke("GetBackupJobSession", new object[] {
						deviceId,
						id});
			return ((BackupJobSession)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupStorage", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupStorage GetBackupStorage(int deviceId, System.Guid sessionId) {
			// The storage is looked up from a session Guid, not a storage Guid, on the given
			// device.
			object[] results = this.Invoke("GetBackupStorage", new object[] {
						deviceId,
						sessionId});
			return ((BackupStorage)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBackupRestorePoints", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, System.Guid storageId, System.DateTime date) {
			// The element type here, BackupRestorePointWithObject, differs from the
			// BackupRestorePoint type returned by GetBackupReportCopyRestorePoints, so the two
			// arrays cannot be cast to each other.
			object[] results = this.Invoke("GetBackupRestorePoints", new object[] {
						deviceId,
						storageId,
						date});
			return ((BackupRestorePointWithObject[])(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetNotificationSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupReportNotificationSettings GetNotificationSettings(int userId) {
			// Unlike the report queries above, userId here is a plain int that cannot be sent as
			// nil, so a user must always be named.
			object[] results = this.Invoke("GetNotificationSettings", new object[] {
						userId});
			return ((BackupReportNotificationSettings)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetNotificationSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void SetNotificationSettings(int userId, BackupReportNotificationSettings settings) {
			// Pairs with GetNotificationSettings: a caller can read settings, change them and send
			// the whole object back under the same userId. The void Invoke result is discarded.
			this.Invoke("SetNotificationSettings", new object[] {
						userId,
						settings});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetLastBackupReportObjectHistoryItem", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, System.Guid objectId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.DateTime> date) {
			// The date is nullable and goes out as a nil element when absent. The method returns
			// whatever single item the server sends, or null.
			object[] results = this.Invoke("GetLastBackupReportObjectHistoryItem", new object[] {
						deviceId,
						objectId,
						date});
			return ((BackupReportObjectHistoryItem)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetLastBackupReportObjectHistoryItem", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void SetLastBackupReportObjectHistoryItem(int deviceId, System.Guid objectId, BackupReportObjectHistoryItem item) {
			// Takes the same deviceId and objectId key as GetLastBackupReportObjectHistoryItem, so
			// an item read there can be written back here under that key.
			this.Invoke("SetLastBackupReportObjectHistoryItem", new object[] {
						deviceId,
						objectId,
						item});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOrgUserRemoteUsers", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public RemoteAdUser[] GetOrgUserRemoteUsers(int itemId, int orgUserId) {
			// Both ids are plain ints sent in the order itemId, orgUserId.
			object[] results = this.Invoke("GetOrgUserRemoteUsers", new object[] {
						itemId,
						orgUserId});
			return ((RemoteAdUser[])(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GenerateDevicesReportFile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ResultObject GenerateDevicesReportFile(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId) {
			// Six values go out in parameter order. directory and file are sent as given, with no
			// path checks on this side, and the outcome is reported through the ResultObject
			// rather than by a return value per file.
			object[] results = this.Invoke("GenerateDevicesReportFile", new object[] {
						itemId,
						packageId,
						directory,
						file,
						excludeDeviceStorage,
						organizationLocationId});
			return ((ResultObject)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GenerateUnknownLocationsDevicesReportFile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ResultObject GenerateUnknownLocationsDevicesReportFile(int itemId, int packageId, string directory, string file) {
			// Same four-argument shape (itemId, packageId, directory, file) as the next two
			// report-file calls, without the storage and location options of
			// GenerateDevicesReportFile.
			object[] results = this.Invoke("GenerateUnknownLocationsDevicesReportFile", new object[] {
						itemId,
						packageId,
						directory,
						file});
			return ((ResultObject)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GenerateMissingUpdatesReportFile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ResultObject GenerateMissingUpdatesReportFile(int itemId, int packageId, string directory, string file) {
			// Only the operation name string separates this call from its neighbours with the same
			// arguments.
			object[] results = this.Invoke("GenerateMissingUpdatesReportFile", new object[] {
						itemId,
						packageId,
						directory,
						file});
			return ((ResultObject)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GenerateDevicesSoftwareReportFile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ResultObject GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file) {
			// Follows the same itemId, packageId, directory, file order; a misordered directory
			// and file would swap the two strings.
			object[] results = this.Invoke("GenerateDevicesSoftwareReportFile", new object[] {
						itemId,
						packageId,
						directory,
						file});
			return ((ResultObject)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAdSyncEnabledDevices", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public DeviceInfo[] GetAdSyncEnabledDevices(int itemId) {
			// A null reply passes through the cast unchanged, so callers should allow both a null
			// and an empty DeviceInfo array.
			object[] results = this.Invoke("GetAdSyncEnabledDevices", new object[] {
						itemId});
			return ((DeviceInfo[])(results[0]));
		}

        /// <summary>
        /// The asynchronous calls carry no SoapDocumentMethod attribute, and the name string passed
        /// to InvokeAsync is what names each operation. Because InvokeAsync is awaited, any
        /// exception it raises reaches the caller through the returned Task.
        /// </summary>
        public async Task<DeviceTwin> GetIoTTwinAsync(int deviceId)
        {
            object[] results = await this.InvokeAsync("GetIoTTwin", new object[] {
                        deviceId});
            return ((DeviceTwin)(results[0]));
        }
        
        public async Task UpdateIoTDesiredProperiesAsync(int deviceId, TwinProperty[] desiredProperties)
        {
            // The returned Task completes only after InvokeAsync finishes. A failure here surfaces
            // when the caller awaits it, not at the call itself.
            object[] results = await this.InvokeAsync("UpdateIoTDesiredProperies", new object[] {
                        deviceId,
                        desiredProperties});
        }
        
        public async Task<DataTable> GetWinAgentSettingsDataSourceAsync([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> itemId)
        {
            // itemId may be null and is then sent as a nil element, as in the synchronous report
            // queries.
            object[] results = await this.InvokeAsync("GetWinAgentSettingsDataSource", new object[] {
                        itemId});
            return ((DataTable)(results[0]));
        }
        
        public async Task<WinAgentSettings> GetWinAgentSettingsAsync(int id)
        {
            // A null reply casts to a null WinAgentSettings, so callers should check the result
            // before using it.
            object[] results = await this.InvokeAsync("GetWinAgentSettings", new object[] {
                        id});
            return ((WinAgentSettings)(results[0]));
        }
        
        public async Task<WinAgentSettings> GetWinAgentSettingsDefaultAsync()
        {
            // Takes no arguments, so an empty array is sent. The result is cast the same way as in
            // GetWinAgentSettingsAsync.
            object[] results = await this.InvokeAsync("GetWinAgentSettingsDefault", new object[0]);
            return ((WinAgentSettings)(results[0]));
        }

        public async Task<int> CreateOrUpdateWinAgentSettingsAsync(WinAgentSettings settings)
        {
            object[] results = await this.InvokeAsync("CreateOrUpdateWinAgentSettings", new object[] {
                        settings});
            // The cast unboxes results[0]. It throws NullReferenceException if the reply is null
            // and InvalidCastException if the boxed value is another numeric type such as long.
            return ((int)(results[0]));
        }
        
        public async Task DeleteWinAgentSettingsAsync(int id)
        {
            // Awaiting the call ties the returned Task to the server's reply, so a failed delete
            // faults the Task the caller awaits.
            object[] results = await this.InvokeAsync("DeleteWinAgentSettings", new object[] {
                        id});
        }
	}
}
