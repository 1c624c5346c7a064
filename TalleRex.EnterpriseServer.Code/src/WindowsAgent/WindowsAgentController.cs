/*
 * Lets a caller edit Windows agent device settings, checks each edit by reading the stored result
 * back, and builds Intune settings-catalog values. A profile edit runs in order: load the stored
 * profile, check access to its owning item, take snapshots, apply the requested changes, save,
 * reread, then sort each requested key into changed or not applied by comparing the snapshots. The
 * methods share only the injected fields. The Intune push for an organization's profile runs after
 * the save, so the tenant receives the reread values. Copies and device-level edits follow the
 * same save-then-check pattern.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Reports;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Auth;


namespace TalleRex.EnterpriseServer.Code.WindowsAgent;
public partial class WindowsAgentController : IWindowsAgentController
{
	/// <summary>
	/// Dependencies wrapped in Defer are reached through their Value property, as the Intune push
	/// does with the online services controller; the other fields are used directly.
	/// </summary>
	private readonly Defer<IAzureIoTController> _azureIoTController;
	private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
	private readonly Defer<IBackgroundController> _backgroundController;
	private readonly IDbContextFactory _dbContextFactory;
	private readonly Defer<IDevicesLocalUsersReportLogic> _devicesLocalUsersReportLogic;
	private readonly Defer<TalleRex.EnterpriseServer.Code.ExchangeServer.IExchangeServerController> _exchangeServerController;
	private readonly Defer<TalleRex.EnterpriseServer.Code.Files.IFilesController> _filesController;
	private readonly Defer<IMailHelper> _mailHelper;
	private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
	private readonly Defer<IOrganizationController> _organizationController;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<ISchedulerController> _schedulerController;
	private readonly SecurityContext _securityContext;
	private readonly Defer<IServerController> _serverController;
	private readonly Defer<ISystemController> _systemController;
	private readonly ITaskManager _taskManager;
	private readonly Defer<IUserController> _userController;
	private readonly Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.Services.IWindowsAgentService> _windowsAgentService;
	private readonly IDataProvider _dataProvider;
	private readonly WindowsAgentDataProvider _windowsAgentDataProvider;
	private readonly TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers.AzureIoTHub _azureIoTHub;
	private readonly NodaTime.IClock _clock;
	private ICryptoController _cryptoController;
	private readonly Defer<TalleRex.EnterpriseServer.Code.IpBanApi.IIpBanService> _ipBanService;
	private readonly Defer<IAuthController> _authController;
	private readonly TalleRex.EnterpriseServer.Code.Reports.IReportBlobService _reportBlobService;
	private readonly Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth.IDeviceStatsService> _deviceStatsService;
	private readonly Defer<TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces.IConnectWiseController> _connectWiseController;
	private readonly IBackupReportAiSummaryService _backupReportAiSummaryService;
	private readonly Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.IDeviceDiagnosticBundleService> _deviceDiagnosticBundleService;
	private readonly Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis.IDeviceDiagnosticAnalysisService> _deviceDiagnosticAnalysisService;
	private readonly Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth.IDeviceAutoDeepDiveService> _deviceAutoDeepDiveService;
	private readonly Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth.IDeviceDiagnosisTicketService> _deviceDiagnosisTicketService;
	private readonly Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.IDiagnosticBundlePublicLinkService> _diagnosticBundlePublicLinkService;

	private const string GlobalFooterToken = "#GlobalFooter#";
	public const int OrganizationItemTypeId = 29;
	public const bool LIGHT_CHECK_ACCESS = true;
	private const string NotApplicableHResult = "(0x80070103)";
	private const int MissingUpdatesMaxRedeliveryHours = 4;
	private const int MaxDexFleetDevices = 50;
	private const int MaxAiDevicePageSize = 500;
	private const int MaxBulkDeviceIds = 200;
	private const string GroupCategoryName = "contextPane";
	private const string OmaUriString = "OMA-URI";
	private const string VisibilityToSkip = "none";


	// The settings keys of a device settings profile that can be changed.
	public TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsKeyInfo[] GetDeviceSettingsProfileKeys()
	{
		return WinAgentSettingsAiEdits.Describe();
	}


	// Changes a device settings profile: settings that are set or returned to inherited, and, for a custom profile only,
	// the name. On an organization's profile, changed Intune and Intune compliance settings are pushed to its tenant.
	// What could not be applied is listed in the result rather than aborting.
	public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult> UpdateDeviceSettingsProfileValues(int settingsId, TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsValueChange[] changes, string name)
	{
		// An empty changes array counts as no changes and a whitespace-only name as no name, so a
		// request must carry at least one real change or a new name.
		if ((changes == null || changes.Length == 0) && string.IsNullOrWhiteSpace(name))
		{
			throw TalleRex.Base.MvcWebApi.CallerFacingError.Mark<ArgumentException>(new ArgumentException("Name at least one setting to change, or a new name."), 400);
		}
		// A null changes array passes this limit and is replaced by an empty array before the
		// edits are applied.
		if (changes != null && changes.Length > 200)
		{
			throw TalleRex.Base.MvcWebApi.CallerFacingError.Mark<ArgumentException>(new ArgumentException($"At most {200} settings per request."), 400);
		}

		TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings settings = GetStoredWinAgentSettings(settingsId) ?? throw IntuneProfileSettingEdits.NotFound("device settings profile", settingsId);
		// The access check uses the profile's ItemId, which is null for a shared profile.
		_securityContext.CheckOwnedRowAccess(settings.ItemId, "Access to the settings is denied.");

		// The whole edit is refused before anything changes if any stored key could not be read,
		// so such a profile is never partly saved.
		if (settings.UnreadableKeys.Count > 0)
		{
			throw TalleRex.Base.MvcWebApi.CallerFacingError.Mark<InvalidOperationException>(new InvalidOperationException(
				"This profile holds a stored secret that cannot be read (" + string.Join(", ", settings.UnreadableKeys)
				+ "); save it once in the portal with the secret typed again."), 400);
		}

		// The values before, for the change list; the Intune values before, for the push to the tenant below.
		Dictionary<string, string> before = Snapshot(settings);
		(string Name, string Compliance) pushedBefore = (
			settings.Settings.FirstOrDefault(o => o.Key == WinAgentSettingsKey.IntuneSettings.Name)?.Value,
			settings.Settings.FirstOrDefault(o => o.Key == WinAgentSettingsKey.IntuneCompliance.Name)?.Value);

		// Apply puts refused edits in the returned list and the accepted ones in changedSet, keyed
		// by setting name. The empty-array fallback lets a rename-only request go through.
		List<ProfileSettingNotApplied> refused = WinAgentSettingsAiEdits.Apply(settings, changes ?? Array.Empty<WinAgentSettingsValueChange>(), out Dictionary<string, WinAgentSettingsValueChange> changedSet);

		bool renamed = false;
		// The name is compared after trimming, so " Office " against a stored "Office" is not a
		// rename. On a non-custom profile the rename becomes a not-applied entry rather than an
		// error.
		if (!string.IsNullOrWhiteSpace(name) && name.Trim() != settings.Name)
		{
			if (settings.Type != WinAgentSettingsType.Custom)
			{
				refused.Add(new ProfileSettingNotApplied { Setting = "Name", Reason = "only a custom profile can be renamed" });
			}
			else
			{
				settings.Name = name.Trim();
				renamed = true;
			}
		}

		List<string> changedKeys = changedSet.Keys.ToList();
		ProfileSettingsEditResult result = new ProfileSettingsEditResult { Id = settingsId };
		// When nothing changed, nothing is saved and only NotApplied is filled; Changed and Notes
		// stay unset.
		if (changedKeys.Count == 0 && !renamed)
		{
			result.NotApplied = refused.ToArray();
			return result;
		}

		SaveWinAgentSettings(settings);

		// Because the change list below compares against this reread, any value the save stored
		// differently from the request shows up there.
		WinAgentSettings after = GetStoredWinAgentSettings(settingsId)
			?? throw TalleRex.Base.MvcWebApi.CallerFacingError.Mark<InvalidOperationException>(new InvalidOperationException("The profile could not be read back after the save."), 500);
		Dictionary<string, string> afterValues = Snapshot(after);

		List<string> changed = new List<string>();
		// For example, "X" going from "1" to "2" is listed as "X: 2", and "1" going to null as "X:
		// inherited". An unchanged key gets one of three reasons, depending on whether inheriting
		// was asked and whether the value is now null.
		foreach (string key in changedKeys)
		{
			before.TryGetValue(key, out string was);
			afterValues.TryGetValue(key, out string now);
			WinAgentSettingsValueChange request = changedSet[key];
			if (!string.Equals(was, now, StringComparison.Ordinal))
			{
				changed.Add(now == null ? key + ": inherited" : key + ": " + now);
			}
			else if (request.Inherit && now == null)
			{
				refused.Add(new ProfileSettingNotApplied { Setting = key, Reason = "it was already inherited" });
			}
			else if (!request.Inherit && now == null)
			{
				refused.Add(new ProfileSettingNotApplied { Setting = key, Reason = "the value equals what the profile inherits, or the parent profile does not let it be overridden here, so the setting stays inherited" });
			}
			else
			{
				refused.Add(new ProfileSettingNotApplied { Setting = key, Reason = "it already had this value" });
			}
		}
		if (renamed)
		{
			changed.Add("Name: " + after.Name);
		}

		List<string> notes = new List<string>();
		// Only an organization's profile gets the tenant push; a shared profile has no ItemId.
		if (settings.ItemId != null)
		{
			notes.Add("Devices using this profile are told about the change by the Enterprise Server's settings command.");
			// pushedBefore was taken before the edits were applied, so the push compares the
			// original values with the saved ones.
			notes.AddRange(await PushIntuneSettingsIfChanged(settings.ItemId.Value, settingsId, pushedBefore, after));
		}
		else
		{
			notes.Add("This is a shared profile: organizations' profiles that inherit from it pick the change up.");
		}

		result.Changed = changed.ToArray();
		result.NotApplied = refused.ToArray();
		result.Notes = notes.ToArray();
		return result;
	}


	// The push after a change to a profile: the Intune settings, and the Intune compliance settings, each only if it changed.
	private async Task<IEnumerable<string>> PushIntuneSettingsIfChanged(int orgItemId, int settingsId, (string Name, string Compliance) before, WinAgentSettings after)
	{
		List<string> notes = new List<string>();
		string nameNow = after.Settings.FirstOrDefault(o => o.Key == WinAgentSettingsKey.IntuneSettings.Name)?.Value;
		string complianceNow = after.Settings.FirstOrDefault(o => o.Key == WinAgentSettingsKey.IntuneCompliance.Name)?.Value;
		// The two raw values are compared ordinally, and two nulls count as equal, so no push
		// happens. The settings push and the compliance push are decided separately, and each adds
		// its own note.
		if (!string.Equals(before.Name, nameNow, StringComparison.Ordinal))
		{
			await _microsoftOnlineServicesController.Value.SyncIntuneDevicesTemplateSettings(orgItemId, settingsId);
			notes.Add("The Intune settings changed, so the profile was pushed to the organization's tenant; a push error is in the Audit Log.");
		}
		if (!string.Equals(before.Compliance, complianceNow, StringComparison.Ordinal))
		{
			await _microsoftOnlineServicesController.Value.SyncIntuneComplianceTemplateSettings(orgItemId, settingsId);
			notes.Add("The Intune compliance settings changed, so they were pushed to the organization's tenant; a push error is in the Audit Log.");
		}
		return notes;
	}


	// The values a profile sets, by key; for a repeated key the last one counts.
	private static Dictionary<string, string> Snapshot(WinAgentSettings settings)
	{
		// Settings with a null key are dropped, and keys are compared case-sensitively. For
		// example, two entries A=1 and then A=2 give A=2.
		return settings.Settings.Where(s => s.Key != null).GroupBy(s => s.Key, StringComparer.Ordinal).ToDictionary(g => g.Key, g => g.Last().Value, StringComparer.Ordinal);
	}


	// Copies a device settings profile as a custom profile, within its own organization, from a shared profile into an
	// organization, or among the shared ones. Secret values are not copied but kept as existing; the IoT hub setting is left out.
	// A shared profile copied into an organization becomes the copy's parent; otherwise the copy keeps the source's parent.
	public int CopyDeviceSettingsProfile(int sourceSettingsId, string name, int? orgItemId)
	{
		if (string.IsNullOrWhiteSpace(name))
		{
			throw TalleRex.Base.MvcWebApi.CallerFacingError.Mark<ArgumentException>(new ArgumentException("Give the new profile a name."), 400);
		}

		TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings source = GetWinAgentSettings(sourceSettingsId) ?? throw IntuneProfileSettingEdits.NotFound("device settings profile", sourceSettingsId);

		// The owner is the target organization if one is given, otherwise the source's own; null
		// means the copy is shared.
		int? owner = orgItemId.HasValue ? orgItemId : source.ItemId;
		// For example, copying a profile of organization 5 into organization 7 fails, while a
		// shared source (null ItemId) may go into 7. With no orgItemId and a shared source, the
		// copy is shared too.
		if (owner != null && source.ItemId != null && owner != source.ItemId)
		{
			throw TalleRex.Base.MvcWebApi.CallerFacingError.Mark<ArgumentException>(new ArgumentException("A profile is copied within its own organization, or from a shared profile."), 400);
		}

		// A secret value is blanked; UseExisting is true only when the source actually held a
		// non-empty secret, so an empty secret is copied as empty.
		TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings copy = new TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings(
			source.Settings.Where(s => s.Key != WinAgentSettingsKey.AzureIoTHub.Name).Select(s => new TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsValue
			{
				Key = s.Key,
				Value = WinAgentSettingsKey.IsSecret(s.Key) ? null : s.Value,
				UseExisting = WinAgentSettingsKey.IsSecret(s.Key) && !string.IsNullOrEmpty(s.Value),
				AllowUserControl = s.AllowUserControl,
			}).ToList())
		{
			// Id 0 makes the save create a new row; a returned id of zero or less is treated as
			// failure below.
			Id = 0,
			Name = name.Trim(),
			Type = WinAgentSettingsType.Custom,
			ItemId = owner,
			ParentId = owner != null && source.ItemId == null ? source.Id : source.ParentId,
			CopyFromId = source.Id,
		};
		int newId = SaveWinAgentSettings(copy);
		if (newId <= 0)
		{
			throw TalleRex.Base.MvcWebApi.CallerFacingError.Mark<InvalidOperationException>(new InvalidOperationException("The copy was not created. The Audit Log has the error."), 500);
		}

		return newId;
	}


	// Changes a device's own settings: only the asked ones change, the rest are kept. The save is read back and checked.
	public TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult UpdateDeviceSettingValues(int deviceId, TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettingsEdit edit)
	{
		if (edit == null)
		{
			throw TalleRex.Base.MvcWebApi.CallerFacingError.Mark<ArgumentException>(new ArgumentException("Give the settings to change."), 400);
		}

		// A device without settings of its own starts from an empty set.
		DeviceSettings settings = GetDeviceSettings(deviceId) ?? new DeviceSettings();
		(List<string> changed, List<ProfileSettingNotApplied> refused) = DeviceSettingsAiEdits.Apply(settings, edit);
		// Refused edits are returned even when nothing changed and no save happens.
		ProfileSettingsEditResult result = new ProfileSettingsEditResult { Id = deviceId, NotApplied = refused.ToArray() };
		if (changed.Count == 0)
		{
			return result;
		}

		SetDeviceSettings(deviceId, settings);

		// The settings read back after the save: applying the edit to them again must change nothing.
		DeviceSettings saved = _windowsAgentDataProvider.GetDeviceSettings(deviceId, null);
		// Item1 is the list of changes the second pass would make; a correct save leaves it empty.
		// If nothing can be read back, every change counts as not saved, which raises the error.
		List<string> notApplied = saved != null ? DeviceSettingsAiEdits.Apply(saved, edit).Item1 : changed;
		if (notApplied.Count > 0)
		{
			throw TalleRex.Base.MvcWebApi.CallerFacingError.Mark<InvalidOperationException>(new InvalidOperationException(
				"The device settings were not saved as asked (" + string.Join(", ", notApplied) + "). The Audit Log has the error."), 500);
		}

		result.Changed = changed.ToArray();
		result.Notes = new[] { "The device is sent its AD, Veeam and repair settings with the save, as from the portal; it applies them when it next connects." };
		return result;
	}


	/// <returns>Why it is not a changeable setting, or null.</returns>
	private string WhyNotCatalogSetting(int catalogId, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneSettingsPlatformType platform,
		Dictionary<int, TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneSettingsCatalogEntity> catalog)
	{
		// The checks run in order: unknown id, deleted entry, then platform. The platform passes
		// when the entry's Platform text contains the enum name in any letter case. An empty
		// Platform always fails.
		if (!catalog.TryGetValue(catalogId, out TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneSettingsCatalogEntity entry))
		{
			return "no such settings-catalog id; GetIntuneSettings lists them";
		}
		if (entry.Deleted)
		{
			return "Microsoft removed this setting from the catalog";
		}
		if (string.IsNullOrEmpty(entry.Platform) || entry.Platform.IndexOf(platform.ToString(), StringComparison.OrdinalIgnoreCase) < 0)
		{
			return "it is a " + entry.Platform + " setting, not a " + platform + " one";
		}
		return null;
	}


	/// <summary>
	/// Pairs each catalog id with its value. An id missing from the catalog still yields an entry,
	/// but with null SettingId and Options.
	/// </summary>
	private static TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneDeviceTemplateSetting[] ToTemplateSettings(
		Dictionary<int, string> values,
		Dictionary<int, TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneSettingsCatalogEntity> catalog)
	{
		return values.Select(v => new TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneDeviceTemplateSetting
		{
			SettingCatalogId = v.Key,
			SettingId = catalog.TryGetValue(v.Key, out TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneSettingsCatalogEntity settingsCatalogEntry) ? settingsCatalogEntry.SettingId : null,
			Options = catalog.TryGetValue(v.Key, out TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneSettingsCatalogEntity catalogEntry) ? catalogEntry.Options : null,
			Value = v.Value,
		}).ToArray();
	}


	/// <summary>
	/// Reverses ToTemplateSettings into id-to-value pairs. Null input gives an empty dictionary,
	/// and for a repeated catalog id the last value wins.
	/// </summary>
	private static Dictionary<int, string> ValuesOf(IEnumerable<TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneDeviceTemplateSetting> settings)
	{
		return (settings ?? Enumerable.Empty<TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneDeviceTemplateSetting>()).GroupBy(s => s.SettingCatalogId).ToDictionary(g => g.Key, g => g.Last().Value);
	}
}
