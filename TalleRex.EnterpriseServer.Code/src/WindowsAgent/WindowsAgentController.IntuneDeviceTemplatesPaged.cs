/*
 * Returns one page of Intune device templates, filtered by platform and case-insensitive name
 * match, sorted by name, with the total number of matching rows. The query is built step by step,
 * counted before paging, then projected to lightweight objects; any exception is logged and yields
 * an empty page.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent {
	public partial class WindowsAgentController : IWindowsAgentController {
		// ---- Template Read Operations ----

		public async Task<Base.Common.PagedData<IntuneDeviceTemplate>> GetIntuneDeviceTemplates(string systemUser, IntuneSettingsPlatformType[] platforms, string filterValue, string orderBy, int pageSize, int pageIndex) {
			_taskManager.Write("GetIntuneDeviceTemplates started.", Array.Empty<string>());

			//--------------------------------------

			try {
				await using var context = _dbContextFactory.Create();

				var source = context.IntuneDeviceTemplate.AsNoTracking().Include(t => t.IntuneDeviceTemplateSetting).ThenInclude(s => s.SettingsCatalog).AsQueryable();

				if (platforms != null && platforms.Length > 0) {
					source = source.Where(t => platforms.Select(p => (int)p).Contains(t.PlatformType));
				}

				if (!string.IsNullOrEmpty(filterValue)) {
					source = source.Where(s => EF.Functions.Like(s.Name.ToUpper(), $"%{filterValue.ToUpper()}%"));
				}

				var sort = orderBy.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();

				// No second word, or a second word equal to ASC in any case, sorts ascending;
				// "Name desc" or any other second word sorts descending.
				source = sort.Length < 2 || sort[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase) ? source.OrderBy(a => a.Name) : source.OrderByDescending(a => a.Name);

				// Counted before Skip/Take so Total covers every matching row.
				var totalRows = source.Count();

				// pageIndex is zero-based: size 20, index 2 skips 40 rows and returns rows 41 to
				// 60.
				source = source.Skip(pageSize * pageIndex).Take(pageSize);

				// Settings are left empty in each returned template.
				var result = source.Select(t => new IntuneDeviceTemplate {
					Id = t.Id,
					Name = t.Name,
					Platform = (IntuneSettingsPlatformType)t.PlatformType,
					BaselinePolicy = t.BaselinePolicy,
					Settings = Array.Empty<IntuneDeviceTemplateSetting>()
				}).ToArray();

				return new() { Data = result, Total = totalRows };
			} catch (Exception exception) {
				_taskManager.WriteError(exception);
			}

			//--------------------------------------

			_taskManager.Write("GetIntuneDeviceTemplates completed.", Array.Empty<string>());

			// Reached only after an exception, returning a page with no data.
			return new();
		}
	}
}
