/*
 * Builds per-field counts (facets) over the filtered device list and queues maintenance commands
 * for single devices. It also emails a reboot-required report and shapes local user records for
 * display. GetDeviceFacets loosens a copy of the filter and loads a few projected columns once. It
 * then groups each requested field in memory through BuildDeviceFacetBuckets, while Status buckets
 * come from GetDeviceGridStatusFilters applied to the unmodified filter. The command methods read
 * the device and its agent settings, then pass a command to AddDeviceCommand. The mail path
 * catches its own failures and writes them as task warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using DeviceInfo = TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	public partial class WindowsAgentController : IWindowsAgentController
	{
		public DeviceFacets GetDeviceFacets(DevicesFilter filter, string[] facets)
		{
			// A null or empty facets array selects every facet, and names match
			// case-insensitively. For example, ["osbuild"] fills only OsBuild and leaves the other
			// facet arrays unset.
			bool Want(string name) => facets == null || facets.Length == 0 || facets.Any(l => string.Equals(l, name, StringComparison.OrdinalIgnoreCase));

			// Access is checked against the caller's filter before any query runs.
			CheckDevicesFilterAccess(filter);

			// Items/Status summary pills are not facets — drop their conditions so the facet
			// distributions reflect the rest of the filter.
			DevicesFilter facetFilter = filter.Clone();
			// The caller's filter is passed later to GetDeviceGridStatusFilters, so these changes
			// are made only on facetFilter.
			facetFilter.FilterStatus = DeviceFilterStatus.All;
			facetFilter.PropertyFilter = new DevicePropertyFilterModel { Value = DevicePropertyFilter.All };
			facetFilter.FilterValue = null;

			using EnterpriseServerContext context = _dbContextFactory.Create();
			IQueryable<DeviceFullEntity> query = GetDevicesFilteredQuery(context, facetFilter);

			// Pull just the projected columns we need.
			var rows = query.Select(d => new
			{
				d.OsCaption,
				d.OsBuildNumber,
				d.DeviceType,
				d.AgentVersion,
				d.AzureAdJoined,
				d.IntuneCompliantStatus,
				d.AzureAdMigrationStatus
			})
		.ToList();
			// Total counts every row matching the loosened filter, whichever facets are requested.
			var facets1 = new DeviceFacets { Total = rows.Count };

			if (Want("OperatingSystem"))
			{
				facets1.OperatingSystem = BuildDeviceFacetBuckets(rows.Select(x => x.OsCaption));
			}
			if (Want("OsBuild"))
			{
				facets1.OsBuild = BuildDeviceFacetBuckets(rows.Select(x => x.OsBuildNumber));
			}
			if (Want("DeviceType"))
			{
				// DeviceType is stored as an int and bucketed by enum name; a value with no named
				// member becomes its number as text.
				facets1.DeviceType = BuildDeviceFacetBuckets(rows.Select(x => ((TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType)x.DeviceType).ToString()));
			}
			if (Want("AgentVersion"))
			{
				facets1.AgentVersion = BuildDeviceFacetBuckets(rows.Select(x => x.AgentVersion));
			}
			if (Want("AzureAdJoined"))
			{
				facets1.AzureAdJoined = BuildDeviceFacetBuckets(rows.Select(x => x.AzureAdJoined ? "Yes" : "No"));
			}
			if (Want("IntuneEnrolled"))
			{
				// Only Compliant and NotCompliant count as Enrolled; every other status value,
				// including unknown ones, becomes NotEnrolled.
				facets1.IntuneEnrolled = BuildDeviceFacetBuckets(rows.Select(x => (x.IntuneCompliantStatus == (int)IntuneCompliantStatus.Compliant || x.IntuneCompliantStatus == (int)IntuneCompliantStatus.NotCompliant) ? "Enrolled" : "NotEnrolled"));
			}
			if (Want("AzureAdMigrationStatus"))
			{
				facets1.AzureAdMigrationStatus = BuildDeviceFacetBuckets(rows.Select(x => ((AzureAdMigrationStatus)x.AzureAdMigrationStatus).ToString()));
			}
			if (Want("Status"))
			{
				// Compute Status buckets via the same DB queries as the summary endpoint
				// (GetDeviceGridStatusFilters) so facet counts match the per-status summary
				// counts.
				facets1.Status = GetDeviceGridStatusFilters(filter)
					.Select(kv => new DeviceFacetBucket { Value = kv.Key.ToString(), Count = kv.Value })
					.ToArray();
			}
			return facets1;
		}

		/// <summary>
		/// Null and empty values merge into "(none)", and grouping is case-sensitive. Buckets sort
		/// by count descending, then by value ignoring case. For example,
		/// ["Win11","","Win10","Win11",null] gives (none):2, Win11:2, Win10:1, because '(' sorts
		/// before 'W'.
		/// </summary>
		private static DeviceFacetBucket[] BuildDeviceFacetBuckets(IEnumerable<string> values) =>
			 values.GroupBy(v => string.IsNullOrEmpty(v) ? "(none)" : v)
				 .Select(g => new DeviceFacetBucket { Value = g.Key, Count = g.Count() })
				 .OrderByDescending(b => b.Count)
				 .ThenBy(b => b.Value, StringComparer.OrdinalIgnoreCase)
				 .ToArray();

		public void RunWindowsDiskCleanup(int deviceId)
		{
			DeviceInfo device = GetDevice(deviceId, false, false);
			var cleanupSettings = GetWinAgentSettingsByDevice(device)[WinAgentSettingsKey.CleanupSettings].Get<CleanupSettings>();
			// Without cleanup settings for the device, no command is queued and nothing is
			// reported.
			if (cleanupSettings != null)
			{
				AddDeviceCommand(deviceId, new RunWindowsDiskCleanupCommand
				{
					CleanupSettings = cleanupSettings
				});
			}
		}

		public async Task RunWingetUpdates(int deviceId)
		{
			DeviceInfo device = GetDevice(deviceId, false, false);
			// The block list comes from the device Guid and travels inside the command; the
			// command is queued even when the list is empty.
			var settings = new WingetSettings()
			{
				BlockList = await GetApplicationsWithBlockedUpdates(device.Guid)
			};

			AddDeviceCommand(deviceId, new RunWingetCommand()
			{
				WingetSettings = settings
			});
		}

		public void SendRebootRequiredLetter(List<DeviceInfo_AppUpdateInfo> appsUpdateInfo, int deviceId)
		{
			// Any exception from the lookups or the report is written as a warning and not
			// rethrown.
			try
			{
				DeviceInfo device = GetDevice(deviceId, false, false);
				var settings = GetWinAgentSettingsByDevice(device)[WinAgentSettingsKey.WingetSettings].Get<WingetSettings>();

				// Mail goes out only when winget settings exist and ShowRestartNotification is
				// set.
				if (settings != null && settings.ShowRestartNotification)
				{
					// The recipient is the device's current user in its organization; with no
					// matching account, no mail is sent.
					OrganizationUser account = _organizationController.Value.GetAccount(device.ItemID, device.CurrentUserId);
					if (account != null)
					{
						// The template and CSS are looked up for the security-context user, not
						// for the device user.
						SendReport(appsUpdateInfo, account.PrimaryEmailAddress, _securityContext.User.UserId);
					}
				}
			}
			catch (Exception ex)
			{
				_taskManager.WriteWarning(ex.ToString());
			}
		}

		private void SendReport(List<DeviceInfo_AppUpdateInfo> appsUpdateInfo, string recipient, int userId)
		{
			// Only applications flagged RebootRequired are listed.
			var letter = new Base.MailTemplate.Models.DeviceAppsUpdateReportLetter
			{
				Applications = [.. appsUpdateInfo.Where(a => a.RebootRequired).Select(a => new Base.MailTemplate.Models.DeviceAppUpdateInfo
				{
					Name = a.Name,
					UpdateDate = a.UpdateDate.ToString()
				})]
			};

			// Without any such application, no template is loaded and no mail is sent.
			if (!letter.Applications.Any())
			{
				return;
			}

			var template = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
			template.AddLogoUrl(_securityContext.User.UserId);

			var letterTemplate = _userController.Value.GetMailTemplate(userId, "DeviceAppsRebootNotificationDefaultTemplate");
			var from = letterTemplate.From;
			string cc = letterTemplate.CC;
			var subject = letterTemplate.Subject;
			var body = letterTemplate.HtmlBody;

			// Placeholders in both body and subject are filled from the letter's hashtable.
			body = _packageController.Value.EvaluateTemplate(body, template);
			subject = _packageController.Value.EvaluateTemplate(subject, template);

			try
			{
				// Send failures are caught here, so the caller's catch only sees lookup or
				// template errors.
				_mailHelper.Value.SendMessage(from, recipient, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(userId), global::System.Net.Mail.MailPriority.Normal, true, [], letterTemplate.AipLabelId);
			}
			catch (Exception ex)
			{
				_taskManager.WriteWarning(ex.ToString());
			}
		}

		/// <summary>
		/// Splits a display name written as a single glued PascalCase word into space-separated parts,
		/// keeping a leading DOMAIN\ prefix. Any whitespace, digit or punctuation other than apostrophes
		/// and hyphens, or fewer than two uppercase letters, leaves the name untouched; this only changes
		/// how Name is displayed.
		/// </summary>
		private static string NormalizeUserDisplayName(string name)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(name))
				{
					return name;
				}

				// treat the part after a leading DOMAIN\ as the display body
				var lastSlash = name.LastIndexOf('\\');
				// LastIndexOf makes everything up to the last backslash the prefix, so the body
				// itself never contains one.
				var prefix = lastSlash >= 0 ? name.Substring(0, lastSlash + 1) : string.Empty;
				var body = lastSlash >= 0 ? name.Substring(lastSlash + 1) : name;

				if (body.Length < 2)
				{
					return name;
				}

				// single word only → no digits/whitespace/separators, letters plus internal apostrophes/hyphens
				var internalHumps = 0;
				foreach (var ch in body)
				{
					// Any character that is not a letter, apostrophe or hyphen ends the check and
					// returns the original name.
					if (char.IsWhiteSpace(ch) || char.IsDigit(ch) || (!char.IsLetter(ch) && ch != '\'' && ch != '-'))
					{
						return name;
					}

					if (char.IsUpper(ch))
					{
						internalHumps++;
					}
				}

				// require at least two uppercase letters
				if (internalHumps < 2)
				{
					return name;
				}

				// insert a space wherever an uppercase letter begins a new word
				var sb = new global::System.Text.StringBuilder(body.Length + 4);
				sb.Append(body[0]);
				for (var i = 1; i < body.Length; i++)
				{
					// A space goes in only where an uppercase letter follows a lowercase one. For
					// example, "DOMAIN\JaneDoe" becomes "DOMAIN\Jane Doe", and "Anne-MarieSmith"
					// becomes "Anne-Marie Smith". "JSmith" is unchanged, because S follows an
					// uppercase J.
					if (char.IsUpper(body[i]) && char.IsLower(body[i - 1]))
					{
						sb.Append(' ');
					}

					sb.Append(body[i]);
				}

				return $"{prefix}{sb}";
			}
			catch (Exception)
			{
				// normalization must never throw; a response-shaping failure must not fail the whole request
				return name;
			}
		}

		/// <summary>
		/// IsAzureAd tests the raw Name, before display normalization, for an "AzureAD\" or
		/// "MicrosoftAccount\" prefix, ignoring case. Email is filled from FullName, and null
		/// FullName or SID become empty strings.
		/// </summary>
		private DeviceLoadedUserInfo ToLoadedUserInfo(DeviceLocalUserEntity user) =>
			new()
			{
				Email = user.FullName ?? string.Empty,
				UserName = NormalizeUserDisplayName(user.Name),
				Sid = user.SID ?? string.Empty,
				IsAzureAd = !string.IsNullOrEmpty(user.Name) && (user.Name.StartsWith("AzureAD\\", StringComparison.OrdinalIgnoreCase) || user.Name.StartsWith("MicrosoftAccount\\", StringComparison.OrdinalIgnoreCase)),
				IsDeletedOrgUser = user.OrgAccountType == (int)ExchangeAccountType.DeletedUser,
				IsOrgUser = ((ExchangeAccountType)user.OrgAccountType).IsUserOrOnlineMailbox()
			};
	}
}
