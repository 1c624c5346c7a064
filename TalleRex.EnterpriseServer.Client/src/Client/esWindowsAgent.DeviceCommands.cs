/*
 * Exposes device-level Windows agent operations of the enterprise server as client calls. Every
 * method here packs its arguments into a request body and posts it with SendPostRequestAsync to an
 * endpoint that EnviromentHelper.GetUri resolves from a fixed "esWindowsAgent/<Operation>" string.
 * It then turns the returned ApiResponse into either a return value or a thrown exception. Each
 * operation except the last comes in two forms: a blocking one that runs the posting task through
 * AsyncHelpers.RunSync, and an async one that awaits it. Operations with a single argument post
 * that value bare, while those with several wrap them in a generic body object. None of the
 * methods here read or write fields.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect;
namespace TalleRex.EnterpriseServer.Client
{
	// TalleRex.EnterpriseServer.esWindowsAgent
	public partial class esWindowsAgent : ServiceProxy
	{
		#region TalleRex.EnterpriseServer.esWindowsAgent.RemoveHeartbeatCommandFlagByGuid
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RemoveHeartbeatCommandFlagByGuid 
		/// </summary>
		public void RemoveHeartbeatCommandFlagByGuid(System.Guid guid, TalleRex.EnterpriseServer.Base.WindowsAgent.HeartbeatCommandFlag flag)
		{
			// Uses the one-type-argument SendPostRequestAsync, whose type argument is the body
			// type and whose result is a plain ApiResponse with no Data. The guid and flag travel
			// together in one HeartbeatCommandFlagBody, and RunSync turns the posted task into
			// that response synchronously.
			ApiResponse response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync<HeartbeatCommandFlagBody<System.Guid, TalleRex.EnterpriseServer.Base.WindowsAgent.HeartbeatCommandFlag>>(EnviromentHelper.GetUri("esWindowsAgent/RemoveHeartbeatCommandFlagByGuid"), new HeartbeatCommandFlagBody<System.Guid, TalleRex.EnterpriseServer.Base.WindowsAgent.HeartbeatCommandFlag>(guid, flag)));
			// A failed call surfaces as the exception built by GetException rather than as a
			// return value, so callers of this void method learn of failure only by catching it.
			if (!response.IsSuccess)
				throw response.GetException();
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RemoveHeartbeatCommandFlagByGuid (async)
		/// </summary>
		public async System.Threading.Tasks.Task RemoveHeartbeatCommandFlagByGuidAsync(System.Guid guid, TalleRex.EnterpriseServer.Base.WindowsAgent.HeartbeatCommandFlag flag)
		{
			// Uses the same endpoint string and body as the blocking form above; keep the two in
			// step when either changes, since nothing ties the literal paths together.
			ApiResponse response = await SendPostRequestAsync<HeartbeatCommandFlagBody<System.Guid, TalleRex.EnterpriseServer.Base.WindowsAgent.HeartbeatCommandFlag>>(EnviromentHelper.GetUri("esWindowsAgent/RemoveHeartbeatCommandFlagByGuid"), new HeartbeatCommandFlagBody<System.Guid, TalleRex.EnterpriseServer.Base.WindowsAgent.HeartbeatCommandFlag>(guid, flag));
			if (!response.IsSuccess)
				throw response.GetException();
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.GetDeviceCommandsByDeviceId
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.GetDeviceCommandsByDeviceId 
		/// </summary>
		public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceCommandInfo[] GetDeviceCommandsByDeviceId(int deviceId)
		{
			// The two-type-argument overload names the expected Data type first and types the body
			// as object, so the bare deviceId is posted as the whole body. For example, deviceId 7
			// is sent as just the value 7, with no wrapping field.
			ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceCommandInfo[]> response = AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceCommandInfo[]>>(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceCommandInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceCommandsByDeviceId"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
			// Reached only after IsSuccess was true. The array is returned as deserialized, with
			// no null or empty check here, so callers must handle whatever the server sends.
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.GetDeviceCommandsByDeviceId (async)
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceCommandInfo[]> GetDeviceCommandsByDeviceIdAsync(int deviceId)
		{
			// Awaits the same request that the blocking form runs through RunSync; the success
			// check and return that follow are identical.
			ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceCommandInfo[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceCommandInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceCommandsByDeviceId"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.GetScreenConnectFrameUrl
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.GetScreenConnectFrameUrl 
		/// </summary>
		public string GetScreenConnectFrameUrl(int deviceId, System.Guid deviceGuid, string screenConnectId, string clientIp, string userName)
		{
			// Five values go into one ScreenConnectFrameUrlBody in the order deviceId, deviceGuid,
			// screenConnectId, clientIp, userName. The body's generic parameters mirror those
			// argument types, so reordering the constructor arguments would change which value
			// lands in which position.
			ApiResponse<string> response = AsyncHelpers.RunSync<ApiResponse<string>>(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esWindowsAgent/GetScreenConnectFrameUrl"), new ScreenConnectFrameUrlBody<int, System.Guid, string, string, string>(deviceId, deviceGuid, screenConnectId, clientIp, userName)));
			if (!response.IsSuccess)
				throw response.GetException();
			// The string in Data is handed back unchanged; this client does not parse or validate
			// it as a URL.
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.GetScreenConnectFrameUrl (async)
		/// </summary>
		public async System.Threading.Tasks.Task<string> GetScreenConnectFrameUrlAsync(int deviceId, System.Guid deviceGuid, string screenConnectId, string clientIp, string userName)
		{
			// Builds the same five-value body as the blocking form. clientIp and userName are
			// passed as given, with no check here for null or empty strings.
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esWindowsAgent/GetScreenConnectFrameUrl"), new ScreenConnectFrameUrlBody<int, System.Guid, string, string, string>(deviceId, deviceGuid, screenConnectId, clientIp, userName));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.GetScreenConnectTimeLineTelemetry
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.GetScreenConnectTimeLineTelemetry 
		/// </summary>
		public TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect.ScreenConnectTelemetry[] GetScreenConnectTimeLineTelemetry(System.Guid deviceGuid, string sessionId, System.DateTime startDate, System.DateTime endDate)
		{
			// startDate and endDate are forwarded as DateTime values without any ordering or range
			// check on this side, so a start later than the end reaches the endpoint unchanged.
			// deviceGuid and sessionId go into the same ScreenConnectTimeLineBody.
			ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect.ScreenConnectTelemetry[]> response = AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect.ScreenConnectTelemetry[]>>(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect.ScreenConnectTelemetry[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetScreenConnectTimeLineTelemetry"), new ScreenConnectTimeLineBody<System.Guid, string, System.DateTime, System.DateTime>(deviceGuid, sessionId, startDate, endDate)));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.GetScreenConnectTimeLineTelemetry (async)
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect.ScreenConnectTelemetry[]> GetScreenConnectTimeLineTelemetryAsync(System.Guid deviceGuid, string sessionId, System.DateTime startDate, System.DateTime endDate)
		{
			// Async form of the telemetry query. On failure the exception is thrown after the
			// await, so it reaches the awaiting caller directly rather than through a RunSync
			// wrapper.
			ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect.ScreenConnectTelemetry[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect.ScreenConnectTelemetry[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetScreenConnectTimeLineTelemetry"), new ScreenConnectTimeLineBody<System.Guid, string, System.DateTime, System.DateTime>(deviceGuid, sessionId, startDate, endDate));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.RepairSettings
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RepairSettings 
		/// </summary>
		public int RepairSettings(int deviceId)
		{
			// The int Data type is requested explicitly even though the body is just deviceId. The
			// meaning of the returned number is set by the endpoint, not by this client.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/RepairSettings"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RepairSettings (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> RepairSettingsAsync(int deviceId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/RepairSettings"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.RebootDevice
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RebootDevice 
		/// </summary>
		public int RebootDevice(int deviceId)
		{
			// Like the other single-id commands, this posts deviceId bare and returns the
			// endpoint's int. For example, RebootDevice(12) posts 12 to the path for
			// "esWindowsAgent/RebootDevice" and returns Data only when IsSuccess is true.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/RebootDevice"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RebootDevice (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> RebootDeviceAsync(int deviceId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/RebootDevice"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.ResetAipSettings
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.ResetAipSettings 
		/// </summary>
		public int ResetAipSettings(int deviceId)
		{
			// Identical in shape to RebootDevice apart from the path literal, so this string alone
			// decides which endpoint receives the id.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/ResetAipSettings"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.ResetAipSettings (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> ResetAipSettingsAsync(int deviceId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/ResetAipSettings"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.AddDeviceLog
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.AddDeviceLog 
		/// </summary>
		public int AddDeviceLog(int deviceId, TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.WriteLogCommandLogType logType, string source, string message)
		{
			// Four values are packed into a DeviceLogBody in the order deviceId, logType, source,
			// message. logType is a WriteLogCommandLogType value passed straight through.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/AddDeviceLog"), new DeviceLogBody<int, TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.WriteLogCommandLogType, string, string>(deviceId, logType, source, message)));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.AddDeviceLog (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> AddDeviceLogAsync(int deviceId, TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.WriteLogCommandLogType logType, string source, string message)
		{
			// Async twin of AddDeviceLog. source and message are not trimmed, length-checked or
			// null-checked before posting.
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/AddDeviceLog"), new DeviceLogBody<int, TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.WriteLogCommandLogType, string, string>(deviceId, logType, source, message));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.UpdateAgent
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.UpdateAgent 
		/// </summary>
		public int UpdateAgent(int deviceId)
		{
			// Posts the bare id to the UpdateAgent path. The blocking wait comes from RunSync, so
			// calling this on a thread that must stay responsive holds that thread for the full
			// round trip.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateAgent"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.UpdateAgent (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> UpdateAgentAsync(int deviceId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateAgent"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.InstallUpdates
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.InstallUpdates 
		/// </summary>
		public int InstallUpdates(int deviceId)
		{
			// Same single-id pattern as UpdateAgent, differing only in the path string and
			// therefore in which endpoint receives the id.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/InstallUpdates"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.InstallUpdates (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> InstallUpdatesAsync(int deviceId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/InstallUpdates"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.HideWindowsUpdate
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.HideWindowsUpdate 
		/// </summary>
		public int HideWindowsUpdate(int deviceId, string updateTitle)
		{
			// deviceId and updateTitle are wrapped in a HideWindowsUpdateBody because the request
			// carries more than one value; the title is sent exactly as passed.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/HideWindowsUpdate"), new HideWindowsUpdateBody<int, string>(deviceId, updateTitle)));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.HideWindowsUpdate (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> HideWindowsUpdateAsync(int deviceId, string updateTitle)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/HideWindowsUpdate"), new HideWindowsUpdateBody<int, string>(deviceId, updateTitle));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.RemediateWindowsUpdate
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RemediateWindowsUpdate 
		/// </summary>
		public void RemediateWindowsUpdate(int deviceId)
		{
			// SendPostRequestAsync<int> is the no-data overload with int as the body type, so the
			// response is a plain ApiResponse and this method can only return silently or throw.
			// Compare RebootDevice, which uses the <int, object> overload to read an int back.
			ApiResponse response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esWindowsAgent/RemediateWindowsUpdate"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RemediateWindowsUpdate (async)
		/// </summary>
		public async System.Threading.Tasks.Task RemediateWindowsUpdateAsync(int deviceId)
		{
			// Awaits the same no-data post. The returned Task completes normally on success and
			// faults with the GetException result otherwise.
			ApiResponse response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esWindowsAgent/RemediateWindowsUpdate"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.RebuildWmiRepository
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RebuildWmiRepository 
		/// </summary>
		public void RebuildWmiRepository(int deviceId)
		{
			// Another no-data, single-id command. Nothing comes back beyond the success flag, so
			// the caller gets no value to follow the operation with.
			ApiResponse response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esWindowsAgent/RebuildWmiRepository"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RebuildWmiRepository (async)
		/// </summary>
		public async System.Threading.Tasks.Task RebuildWmiRepositoryAsync(int deviceId)
		{
			ApiResponse response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esWindowsAgent/RebuildWmiRepository"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.RecheckCloudUpdateStatus
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RecheckCloudUpdateStatus 
		/// </summary>
		public void RecheckCloudUpdateStatus(int deviceId)
		{
			// Same shape as RebuildWmiRepository with a different path literal. Returning normally
			// means only that IsSuccess was true in the ApiResponse.
			ApiResponse response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esWindowsAgent/RecheckCloudUpdateStatus"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RecheckCloudUpdateStatus (async)
		/// </summary>
		public async System.Threading.Tasks.Task RecheckCloudUpdateStatusAsync(int deviceId)
		{
			ApiResponse response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esWindowsAgent/RecheckCloudUpdateStatus"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.SendDeleteDeviceCommand
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.SendDeleteDeviceCommand 
		/// </summary>
		public int SendDeleteDeviceCommand(int deviceId)
		{
			// Unlike DeleteDevice further down, which posts a Guid and returns nothing, this posts
			// the integer deviceId and reads an int back through the <int, object> overload.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/SendDeleteDeviceCommand"), deviceId));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.SendDeleteDeviceCommand (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> SendDeleteDeviceCommandAsync(int deviceId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/SendDeleteDeviceCommand"), deviceId);
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.SendFirewallCommand
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.SendFirewallCommand 
		/// </summary>
		public int SendFirewallCommand(int deviceId, TalleRex.EnterpriseServer.Base.WindowsAgent.Base.FirewallCommand command)
		{
			// The FirewallCommand value and the deviceId travel together in a FirewallCommandBody;
			// the command value is not checked before posting.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/SendFirewallCommand"), new FirewallCommandBody<int, TalleRex.EnterpriseServer.Base.WindowsAgent.Base.FirewallCommand>(deviceId, command)));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.SendFirewallCommand (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> SendFirewallCommandAsync(int deviceId, TalleRex.EnterpriseServer.Base.WindowsAgent.Base.FirewallCommand command)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/SendFirewallCommand"), new FirewallCommandBody<int, TalleRex.EnterpriseServer.Base.WindowsAgent.Base.FirewallCommand>(deviceId, command));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.SetInfo
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.SetInfo 
		/// </summary>
		public int SetInfo(int deviceId, string info)
		{
			// Wraps deviceId and the info string in a SetInfoBody. Nothing here guards against a
			// null or empty info before the body is built and posted.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/SetInfo"), new SetInfoBody<int, string>(deviceId, info)));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.SetInfo (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> SetInfoAsync(int deviceId, string info)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/SetInfo"), new SetInfoBody<int, string>(deviceId, info));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.GetLocationByIPAddress
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.GetLocationByIPAddress 
		/// </summary>
		public int GetLocationByIPAddress(string ipAddress, int orgItemId)
		{
			// Argument order here is ipAddress then orgItemId, the reverse of the id-first bodies
			// elsewhere, and LocationByIPAddressBody<string, int> mirrors that order. The address
			// string is not parsed or validated on this side.
			ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/GetLocationByIPAddress"), new LocationByIPAddressBody<string, int>(ipAddress, orgItemId)));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.GetLocationByIPAddress (async)
		/// </summary>
		public async System.Threading.Tasks.Task<int> GetLocationByIPAddressAsync(string ipAddress, int orgItemId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/GetLocationByIPAddress"), new LocationByIPAddressBody<string, int>(ipAddress, orgItemId));
			if (!response.IsSuccess)
				throw response.GetException();
			return response.Data;
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.DeleteDevice
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.DeleteDevice 
		/// </summary>
		public void DeleteDevice(System.Guid guid)
		{
			// The Guid itself is the body type of the no-data overload, so the device is addressed
			// by guid rather than by the integer id the other commands use. Failure still surfaces
			// only as the thrown exception.
			ApiResponse response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync<System.Guid>(EnviromentHelper.GetUri("esWindowsAgent/DeleteDevice"), guid));
			if (!response.IsSuccess)
				throw response.GetException();
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.DeleteDevice (async)
		/// </summary>
		public async System.Threading.Tasks.Task DeleteDeviceAsync(System.Guid guid)
		{
			// Async form of the guid-based delete. The awaited Task faults with the GetException
			// result when IsSuccess is false.
			ApiResponse response = await SendPostRequestAsync<System.Guid>(EnviromentHelper.GetUri("esWindowsAgent/DeleteDevice"), guid);
			if (!response.IsSuccess)
				throw response.GetException();
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.RenameDevice
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RenameDevice 
		/// </summary>
		public void RenameDevice(int deviceId, string name)
		{
			// Here the full generic body type is spelled out as the type argument of the no-data
			// overload, so the call returns a plain ApiResponse. The new name is sent as given,
			// without trimming or checks.
			ApiResponse response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync<RenameDeviceBody<int, string>>(EnviromentHelper.GetUri("esWindowsAgent/RenameDevice"), new RenameDeviceBody<int, string>(deviceId, name)));
			if (!response.IsSuccess)
				throw response.GetException();
		}

		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.RenameDevice (async)
		/// </summary>
		public async System.Threading.Tasks.Task RenameDeviceAsync(int deviceId, string name)
		{
			// Async rename with the same body and path as the blocking form, so a change to either
			// call should be mirrored in the other.
			ApiResponse response = await SendPostRequestAsync<RenameDeviceBody<int, string>>(EnviromentHelper.GetUri("esWindowsAgent/RenameDevice"), new RenameDeviceBody<int, string>(deviceId, name));
			if (!response.IsSuccess)
				throw response.GetException();
		}

		#endregion
		#region TalleRex.EnterpriseServer.esWindowsAgent.ReinstallScreenConnectClient
		/// <summary>
		/// Original method TalleRex.EnterpriseServer.esWindowsAgent.ReinstallScreenConnectClient 
		/// </summary>
		public void ReinstallScreenConnectClient(int id)
		{
			// This operation has only a blocking form in this class, so async callers hold a
			// thread while RunSync waits. The parameter is named id rather than deviceId, but it
			// is posted bare in the same way as the other integer commands.
			ApiResponse response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esWindowsAgent/ReinstallScreenConnectClient"), id));
			if (!response.IsSuccess)
				throw response.GetException();
		}

		#endregion
	}
}
