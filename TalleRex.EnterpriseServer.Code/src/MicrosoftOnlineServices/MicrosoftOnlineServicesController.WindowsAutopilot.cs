/*
 * Keeps a group's Autopilot deployment profile assignments in line with an agent settings profile,
 * and builds new profiles from templates. The setup path first deletes the profile id stored in
 * the settings when the settings own it. It then reads every profile with its assignments and
 * builds a map from profile id to the assignments that target the group. The group is then
 * assigned to the chosen profile and removed from all others. Helpers compare profiles to
 * templates, build sanitized display names, map Intune setting values to option ids, and choose
 * how to set up the ESP profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
	{
		#region Windows Autopilot Controller Methods

		#region Windows Autopilot Controller Manager Methods

		/// <summary>
		/// Puts the group on exactly one existing profile, given by autopilotProfileId, and clears
		/// the stored template-built profile first. If the id matches no profile, the group is
		/// taken off every profile and nothing new is assigned.
		/// </summary>
		void SetupWindowsAutopilotProfileForGroup_AzureProfile(int orgId, WinAgentSettings settings, string groupId, string autopilotProfileId)
		{
			RemoveStoredWindowsAutopilotProfile(orgId, settings);
			// A null result is turned into an empty array, so the map below is then empty and no
			// work is done.
			IntuneWindowsAutopilotProfile[] autopilotProfiles =
				GetWindowsAutopilotProfiles(orgId, true)
				?? [];

			// Maps each profile id to only this group's assignments, so an empty list means the
			// profile does not target the group. Profiles whose Assignments is null are left out
			// and never cleaned. Profile ids must be unique, because ToDictionary throws on a
			// repeated key.
			Dictionary<string, List<IntuneWindowsAutopilotProfileAssignment>>? autopilotProfilesWithAssignments =
				autopilotProfiles
				.Where(p => p.Assignments != null)
				.ToDictionary(
					p => p.Id,
					p => p.Assignments.Where(a => IsWindowsAutopilotProfileGroupAssignmentForTarget(a, groupId)).ToList());

			IntuneWindowsAutopilotProfile? selectedProfile = autopilotProfiles.FirstOrDefault(p => string.Equals(p.Id, autopilotProfileId, global::System.StringComparison.CurrentCultureIgnoreCase));
			if (selectedProfile == null)
			{
				_taskManager.WriteWarning($"Windows Autopilot profile with Id '{autopilotProfileId}' not found. Org Id:'{orgId}'. GroupId:'{groupId}'.");
				RemoveAllGroupAssignmentsFromWindowsAutopilotProfile(orgId, autopilotProfilesWithAssignments, groupId);
				return;
			}

			// A new assignment is created only when the selected profile has none for this group,
			// so repeated runs do not add duplicates. The assignment is made before the group is
			// removed from the other profiles.
			if (!autopilotProfilesWithAssignments.TryGetValue(selectedProfile.Id, out var selectedProfileAssignments)
				|| !selectedProfileAssignments.Any())
				AssignGroupToWindowsAutopilotProfile(orgId, selectedProfile, groupId);
			RemoveGroupFromOtherWindowsAutopilotProfiles(orgId, autopilotProfilesWithAssignments, selectedProfile.Id, groupId);
		}

		/// <summary>
		/// The template's enums are turned into the string forms the profile expects, through
		/// GetDescription. DoesWindowsAutopilotProfileMatchTemplate repeats both mappings and must
		/// stay in step with this method, or profiles built here would not count as matching.
		/// </summary>
		IntuneWindowsAutopilotProfile CreateWindowsAutopilotProfileFromTemplate(
			int orgId,
			WinAgentSettings settings,
			WindowsAutopilotTemplate template)
		{
			_taskManager.Write($"Creating Azure Windows Autopilot profile for template '{template.Name}' (Id: '{template.Id}').");

			// An account type that is neither Administrator nor Standard falls back to Standard.
			IntuneWindowsAutopilotProfileUserType userType = template.UserAccountType switch
			{
				WindowsAutopilotTemplateUserAccountType.Administrator
					=> IntuneWindowsAutopilotProfileUserType.Administrator,

				WindowsAutopilotTemplateUserAccountType.Standard
					=> IntuneWindowsAutopilotProfileUserType.Standard,

				_ => IntuneWindowsAutopilotProfileUserType.Standard
			};

			// User-driven mode maps to single-user use, and self-deploying maps to shared use. Any
			// other mode also falls back to shared.
			IntuneWindowsAutopilotProfileDeviceUsageType deviceUsageType = template.DeploymentMode switch
			{
				WindowsAutopilotTemplateDeploymentMode.UserDriven
					=> IntuneWindowsAutopilotProfileDeviceUsageType.SingleUser,

				WindowsAutopilotTemplateDeploymentMode.SelfDeploying
					=> IntuneWindowsAutopilotProfileDeviceUsageType.Shared,

				_ => IntuneWindowsAutopilotProfileDeviceUsageType.Shared
			};

			IntuneWindowsAutopilotProfile? createdProfile =
				CreateWindowsAutopilotProfile(orgId, new IntuneWindowsAutopilotProfile
				{
					DisplayName = GetWindowsAutopilotProfileDisplayName(settings, template),
					Description = template.Description,
					Locale = template.Locale,
					OutOfBoxExperienceSetting = new IntuneWindowsAutopilotProfileOutOfBoxExperienceSetting
					{
						PrivacySettingsHidden = template.PrivacySettingsHidden,
						EulaHidden = template.EulaHidden,
						UserType = userType.GetDescription(),
						DeviceUsageType = deviceUsageType.GetDescription(),
						KeyboardSelectionPageSkipped = template.KeyboardSelectionPageSkipped,
						EscapeLinkHidden = template.EscapeLinkHidden
					},
					PreprovisioningAllowed = template.PreprovisioningAllowed,
					DeviceNameTemplate = template.DeviceNameTemplate,
					HardwareHashExtractionEnabled = template.ConvertAllTargetedDevicesToAutopilot,
					DeviceType = IntuneWindowsAutopilotProfileDeviceType.WindowsPC.GetDescription(),
					HybridAzureADJoinSkipConnectivityCheck = template.HybridAzureADJoinSkipConnectivityCheck
				});

			_taskManager.Write($"Azure Windows Autopilot profile '{createdProfile.DisplayName}' (Id: '{createdProfile.Id}') created successfully. Org Id: '{orgId}'.");
			return createdProfile;
		}

		/// <summary>
		/// Deletes the profile whose id is stored in the settings, but only when the ownership
		/// check passes. When the check fails, only the stored id is cleared, and the profile is
		/// left alone.
		/// </summary>
		void RemoveStoredWindowsAutopilotProfile(int orgId, WinAgentSettings settings)
		{
			string? profileObjectId = settings[WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId].StringValue?.Trim();
			if (string.IsNullOrWhiteSpace(profileObjectId))
				return;

			if (!IsGraphObjectOwnedByProfile(
				settings,
				WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId,
				profileObjectId,
				"Windows Autopilot profile"))
			{
				settings[WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId].StringValue = string.Empty;
				SaveProfileObjectIds(settings);
				return;
			}

			// The stored id is cleared only after the delete succeeds. If the delete throws, a
			// warning is logged and the id is kept, so a later run tries the delete again.
			try
			{
				_taskManager.Write($"Deleting orphaned Windows Autopilot profile '{profileObjectId}'. Org Id:'{orgId}'.");
				DeleteWindowsAutopilotProfile(orgId, profileObjectId);
				settings[WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId].StringValue = string.Empty;
				SaveProfileObjectIds(settings);
				_taskManager.Write($"Successfully cleared stored Windows Autopilot profile ID for Org Id:'{orgId}'.");
			}
			catch (Exception ex)
			{
				//not a problem if we cannot find the profile, it was probably deleted manually
				_taskManager.WriteWarning(ex, $"Error deleting orphaned profile '{profileObjectId}' for Org Id:'{orgId}'");
			}
		}

		/// <summary>
		/// Takes the group off every profile. Any failure, from reading or from any one delete, is
		/// logged as an error and not thrown, and it stops the deletes that remain.
		/// </summary>
		void RemoveAllGroupAssignmentsFromWindowsAutopilotProfilesForGroup(int orgId, string groupId)
		{
			try
			{
				_taskManager.Write($"Removing all Windows Autopilot profile assignments for group '{groupId}'. Org Id:'{orgId}'.");

				IntuneWindowsAutopilotProfile[] autopilotProfiles = GetWindowsAutopilotProfiles(orgId, true);
				if (autopilotProfiles == null || autopilotProfiles.Length == 0)
				{
					_taskManager.Write($"No Windows Autopilot profiles found. Org Id:'{orgId}'. GroupId:'{groupId}'.");
					return;
				}

				Dictionary<string, List<IntuneWindowsAutopilotProfileAssignment>> profilesWithAssignments =
					autopilotProfiles
					.Where(p => p.Assignments != null)
					.ToDictionary(
						p => p.Id,
						p => p.Assignments.Where(a => IsWindowsAutopilotProfileGroupAssignmentForTarget(a, groupId)).ToList());

				RemoveAllGroupAssignmentsFromWindowsAutopilotProfile(orgId, profilesWithAssignments, groupId);
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, $"Error removing Windows Autopilot profile assignments for group '{groupId}'. Org Id:'{orgId}'");
			}
		}

		/// <summary>
		/// Both the target type and the group id are compared without regard to case. An assignment
		/// with no target never matches.
		/// </summary>
		static bool IsWindowsAutopilotProfileGroupAssignmentForTarget(
			IntuneWindowsAutopilotProfileAssignment assignment,
			string groupId)
		{
			return assignment.Target != null &&
				string.Equals(assignment.Target.Type, IntuneWindowsAutopilotProfileAssignmentTargetType.AadGroupAssignment.GetDescription(), global::System.StringComparison.CurrentCultureIgnoreCase) &&
				string.Equals(assignment.Target.GroupId, groupId, global::System.StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Deletes every assignment in the map, across all profiles. Because the map holds only
		/// this group's assignments, other groups keep theirs.
		/// </summary>
		void RemoveAllGroupAssignmentsFromWindowsAutopilotProfile(
			int orgId,
			Dictionary<string, List<IntuneWindowsAutopilotProfileAssignment>> profilesWithAssignments,
			string groupId)
		{
			foreach (KeyValuePair<string, List<IntuneWindowsAutopilotProfileAssignment>> profileEntry in profilesWithAssignments)
				foreach (IntuneWindowsAutopilotProfileAssignment assignment in profileEntry.Value)
				{
					_taskManager.Write($"Removing autopilot profile assignment for group '{groupId}'. Autopilot Profile '{profileEntry.Key}'.");
					DeleteWindowsAutopilotProfileAssignment(orgId, profileEntry.Key, assignment.Id);
				}
		}

		void AssignGroupToWindowsAutopilotProfile(int orgId, IntuneWindowsAutopilotProfile profile, string groupId)
		{
			_taskManager.Write($"Assigning autopilot profile '{profile.DisplayName}' to group '{groupId}'.");

			IntuneWindowsAutopilotProfileAssignment assignment = new()
			{
				Target = new IntuneWindowsAutopilotProfileAssignmentTarget
				{
					GroupId = groupId,
					Type = IntuneWindowsAutopilotProfileAssignmentTargetType.AadGroupAssignment.GetDescription()
				}
			};

			CreateWindowsAutopilotProfileAssignment(orgId, profile.Id, assignment);
		}

		/// <summary>
		/// Does the same as the method above but skips the selected profile's entry. The key is
		/// compared exactly against the profile's own Id.
		/// </summary>
		void RemoveGroupFromOtherWindowsAutopilotProfiles(
			int orgId,
			Dictionary<string, List<IntuneWindowsAutopilotProfileAssignment>> profilesWithAssignments,
			string selectedProfileId,
			string groupId)
		{
			foreach (KeyValuePair<string, List<IntuneWindowsAutopilotProfileAssignment>> profileEntry in profilesWithAssignments.Where(p => p.Key != selectedProfileId))
				foreach (IntuneWindowsAutopilotProfileAssignment assignment in profileEntry.Value)
				{
					_taskManager.Write($"Removing autopilot profile assignment for group '{groupId}'. Autopilot Profile '{profileEntry.Key}'.");
					DeleteWindowsAutopilotProfileAssignment(orgId, profileEntry.Key, assignment.Id);
				}
		}

		#endregion

		#region Windows Autopilot Profile Helper Methods

		/// <summary>
		/// Returns true only when every compared field equals what
		/// CreateWindowsAutopilotProfileFromTemplate would write. A null profile, a null out-of-box
		/// setting or a null template counts as no match.
		/// </summary>
		static bool DoesWindowsAutopilotProfileMatchTemplate(
			IntuneWindowsAutopilotProfile profile,
			WindowsAutopilotTemplate template,
			WinAgentSettings settings)
		{
			if (profile?.OutOfBoxExperienceSetting == null || template == null)
				return false;

			string expectedDisplayName = GetWindowsAutopilotProfileDisplayName(settings, template);
			if (!string.Equals(profile.DisplayName, expectedDisplayName, StringComparison.CurrentCultureIgnoreCase))
				return false;

			// Null and empty descriptions count as equal here, and the same holds for the device
			// name template below. Display name and locale are compared as they are, without this
			// fallback.
			if (!string.Equals(profile.Description ?? string.Empty, template.Description ?? string.Empty, StringComparison.CurrentCultureIgnoreCase))
				return false;

			if (!string.Equals(profile.Locale, template.Locale, StringComparison.CurrentCultureIgnoreCase))
				return false;

			IntuneWindowsAutopilotProfileOutOfBoxExperienceSetting outOfBoxExperienceSetting = profile.OutOfBoxExperienceSetting;
			if (outOfBoxExperienceSetting.PrivacySettingsHidden != template.PrivacySettingsHidden
				|| outOfBoxExperienceSetting.EulaHidden != template.EulaHidden
				|| outOfBoxExperienceSetting.KeyboardSelectionPageSkipped != template.KeyboardSelectionPageSkipped
				|| outOfBoxExperienceSetting.EscapeLinkHidden != template.EscapeLinkHidden)
				return false;

			IntuneWindowsAutopilotProfileUserType expectedUserType = template.UserAccountType switch
			{
				WindowsAutopilotTemplateUserAccountType.Administrator
					=> IntuneWindowsAutopilotProfileUserType.Administrator,

				WindowsAutopilotTemplateUserAccountType.Standard
					=> IntuneWindowsAutopilotProfileUserType.Standard,

				_ => IntuneWindowsAutopilotProfileUserType.Standard
			};

			if (!string.Equals(outOfBoxExperienceSetting.UserType, expectedUserType.GetDescription(), global::System.StringComparison.CurrentCultureIgnoreCase))
				return false;

			IntuneWindowsAutopilotProfileDeviceUsageType expectedDeviceUsageType = template.DeploymentMode switch
			{
				WindowsAutopilotTemplateDeploymentMode.UserDriven
					=> IntuneWindowsAutopilotProfileDeviceUsageType.SingleUser,

				WindowsAutopilotTemplateDeploymentMode.SelfDeploying
					=> IntuneWindowsAutopilotProfileDeviceUsageType.Shared,

				_ => IntuneWindowsAutopilotProfileDeviceUsageType.Shared
			};

			if (!string.Equals(outOfBoxExperienceSetting.DeviceUsageType, expectedDeviceUsageType.GetDescription(), global::System.StringComparison.CurrentCultureIgnoreCase))
				return false;

			if (profile.PreprovisioningAllowed != template.PreprovisioningAllowed)
				return false;

			if (!string.Equals(profile.DeviceNameTemplate ?? string.Empty, template.DeviceNameTemplate ?? string.Empty, StringComparison.CurrentCultureIgnoreCase))
				return false;

			if (profile.HardwareHashExtractionEnabled != template.ConvertAllTargetedDevicesToAutopilot)
				return false;

			return true;
		}

		/// <summary>
		/// The name is a fixed prefix followed by both sanitized parts, each separated by an
		/// underscore. Because it depends on both names, renaming the settings or the template
		/// changes the expected name.
		/// </summary>
		static string GetWindowsAutopilotProfileDisplayName(
			WinAgentSettings settings,
			WindowsAutopilotTemplate template)
		{
			string settingsName = SanitizeProfileNameComponent(settings.Name);
			string templateName = SanitizeProfileNameComponent(template.Name);

			return $"CYNEDEX_Profile_{settingsName}_{templateName}";
		}

		/// <summary>
		/// The input must not be null, since input.Length is read first. Listed punctuation and any
		/// unlisted character become an underscore, while letters, digits and the allowed symbols
		/// are kept.
		/// </summary>
		static string SanitizeProfileNameComponent(string input)
		{
			StringBuilder sb = new(input.Length);
			HashSet<char> charsToConvertToUnderscore =
			[
				'-', '%', '`', '~', '!', '#', '+', '=', '(', ')', '^', '\'', '>', '<', '/', '*', ';'
			];
			// Example: "Sales-Team (EU)" becomes "Sales_Team _EU_" and is then trimmed to
			// "Sales_Team _EU".
			foreach (char c in input)
				if (charsToConvertToUnderscore.Contains(c))
				{
					sb.Append('_');
					continue;
				}
				else if (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '.' || c == '@' || c == '$' || c == '&' || c == ':' || c == '"' || c == '\\' || c == '|' || c == '?')
				{
					sb.Append(c);
					continue;
				}
				else
				{
					sb.Append('_');
					continue;
				}

			var result = sb.ToString();
			// The loop repeats until no double underscore is left. For example, "a---b" becomes
			// "a___b", then "a__b", and finally "a_b".
			while (result.Contains("__"))
				result = result.Replace("__", "_");
			// Only underscores are trimmed from the ends, and spaces at either end remain.
			return result.Trim('_');
		}

		/// <summary>
		/// Gathers the keys of the select, text and toggle settings in that order. Distinct keeps
		/// the first copy of each key, and null settings give an empty array.
		/// </summary>
		static string[] GetSettingIds(DeviceIntuneSettings? intuneSettings)
		{
			if (intuneSettings != null)
			{
				List<string> ids = [];
				if (intuneSettings.SelectSettings != null)
					ids.AddRange(intuneSettings.SelectSettings.Keys);
				if (intuneSettings.TextSettings != null)
					ids.AddRange(intuneSettings.TextSettings.Keys);
				if (intuneSettings.ToggleSettings != null)
					ids.AddRange(intuneSettings.ToggleSettings.Keys);
				return ids.Distinct()
					.ToArray();
			}
			else
				return [];
		}

		/// <summary>
		/// Turns a setting value into an option's ItemId, using the JSON option list. When options
		/// is empty, cannot be parsed into any items, or no option can be found, the value is
		/// returned unchanged.
		/// </summary>
		string GetSettingValue(string value, string options)
		{
			if (string.IsNullOrEmpty(options))
				return value;

			var optionsList = Newtonsoft.Json.JsonConvert.DeserializeObject<IntuneOption[]>(options);
			if (optionsList == null || !optionsList.Any())
				return value;

			// The value may name an option by its item id, its display name or its raw value,
			// compared without regard to case. The first option that matches wins.
			var option = optionsList.FirstOrDefault(o =>
				string.Equals(o.ItemId, value, StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(o.DisplayName, value, StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(o.OptionValue.Value, value, StringComparison.CurrentCultureIgnoreCase));

			if (option == null)
			{
				//not found, try boolean
				if (bool.TryParse(value.ToLower(), out bool boolValue))
				{
					// Example: for the value "True", the options are searched for a raw value of
					// "1". If options A ("0") and B ("1") exist, B's ItemId is returned.
					option = optionsList.FirstOrDefault(o => string.Equals(o.OptionValue.Value, boolValue ? "1" : "0", StringComparison.CurrentCultureIgnoreCase));

					// If no option has a raw value of 1 or 0, the choice is made by position. True
					// takes the second option, or none when only one exists, and false takes the
					// first option.
					option ??= boolValue ? (optionsList.Length > 1 ? optionsList[1] : null) : optionsList[0];
				}

				if (option == null)
					return value;
			}

			return option.ItemId;
		}

		/// <summary>
		/// The stored ESP value picks one of three paths. Empty clears the ESP setup, digits name a
		/// profile template id, and any other text is an existing profile id. Any failure is logged
		/// as a warning and not thrown.
		/// </summary>
		void SetupEspProfileForGroup(int orgId, WinAgentSettings settings, string groupId)
		{
			//after setting up the auto pilot profile, check if we need to set up an ESP profile
			try
			{
				string espProfileId = settings[WinAgentSettingsKey.EspProfileId].StringValue ?? string.Empty;
				if (string.IsNullOrEmpty(espProfileId))
				{
					//remove the ESP profile assignment if it exists
					try
					{
						// A failure to remove the assignments is logged here, so the stored ESP
						// profile is still cleared afterwards.
						RemoveAllGroupAssignmentsFromEspProfilesForGroup(orgId, groupId);
					}
					catch (Exception ex)
					{
						_taskManager.WriteError(ex, "Error removing ESP assignments");
					}
					RemoveStoredEspProfile(orgId, settings);
				}
				else
				{
					//if espProfileId is numeric, it's a profile template id
					if (int.TryParse(espProfileId, out int espProfileTemplateId))
					{
						SetupEspProfileForGroupProfileTemplate(orgId, settings, groupId, espProfileTemplateId);
					}
					else
					{
						//it's an Azure Intune ESP profile ID
						SetupEspProfileForGroupAzureProfile(orgId, settings, groupId, espProfileId);
					}
				}
			}
			catch (Exception ex)
			{
				_taskManager.WriteWarning(ex.ToString());
			}
		}

		#endregion

		#endregion
	}
}
