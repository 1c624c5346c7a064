/*
 * Exposes Windows agent device operations to the enterprise server: device lookup and paging,
 * registration, heartbeats, API-key and userless-key checks, and queuing of agent commands such as
 * reboot, rename, update and delete. Reads and writes go through WindowsAgentDataProvider, and
 * commands go through AddDeviceCommand or AddDeviceUserCommand from the other parts of this
 * partial class. Most command methods wrap their work in a WINDOWS_AGENT task: they start it,
 * write any error, rethrow, and complete it in finally. The registration, heartbeat, access-check
 * and setter methods open a task only inside their catch block, so only failures leave a task
 * record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.WinAgent;
using TalleRex.Core.Common.Providers.Base.WinAgent.Commands;
using TalleRex.CoreBase;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Repositories;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Providers.WindowsAgent;
namespace TalleRex.EnterpriseServer;

public partial class WindowsAgentController : IWindowsAgentController
{
	/// <summary>
	/// While this is true, CheckLoginGuidApiKeyAccess never compares the device API key and decides
	/// on device existence and user membership alone.
	/// </summary>
	public const bool LIGHT_CHECK_ACCESS = true;

	/// <summary>
	/// Every dependency is held as a Lazy, so nothing is resolved at construction; each one is
	/// created on its first .Value access and reused afterwards.
	/// </summary>
	private readonly Lazy<SecurityContext> _securityContext;

	private readonly Lazy<IWindowsAgentService> _windowsAgentService;

	private readonly Lazy<IAzureIoTController> _azureIoTController;

	private readonly Lazy<IUserController> _userController;

	private readonly Lazy<IPackageController> _packageController;

	private readonly Lazy<IExchangeServerController> _exchangeServerController;

	private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

	private readonly Lazy<ISchedulerController> _schedulerController;

	private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;

	private readonly Lazy<IOrganizationController> _organizationController;

	private readonly Lazy<IFilesController> _filesController;

	private readonly Lazy<ISystemController> _systemController;

	private readonly Lazy<ITaskManager> _taskManager;

	private readonly Lazy<IMailHelper> _mailHelper;
	
	private readonly Lazy<IBelnetiaController> _belnetiaController;

	/// <summary>
	/// Passed to GenerateNewKey when GetUserlessKey issues a fresh key. RenewUserlessKey does not
	/// read this constant and uses its own literal 48 hours.
	/// </summary>
	private const int UserlessKeyLifetime = 48;

	public WindowsAgentController(
		Lazy<SecurityContext> securityContext,
		Lazy<IWindowsAgentService> windowsAgentService,
		Lazy<IAzureIoTController> azureIoTController,
		Lazy<IUserController> userController,
		Lazy<IPackageController> packageController,
		Lazy<IExchangeServerController> exchangeServerController,
		Lazy<IMailHelper> mailHelper,
		Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
		Lazy<ISchedulerController> schedulerController,
		Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
		Lazy<IOrganizationController> organizationController,
		Lazy<IFilesController> filesController,
		Lazy<ISystemController> systemController,
		Lazy<ITaskManager> taskManager, Lazy<IBelnetiaController> belnetiaController)
	{
		// Plain assignments only; because every argument is a Lazy, no controller or service is
		// built until a method first uses it.
		_belnetiaController = belnetiaController;
		_securityContext = securityContext;
		_windowsAgentService = windowsAgentService;
		_azureIoTController = azureIoTController;
		_userController = userController;
		_packageController = packageController;
		_exchangeServerController = exchangeServerController;
		_microsoftOnlineServicesController = microsoftOnlineServicesController;
		_schedulerController = schedulerController;
		_azureSubscriptionsController = azureSubscriptionsController;
		_organizationController = organizationController;
		_filesController = filesController;
		_systemController = systemController;
		_taskManager = taskManager;
		_mailHelper = mailHelper;
	}

	public string GetDownloadAgentUrl()
	{
		// Returns a fixed installer location that does not depend on the caller or on stored
		// settings.
		return "https://www.vendor.example/files/1.0/Agent-Autopilot-1.5.0.msi";
	}

	public DeviceInfo GetDevice(Guid guid, bool withInfo)
	{
		// Performs the general access check only; no item-level check is possible here because the
		// device's item is not known before the lookup.
		_securityContext.Value.CheckAccess();
		return ObjectUtils.FillObjectFromDataReader<DeviceInfo>(WindowsAgentDataProvider.GetDeviceByGuid(guid, withInfo));
	}

	public DeviceInfo GetDevice(int id, bool withInfo)
	{
		_securityContext.Value.CheckAccess();
		return ObjectUtils.FillObjectFromDataReader<DeviceInfo>(WindowsAgentDataProvider.GetDevice(id, withInfo));
	}

	/// <summary>
	/// Skips the security check entirely and never loads the extra info, so callers must do their
	/// own authorization.
	/// </summary>
	public DeviceInfo GetDeviceWithoutCheckAccessAndNoInfo(int id)
	{
		return ObjectUtils.FillObjectFromDataReader<DeviceInfo>(WindowsAgentDataProvider.GetDevice(id, false));
	}

	public DevicesPaged GetDevicesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool? deleted, int organizationLocationId = -1, int? settingId = null)
	{
		// Authorization happens against the organization item before any query runs.
		_securityContext.Value.CheckAccess(itemId);
		DevicesPaged devicesPaged = new DevicesPaged();
		IDataReader dataReader;
		try
		{
			// The same query is issued once more if the first attempt throws; an exception from
			// the second attempt propagates to the caller.
			dataReader = WindowsAgentDataProvider.GetDevicesGridPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, deleted, true, organizationLocationId, settingId);
		}
		catch (Exception)
		{
			dataReader = WindowsAgentDataProvider.GetDevicesGridPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, deleted, true, organizationLocationId, settingId);
		}
		// The reader holds two result sets: the first is a single row whose column 0 is the total
		// match count, used for paging; the second holds the DeviceInfo rows for the requested
		// page.
		dataReader.Read();
		devicesPaged.Count = (int)dataReader[0];
		dataReader.NextResult();
		devicesPaged.Items = ObjectUtils.CreateListFromDataReader<DeviceInfo>(dataReader).ToArray();
		return devicesPaged;
	}

	public DeviceUserInfo GetDeviceUser(Guid deviceUserGuid)
	{
		// The lookup runs before the access check because the item ID to check is only known from
		// the record; a missing user returns null without any check.
		DeviceUserInfo deviceUser = WindowsAgentDataProvider.GetDeviceUser(deviceUserGuid);
		if (deviceUser == null)
		{
			return null;
		}
		_securityContext.Value.CheckAccess(deviceUser.ItemID);
		return deviceUser;
	}

	public List<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId)
	{
		return _windowsAgentService.Value.GetDeviceUsers(deviceId, itemId).ToList();
	}

	public int RegisterDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, int? settingId)
	{
		try
		{
			_securityContext.Value.CheckAccess(itemId);
			// Unless the quota check passes, the method returns -3700 and never writes the device.
			if (!CheckDeviceQuota(itemId, deviceGuid, userGuid))
			{
				return -3700;
			}
			// Whatever SetDevice returns is passed through unchanged to the caller.
			int num = WindowsAgentDataProvider.SetDevice(userGuid, deviceGuid, deviceType, userName, deviceName, accountId, itemId, null, firstHeartbeat, settingId);
			if (needAzureIoT)
			{
				// IoT provisioning runs only after the device row is written, so an IoT failure
				// lands in the catch block with the row already stored.
				_azureIoTController.Value.ProvisioningIoT(deviceGuid);
			}
			return num;
		}
		catch (Exception ex)
		{
			// The task is opened only on failure. This includes a failed access check, since that
			// call is inside the try. The call variables and error are logged, the task is closed,
			// and the original exception is rethrown.
			_taskManager.Value.StartTask("WINDOWS_AGENT", "REGISTER_DEVICE", itemId);
			new
			{
				UserGuid = userGuid,
				DeviceGuid = deviceGuid,
				UserName = userName,
				DeviceName = deviceName,
				ItemId = itemId,
				AccountId = accountId
			}.WriteVariables(_taskManager);
			_taskManager.Value.WriteError(ex);
			_taskManager.Value.CompleteTask();
			throw;
		}
	}

	public int UpdateLastHeartbeat(Guid deviceGuid)
	{
		try
		{
			// No access check is made; the device is identified only by its GUID.
			WindowsAgentDataProvider.UpdateLastHeartbeat(deviceGuid);
			return 0;
		}
		catch (Exception ex)
		{
			_taskManager.Value.StartTask("WINDOWS_AGENT", "Update_Last_Heartbeat");
			new
			{
				DeviceGuid = deviceGuid
			}.WriteVariables(_taskManager);
			_taskManager.Value.WriteError(ex);
			_taskManager.Value.CompleteTask();
			throw;
		}
	}

	public int LightHeartbeat(Guid deviceGuid, Guid? userGuid)
	{
		try
		{
			// The optional user GUID is passed straight to the provider; null is allowed by the
			// signature.
			WindowsAgentDataProvider.LightHeartbeat(deviceGuid, userGuid);
			return 0;
		}
		catch (Exception ex)
		{
			_taskManager.Value.StartTask("WINDOWS_AGENT", "LightHeartbeat");
			new
			{
				DeviceGuid = deviceGuid
			}.WriteVariables(_taskManager);
			_taskManager.Value.WriteError(ex);
			_taskManager.Value.CompleteTask();
			throw;
		}
	}

	public void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId, bool setLocationByUser)
	{
		// The flag is turned into a "User" or "System" label that is logged only; the provider
		// call does not receive it.
		string text = (setLocationByUser ? "User" : "System");
		// Unlike the heartbeat methods, this one opens the task before the write, so every call is
		// recorded whether or not it fails.
		_taskManager.Value.StartTask("WINDOWS_AGENT", "UpdateDeviceOrgLocationById");
		new
		{
			DeviceId = deviceId,
			OrganizationLocationId = organizationLocationId,
			УстановленоПользователем = text
		}.WriteVariables(_taskManager);
		try
		{
			WindowsAgentDataProvider.UpdateDeviceOrgLocationById(deviceId, organizationLocationId);
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public bool CheckLoginGuidApiKeyAccess(string login, Guid deviceGuid, string apiKey)
	{
		try
		{
			_securityContext.Value.CheckAccess();
			// This GetDevice overload repeats the general access check and skips the extra info.
			DeviceInfo device = GetDevice(deviceGuid, false);
			if (device == null)
			{
				return false;
			}
			if (!LIGHT_CHECK_ACCESS && device.ApiKey != apiKey)
			{
				return false;
			}
			List<DeviceUserInfo> deviceUsers = GetDeviceUsers(device.ID, 0);
			if (!deviceUsers.Any((DeviceUserInfo du) => du.UserPrincipalName.Equals(login, StringComparison.InvariantCultureIgnoreCase)))
			{
				return false;
			}
			return true;
		}
		catch (Exception ex)
		{
			_taskManager.Value.StartTask("WINDOWS_AGENT", "Check_Login_Guid_Access");
			new
			{
				Login = login,
				DeviceGuid = deviceGuid
			}.WriteVariables(_taskManager);
			_taskManager.Value.WriteError(ex);
			_taskManager.Value.CompleteTask();
			throw;
		}
	}

	public bool CheckGuidApiKeyAccess(Guid deviceGuid, string apiKey)
	{
		try
		{
			_securityContext.Value.CheckAccess();
			DeviceInfo device = GetDevice(deviceGuid, false);
			if (device == null)
			{
				return false;
			}
			// The comparison is ordinal and case-sensitive. A null stored key matches only a null
			// apiKey.
			if (device.ApiKey != apiKey)
			{
				return false;
			}
			return true;
		}
		catch (Exception ex)
		{
			_taskManager.Value.StartTask("WINDOWS_AGENT", "Check_Login_Guid_Access");
			new
			{
				DeviceGuid = deviceGuid
			}.WriteVariables(_taskManager);
			_taskManager.Value.WriteError(ex);
			_taskManager.Value.CompleteTask();
			throw;
		}
	}

	public bool CheckUserlessCredentials(string login, string password)
	{
		// The login is passed as the domain to look up. No security-context check is made before
		// this lookup.
		OrganizationDomainName organizationDomainName = _organizationController.Value.GetOrganizationDomainByDomain(login);
		if (organizationDomainName == null)
		{
			return false;
		}
		UserlessKeySetting windowsAgentUserlessKey = _organizationController.Value.GetWindowsAgentUserlessKey(organizationDomainName.ItemId);
		// Fails when no setting exists, when the key is null or empty, or when it has expired; the
		// password is compared only after all three pass.
		if (string.IsNullOrEmpty(windowsAgentUserlessKey?.UserlessKey) || windowsAgentUserlessKey.IsUserlessExpired)
		{
			return false;
		}
		// Ordinal, case-sensitive equality with the stored key.
		return windowsAgentUserlessKey.UserlessKey == password;
	}

	public DeviceUserlessCredentials GetUserlessKey(int itemId)
	{
		// Only the organization's default mail domain is used; with no default domain the method
		// returns null and no key is created.
		OrganizationDomainName organizationDomainName = (from d in _organizationController.Value.GetOrganizationDomains(itemId, mail: true)
			where d.IsDefault
			select d).FirstOrDefault();
		if (organizationDomainName == null)
		{
			return null;
		}
		DeviceUserlessCredentials deviceUserlessCredentials = new DeviceUserlessCredentials
		{
			DomainName = organizationDomainName.DomainName
		};
		// A missing setting is replaced by an empty one, so it falls into the generate branch
		// below.
		UserlessKeySetting userlessKeySetting = _organizationController.Value.GetWindowsAgentUserlessKey(organizationDomainName.ItemId) ?? new UserlessKeySetting();
		if (string.IsNullOrEmpty(userlessKeySetting.UserlessKey) || userlessKeySetting.IsUserlessExpired)
		{
			// A new key and expiry are produced and stored. The setting was read using the
			// domain's ItemId but is written back under the itemId argument.
			deviceUserlessCredentials.GenerateNewKey(UserlessKeyLifetime);
			userlessKeySetting.UserlessKey = deviceUserlessCredentials.Key;
			userlessKeySetting.UserlessExpiration = deviceUserlessCredentials.ExpirationUtcTime;
			_organizationController.Value.SetWindowsAgentUserlessKey(itemId, userlessKeySetting);
		}
		else
		{
			deviceUserlessCredentials.Key = userlessKeySetting.UserlessKey;
			// An unexpired stored key is reused as is; .Value throws InvalidOperationException if
			// that key has no expiration stored.
			deviceUserlessCredentials.ExpirationUtcTime = userlessKeySetting.UserlessExpiration.Value;
		}
		return deviceUserlessCredentials;
	}

	public void RenewUserlessKey(int itemId)
	{
		try
		{
			// Throws NullReferenceException if the organization has no default mail domain, or if
			// no userless setting is stored. The exception is caught below, logged and rethrown.
			UserlessKeySetting windowsAgentUserlessKey = _organizationController.Value.GetWindowsAgentUserlessKey((from d in _organizationController.Value.GetOrganizationDomains(itemId, mail: true)
				where d.IsDefault
				select d).FirstOrDefault().ItemId);
			// Only the expiry moves, to 48 hours from the current UTC time; the key itself stays
			// the same.
			windowsAgentUserlessKey.UserlessExpiration = DateTime.UtcNow.AddHours(48.0);
			_organizationController.Value.SetWindowsAgentUserlessKey(itemId, windowsAgentUserlessKey);
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
	}

	public bool CheckCommandBelongsDevice(Guid deviceGuid, int commandId)
	{
		try
		{
			_securityContext.Value.CheckAccess();
			// The command lookup comes first, so an unknown command ID returns false without
			// loading the device.
			DeviceCommandInfo deviceCommandById = GetDeviceCommandById(commandId);
			if (deviceCommandById == null)
			{
				return false;
			}
			DeviceInfo device = GetDevice(deviceGuid, false);
			if (device == null)
			{
				return false;
			}
			// True only when the command's device ID equals the ID of the device found by GUID.
			if (deviceCommandById.DeviceId != device.ID)
			{
				return false;
			}
			return true;
		}
		catch (Exception ex)
		{
			_taskManager.Value.StartTask("WINDOWS_AGENT", "Check_Command_Belongs_Device");
			new
			{
				DeviceGuid = deviceGuid,
				CommandId = commandId
			}.WriteVariables(_taskManager);
			_taskManager.Value.WriteError(ex);
			_taskManager.Value.CompleteTask();
			throw;
		}
	}

	public int RepairSettings(int deviceId)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "REPAIR_SETTINGS", deviceId);
		try
		{
			// Called for its access check; a device that is not found does not stop the command
			// here, and the returned object is not used.
			GetDevice(deviceId, false);
			RepairSettingsCommand cmd = new RepairSettingsCommand();
			AddDeviceUserCommand(deviceId, cmd, false);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public int RebootDevice(int deviceId)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "REBOOT_DEVICE", deviceId);
		try
		{
			RebootDeviceCommand cmd = new RebootDeviceCommand();
			AddDeviceCommand(deviceId, cmd, false);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public void RenameDevice(int deviceId, string name)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "RENAME_DEVICE", deviceId);
		try
		{
			DeviceInfo device = GetDevice(deviceId, false);
			// Ordinal comparison; if the name is unchanged, no command is queued. A missing device
			// throws NullReferenceException, which is logged and rethrown.
			if (device.Name != name)
			{
				SetMachineNameCommand cmd = new SetMachineNameCommand
				{
					Name = name
				};
				AddDeviceCommand(deviceId, cmd, false);
			}
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public void ReinstallScreenConnectClient(int deviceId)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "REINSTALL_SCREENCONNECT_CLIENT", deviceId);
		try
		{
			ReinstallScreenConnectClientCommand cmd = new ReinstallScreenConnectClientCommand();
			AddDeviceCommand(deviceId, cmd, false);
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public void ChangeCredentials(int accountId, string userPrincipalName, string password)
	{
		// Each device under the account gets its own command. One failing device is logged and
		// skipped, so the rest still receive theirs and the method never throws for a single
		// device.
		int[] devicesByAccountId = Singleton<WindowsAgentDataProvider>.Inst.GetDevicesByAccountId(accountId);
		foreach (int num in devicesByAccountId)
		{
			try
			{
				ChangeCredentialsCommand cmd = new ChangeCredentialsCommand
				{
					UserName = userPrincipalName,
					Password = CryptoUtils.EncryptForAgent(password)
				};
				AddDeviceCommand(num, cmd, false);
				_taskManager.Value.Write($"Successfully send command to device {num}");
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex, $"Failed to send command to device {num}");
			}
		}
	}

	public void SendLogs(int deviceId)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "SEND_LOGS", deviceId);
		try
		{
			SendLogsCoommand cmd = new SendLogsCoommand
			{
				UserId = _securityContext.Value.User.UserId
			};
			AddDeviceCommand(deviceId, cmd, false);
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public void SetFriendlyName(int deviceId, string friendlyName)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "RENAME_DEVICE", deviceId);
		try
		{
			// Trimming plus the empty check turns whitespace-only input into null, so "  " clears
			// the friendly name.
			friendlyName = friendlyName?.Trim();
			if (string.IsNullOrEmpty(friendlyName))
			{
				friendlyName = null;
			}
			DeviceInfo device = GetDevice(deviceId, false);
			// The database is written only when the normalized value differs from the stored one.
			if (device.FriendlyName != friendlyName)
			{
				Singleton<WindowsAgentDataProvider>.Inst.UpdateDeviceFriendlyName(deviceId, friendlyName);
			}
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public void UpdateDeviceName(int deviceId, string name)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "UPDATE_DEVICE_NAME", deviceId);
		try
		{
			Singleton<WindowsAgentDataProvider>.Inst.UpdateDeviceName(deviceId, name);
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public int AddDeviceLog(int deviceId, WriteLogCommandLogType logType, string source, string message)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "ADD_DEVICE_LOG", deviceId);
		try
		{
			WriteLogCommand cmd = new WriteLogCommand
			{
				Type = logType,
				Source = source,
				Message = message
			};
			AddDeviceCommand(deviceId, cmd, false);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public int UpdateAgent(int deviceId)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "UPDATE_AGENT", deviceId);
		try
		{
			UpdateAgentCommand cmd = new UpdateAgentCommand();
			AddDeviceCommand(deviceId, cmd, false);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public int InstallUpdates(int deviceId)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "INSTALL_UPDATES", deviceId);
		try
		{
			InstallUpdatesCommand cmd = new InstallUpdatesCommand();
			AddDeviceCommand(deviceId, cmd, false);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public string GenerateApiKey()
	{
		// 64 bytes from the cryptographic random generator encode to an 88-character Base64
		// string: 22 four-character groups, the last of which ends in "==".
		byte[] array = new byte[64];
		using (RandomNumberGenerator randomNumberGenerator = RandomNumberGenerator.Create())
		{
			randomNumberGenerator.GetBytes(array);
		}
		return Convert.ToBase64String(array);
	}

	public int SetUserlessRegistred(int deviceId)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "SET_USERLESS_REGISTRED", deviceId);
		try
		{
			DeviceInfo device = GetDevice(deviceId, false);
			// A key is generated only when the device has none. It is stored before the command is
			// queued, so CheckGuidApiKeyAccess can already match the key the agent receives.
			if (string.IsNullOrEmpty(device.ApiKey))
			{
				device.ApiKey = GenerateApiKey();
				SetDeviceApiKey(device.Guid, device.ApiKey);
			}
			UserlessRegistredCommand cmd = new UserlessRegistredCommand
			{
				ApiKey = device.ApiKey
			};
			AddDeviceCommand(deviceId, cmd, false);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public int SendDeleteDeviceCommand(int deviceId)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "SEND_DELETE_DEVICE_COMMAND", deviceId);
		try
		{
			DeleteDeviceCommand cmd = new DeleteDeviceCommand();
			// The command is queued before the device is marked deleted, so if queuing throws, the
			// device stays unmarked.
			AddDeviceUserCommand(deviceId, cmd, false);
			WindowsAgentDataProvider.MarkDeviceAsDeleted(deviceId, true);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public int SendFirewallCommand(int deviceId, FirewallCommand cmd)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "Set_FIREWALL_STATUS", deviceId);
		try
		{
			SetFirewallStatusCommand cmd2 = new SetFirewallStatusCommand
			{
				Command = cmd
			};
			// This command passes true as the last AddDeviceCommand argument, unlike the other
			// command methods in this class.
			AddDeviceCommand(deviceId, cmd2, true);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public int SetInfo(int deviceId, string info)
	{
		try
		{
			// No access check; the info string goes to the provider unchanged.
			WindowsAgentDataProvider.SetDeviceInfo(deviceId, info);
			return 0;
		}
		catch (Exception error)
		{
			// A task exists only for failed writes; it records the error and is closed before the
			// exception is rethrown.
			_taskManager.Value.StartTask("WINDOWS_AGENT", "SET_DEVICE_INFO", deviceId);
			_taskManager.Value.WriteError(error);
			_taskManager.Value.CompleteTask();
			throw;
		}
	}

	public int GetLocationByIPAddress(string ipAddress)
	{
		return WindowsAgentDataProvider.GetLocationByIPAddress(ipAddress);
	}

	public void DeleteDevice(Guid guid)
	{
		_taskManager.Value.StartTask("WINDOWS_AGENT", "DELETE_DEVICE");
		_taskManager.Value.WriteParameter("Guid", guid);
		try
		{
			// The general check runs inside GetDevice; the item-level check below runs only when a
			// device is found. An unknown GUID is a no-op that still records and completes the
			// task.
			DeviceInfo device = GetDevice(guid, false);
			if (device != null)
			{
				_taskManager.Value.WriteParameter("ItemID", device.ItemID);
				_securityContext.Value.CheckAccess(device.ItemID);
				WindowsAgentDataProvider.DeleteDevice(device.ID);
			}
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public int SetDeviceAntivirusStatus(Guid guid, string status)
	{
		try
		{
			// No access check; the device is addressed by GUID alone.
			WindowsAgentDataProvider.SetDeviceAntivirusStatus(guid, status);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.StartTask("WINDOWS_AGENT", "SET_DEVICE_ANTIVIRUS_STATUS", guid);
			_taskManager.Value.WriteError(error);
			_taskManager.Value.CompleteTask();
			throw;
		}
	}

	public int SetDeviceApiKey(Guid guid, string apiKey)
	{
		try
		{
			// Also called from SetUserlessRegistred to persist a newly generated key.
			WindowsAgentDataProvider.SetDeviceApiKey(guid, apiKey);
			return 0;
		}
		catch (Exception error)
		{
			_taskManager.Value.StartTask("WINDOWS_AGENT", "SET_DEVICE_API_KEY", guid);
			_taskManager.Value.WriteError(error);
			_taskManager.Value.CompleteTask();
			throw;
		}
	}

	public string GetLatestAgentVersionNumber()
	{
		// An account that fails the IsActive check gets null, and no task is opened.
		if (_securityContext.Value.CheckAccount(DemandAccount.IsActive) < 0)
		{
			return null;
		}
		_taskManager.Value.StartTask("WINDOWS_AGENT", "GET_LATEST_VERSION");
		try
		{
			// The version lookup is delegated to EsUpgradeHelper together with the system
			// controller.
			return EsUpgradeHelper.GetLatestAgentVersionNumber(_systemController);
		}
		catch (Exception error)
		{
			_taskManager.Value.WriteError(error);
			throw;
		}
		finally
		{
			_taskManager.Value.CompleteTask();
		}
	}

	public string GetGeoLocationApiKey()
	{
		// No access check; the value comes straight from the singleton provider.
		return Singleton<WindowsAgentDataProvider>.Inst.GetGeoLocationApiKey();
	}

	public DeviceOrganizationInfo[] GetDeviceOrganizationInfos()
	{
		try
		{
			return Singleton<WindowsAgentDataProvider>.Inst.GetDeviceOrganizationInfos().ToArray();
		}
		catch (Exception)
		{
			// The exception is rethrown unchanged; nothing is logged here.
			throw;
		}
	}
}
