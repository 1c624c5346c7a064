using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	public partial class WindowsAgentController : IWindowsAgentController
	{
		/// <summary>
		/// Returns one page of compliance profiles with their settings, filtered by platform and
		/// name and sorted by name only; Total is the count before paging. If any step throws, the
		/// error is logged and an empty result comes back instead of an exception.
		/// </summary>
		public async Task<PagedData<IntuneComplianceDevicesProfile>> GetIntuneComplianceProfiles(IntuneCompliancePlatformType[] platforms, string orderBy, int pageSize, int pageIndex, string filterValue)
		{

			PagedData<IntuneComplianceDevicesProfile> result = new PagedData<IntuneComplianceDevicesProfile>();



			_taskManager.Write("GetIntuneComplianceProfiles started.");

			try
			{
				await using EnterpriseServerContext db = _dbContextFactory.Create();

				IQueryable<IntuneComplianceProfileEntity> list = db.IntuneComplianceProfile.AsNoTracking()
					.Include(s => s.IntuneComplianceProfileSettings);



				// A null or empty platform list, or one that contains NA, applies no platform
				// filter, so NA acts as "all platforms".
				if (platforms != null && platforms.Length > 0 && platforms.Contains(IntuneCompliancePlatformType.All) == false)
					list = list.Where(t => platforms.Select(p => (int)p).Contains(t.Platform));


				// Both sides are upper-cased so the LIKE match ignores case whatever the database
				// collation is; wildcard characters typed into filterValue keep their LIKE
				// meaning.
				if (!string.IsNullOrEmpty(filterValue))
					list = list.Where(s => EF.Functions.Like(s.Name.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())));

				// Only the second word is read, as the direction; the first is ignored, so
				// "platform DESC" still sorts by name. A null orderBy throws here and ends in the
				// catch.
				string[] elements = orderBy.Split(' ').Select(x => x.Trim())
					.Where(x => !string.IsNullOrEmpty(x)).ToArray();

				if (elements.Length < 2 || elements[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase))
					list = list.OrderBy(a => a.Name);
				else
					list = list.OrderByDescending(a => a.Name);

				// Counted before Skip/Take so Total covers every matching row; pageIndex is
				// zero-based, e.g. pageSize 20 and pageIndex 2 skip 40 rows.
				int total = list.Count();
				list = list.Skip(pageSize * pageIndex).Take(pageSize);





				IntuneComplianceDevicesProfile[] entity = list.Select(t => new IntuneComplianceDevicesProfile()
				{
					Id = t.Id,
					Name = t.Name,
					Platform = (Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneComplianceProfilePlatform)t.Platform,
					Settings = t.IntuneComplianceProfileSettings.Select(s => new IntuneComplianceProfileSettingItem()
					{
						SettingId = s.SettingId,
						ProfileId = s.ProfileId,
						SettingValue = s.SettingValue
					}).ToArray()
				}).ToArray();



				result.Data = entity;
				result.Total = total;

				// This return skips the "completed" log line below, which is written only after a
				// caught error.
				return result;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}



			_taskManager.Write("GetIntuneComplianceProfiles completed.");

			return result;
		}

		// Another generation (IntuneAgentlessDevice table, LogReviewerRuleClaims, ITaskManager.TaskRunning: declared nowhere); nothing calls it: out of the build.
#if WA_OTHER_GENERATION
		/// <summary>
		/// Same paging as above, restricted to one organisation's agentless device profiles, and
		/// sortable by name or platform.
		/// </summary>
		public async Task<PagedData<IntuneAgentlessDeviceProfile>> GetIntuneAgentlessDevice(int orgItemId, IntuneSettingsPlatformType[] platforms, string orderBy, int pageSize, int pageIndex, string filterValue)
		{

			PagedData<IntuneAgentlessDeviceProfile> result = new PagedData<IntuneAgentlessDeviceProfile>();

			RunningBackgroundTask bgTask = _taskManager.TaskRunning();

			_taskManager.Write("GetIntuneAgentlessDevice started.");

			try
			{
				await using EnterpriseServerContext db = _dbContextFactory.Create();

				IQueryable<IntuneAgentlessDeviceProfileEntity> list = db.IntuneAgentlessDevice.AsNoTracking()
					.Include(s => s.IntuneAgentlessDeviceProfileSettings)
					.Where(s => s.OrgItemId == orgItemId);



				if (platforms != null && platforms.Length > 0 && platforms.Contains(IntuneSettingsPlatformType.NA) == false)
					list = list.Where(t => platforms.Contains(t.Platform));


				if (!string.IsNullOrEmpty(filterValue))
					list = list.Where(s => EF.Functions.Like(s.Name.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())));


				// An empty orderBy sorts by name; a first word other than "name" or "platform", in
				// this exact lower case, leaves the rows unsorted before paging.
				if (string.IsNullOrEmpty(orderBy))
					list = list.OrderBy(a => a.Name);
				else
				{
					string[] elements = orderBy.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();

					switch (elements[0])
					{
						case "name":
							{
								if (elements.Length < 2 || elements[1].Equals("ASC", StringComparison.OrdinalIgnoreCase))
									list = list.OrderBy(a => a.Name);
								else
									list = list.OrderByDescending(a => a.Name);
								break;
							}


						case "platform":
							{
								if (elements.Length < 2 || elements[1].Equals("ASC", StringComparison.OrdinalIgnoreCase))
									list = list.OrderBy(a => a.Platform);
								else
									list = list.OrderByDescending(a => a.Platform);
								break;
							}
					}

				}

				int total = list.Count();
				list = list.Skip(pageSize * pageIndex).Take(pageSize);





				IntuneAgentlessDeviceProfile[] entity = list.Select(t => new IntuneAgentlessDeviceProfile()
				{
					Id = t.Id,
					Name = t.Name,
					Platform = t.Platform,
					OrgItemId = orgItemId,
					Settings = t.IntuneAgentlessDeviceProfileSettings.Select(s => new IntuneAgentlessDeviceProfileSettingItem()
					{
						Claim = (LogReviewerRuleClaims)s.SettingId,
						ProfileId = s.ProfileId,
						SettingValue = s.SettingValue
					}).ToArray()
				}).ToArray();



				result.Data = entity;
				result.Total = total;


			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}



			_taskManager.Write("GetIntuneAgentlessDevice completed.");

			return result;
		}
#endif
	}
}
