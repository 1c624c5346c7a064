/*
 * Returns one page of an organization's Intune agentless device profiles after an access check,
 * optionally filtered by platform and by a case-insensitive name match and sorted by name. The
 * total row count is taken after filtering but before paging, so callers get both the page and the
 * full filtered count. Any exception is logged and turned into an empty page.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Azure.Devices;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public async Task<PagedData<IntuneAgentlessDeviceProfile>> GetIntuneDeviceAgentlessProfiles(int orgItemId, IntuneSettingsPlatformType[] platforms, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
            // The access check runs before the task is started, so an access failure is not logged
            // through the task's error handling.
            _securityContext.CheckAccess(orgItemId);
            using var task = _taskManager.StartTask("WINDOWS_AGENT", "GetIntuneDeviceAgentlessProfiles");
            try
            {
                await using var context = _dbContextFactory.Create();
                IQueryable<IntuneAgentlessDeviceProfileEntity> query = context
                    .IntuneAgentlessDeviceProfile
                    .Where(p => p.OrgItemId == orgItemId)
                    .AsNoTracking()
                    .Include(o => o.IntuneAgentlessDeviceProfileSetting)
                        .ThenInclude(s => s.SettingsCatalog);

                // A null or empty platforms array applies no platform filter; the enum values are
                // cast to int to match the stored column.
                if (platforms != null && platforms.Length > 0)
                {
                    query = query.Where(t => platforms.Select(p => (int)p).Contains(t.PlatformType));
                }

                if (!string.IsNullOrEmpty(filterValue))
                {

                    // Upper-casing both sides makes the substring match case-insensitive.
                    query = query.Where(s =>
                        EF.Functions.Like(s.Name.ToUpper(), string.Format("%{0}%", filterValue.ToUpper()))
                    );
                }


                // Only the second token is read and the sort column is always Name, so "Name desc"
                // sorts descending while "Name" or "Name asc" sorts ascending; a null orderBy
                // throws and yields an empty page.
                var args = orderBy.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
                if (args.Length < 2 || args[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase))
                {
                    query = query.OrderBy(a => a.Name);
                }
                else
                {
                    query = query.OrderByDescending(a => a.Name);
                }
                var totalRows = query.Count();

                // pageIndex is zero-based: pageSize 20 and pageIndex 2 skip 40 rows and return
                // rows 41 to 60.
                query = query.Skip(pageSize * pageIndex).Take(pageSize);

                // Only scalar fields are copied, with enum casts; Settings is set to an empty
                // array.
                var templates = query.Select(t => new IntuneAgentlessDeviceProfile()
                {
                    Id = t.Id,
                    Name = t.Name,
                    OwnershipType = (IntuneDeviceOwnershipType)t.OwnershipType,
                    Platform = (IntuneSettingsPlatformType)t.PlatformType,
                    OrgItemId = t.OrgItemId,
                    Settings = Array.Empty<IntuneDeviceTemplateSetting>(),

                }).ToArray();

                return new PagedData<IntuneAgentlessDeviceProfile>()
                {
                    Data = templates,
                    Total = totalRows
                };
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so control falls through to the completion message
                // and the empty result below, which only this path reaches.
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("GetIntuneDeviceAgentlessProfiles completed.");

            return new PagedData<IntuneAgentlessDeviceProfile>();
        }
    }
}
