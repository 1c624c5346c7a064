using TalleRex.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public async Task<PagedData<IntuneComplianceAgentlessProfile>> GetIntuneComplianceAgentlessProfiles(
          int orgItemId, IntuneCompliancePlatformType[] platforms, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
            // Access is checked before the try, so a denial propagates instead of becoming an
            // empty page.
            _securityContext.CheckAccess(orgItemId);
            _taskManager.Write("GetIntuneComplianceAgentlessProfiles started.");
            try
            {
                await using EnterpriseServerContext context = _dbContextFactory.Create();
                IQueryable<IntuneComplianceAgentlessProfileEntity> query = context.IntuneComplianceAgentlessProfile
                  .Where(s => s.OrgItemId == orgItemId).AsNoTracking();
                // Any in the list, or an empty or null list, means no platform filter at all.
                if (platforms != null && platforms.Length > 0 && !platforms.Contains(IntuneCompliancePlatformType.All))
                    query = query.Where(t => platforms.Select(p => (int)p).Contains(t.Platform));
                // Both sides are upper-cased so the Like match ignores case whatever the database
                // collation is.
                if (!string.IsNullOrEmpty(filterValue))
                    query = query.Where(s => EF.Functions.Like(s.Name.ToUpper(),
                      string.Format("%{0}%", filterValue.ToUpper())));
                // The second word of orderBy picks the direction; a null orderBy throws here and
                // ends in the empty page.
                string[] orderColumns = orderBy.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
                // Sorting is always by Name; only an explicit non-"ASC" second word sorts
                // descending, so "Name", "" or one word sort ascending.
                query = orderColumns.Length < 2 || orderColumns[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase) ? 
                    query.OrderBy(a => a.Name) : query.OrderByDescending(a => a.Name);
                // Counted after filtering but before paging, so Total is the full match count, not
                // the page size.
                int totalRecords = query.Count();
                // pageIndex is zero-based; pageSize 20 and pageIndex 2 skip 40 rows and take 20.
                query = query.Skip(pageSize * pageIndex).Take(pageSize);
                PagedData<IntuneComplianceAgentlessProfile> r = new PagedData<IntuneComplianceAgentlessProfile>();
                // Settings are never loaded here; callers get an empty array, not null, and must
                // fetch settings separately.
                r.Data = query.Select(t => new IntuneComplianceAgentlessProfile()
                {
                    Id = t.Id,
                    Name = t.Name,
                    Platform = (IntuneComplianceProfilePlatform)t.Platform,
                    Ownership = (IntuneDeviceOwnershipType)t.Ownership,
                    OrgItemId = t.OrgItemId,
                    Settings = Array.Empty<IntuneComplianceProfileSettingItem>(),
                }).ToArray();
                r.Total = totalRecords;
                return r;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            // Reached only after an exception, since success returns inside the try.
            _taskManager.Write("GetIntuneComplianceAgentlessProfiles completed.");
            // Failures yield an empty page so callers cannot tell an error from no matches.
            return new PagedData<IntuneComplianceAgentlessProfile>();
        }

        // Another generation (IntuneComplianceAgentlessDevicesProfile table with a Devices link, which no TalleRex.EnterpriseServer.DataBase migration creates); nothing calls it: out of the build.
#if WA_OTHER_GENERATION
        /// <summary>
        /// Not scoped to an organization and runs without an access check.
        /// </summary>
        public async Task<PagedData<IntuneComplianceDevicesProfile>> GetIntuneDevicesComplianceProfiles(
          IntuneCompliancePlatformType[] platforms, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
            _taskManager.Write("GetIntuneDevicesComplianceProfiles started.");
            try
            {
                await using EnterpriseServerContext context = _dbContextFactory.Create();
                IQueryable<IntuneComplianceAgentlessDevicesProfileEntity> query = context.IntuneComplianceAgentlessDevicesProfile;
                if (platforms != null && platforms.Length > 0 && !platforms.Contains(IntuneCompliancePlatformType.All))
                    query = query.Where(t => platforms.Select(p => (int)p).Contains(t.Platform));
                if (!string.IsNullOrEmpty(filterValue))
                    query = query.Where(s => EF.Functions.Like(s.Name.ToUpper(),
                      string.Format("%{0}%", filterValue.ToUpper())));
                string[] orderColumns = orderBy.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
                query = orderColumns.Length < 2 || orderColumns[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase) ?
                    query.OrderBy(a => a.Name) : query.OrderByDescending(a => a.Name);
                int totalRecords = query.Count();
                query = query.Skip(pageSize * pageIndex).Take(pageSize);
                PagedData<IntuneComplianceDevicesProfile> r = new PagedData<IntuneComplianceDevicesProfile>();
                r.Data = query.Select(t => new IntuneComplianceDevicesProfile()
                {
                    Id = t.Id,
                    Name = t.Name,
                    Platform = (IntuneComplianceProfilePlatform)t.Platform,
                    DevicesCount = t.Devices.Count,
                    Settings = Array.Empty<IntuneComplianceProfileSettingItem>(),
                }).ToArray();
                r.Total = totalRecords;
                return r;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            _taskManager.Write("GetIntuneDevicesComplianceProfiles completed.");
            return new PagedData<IntuneComplianceDevicesProfile>();
        }
#endif
    }
}
