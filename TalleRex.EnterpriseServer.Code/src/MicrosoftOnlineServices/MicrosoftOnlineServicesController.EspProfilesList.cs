/*
 * Returns one page of ESP profiles, either for one organization item or, when orgItemId is null,
 * those with no organization item. Results are filtered by a case-insensitive display-name
 * substring and sorted by display name, and the total count is taken before paging. When an
 * organization item is given, each WinAgent setting is checked for the ESP profile id it
 * references. Each profile then gets the deduplicated names of settings that reference its Id or
 * any of its organization profiles' GraphIds. Any exception is written through a background task
 * and rethrown.
 */
using Azure.Core;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System.Collections.Concurrent;

using IntuneDeviceProfileSetting = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneDeviceProfileSetting;
using IntuneDeviceTemplateSetting = TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneDeviceTemplateSetting;
using WinAgentSettingsDataModel = TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsDataModel;
using WindowsAgentSettingsDataModel = TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsDataModel;


namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        public async Task<PagedData<IntuneEspProfile>> GetEspProfiles(int? orgItemId, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
            try
            {
                await using var context = _dbContextFactory.Create();

                // Organization profiles and their assignments are loaded eagerly. The conditional
                // picks rows with no organization item for a null orgItemId, and otherwise only
                // rows of that item.
                var query = context.IntuneEspProfile
                    .AsNoTracking()
                    .Include(p => p.IntuneEspOrganizationProfile)
                    .ThenInclude(op => op.IntuneEspProfileAssignment)
                    .Where(p => orgItemId == null ? p.OrgItemId == null : p.OrgItemId == orgItemId)
                    .AsQueryable();

                // Both sides are uppercased and the input is wrapped in wildcards, so "vpn"
                // matches "Corp VPN Setup".
                if (!string.IsNullOrEmpty(filterValue))
                    query = query.Where(p => EF.Functions.Like(p.DisplayName.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())));

                // For "DisplayName DESC" the parts are ["DisplayName", "DESC"], which gives
                // descending order. A null, empty or one-word value gives ascending order. Only
                // the second word is read, so the sort column is always DisplayName.
                var orderText = (orderBy ?? string.Empty).Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
                bool sortAscending = orderText.Length < 2 || orderText[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase);

                query = sortAscending ? query.OrderBy(a => a.DisplayName) : query.OrderByDescending(a => a.DisplayName);

                // Counting before Skip and Take makes Total cover the whole filtered set, not just
                // this page.
                var total = await query.CountAsync();
                // pageIndex is zero-based, so pageSize 20 and pageIndex 2 skip 40 rows and take
                // 20.
                var entities = await query.Skip(pageSize * pageIndex).Take(pageSize).ToListAsync();
                entities.ForEach(KeepVisibleEspOrgProfiles);
                var data = entities.ToArray(EsMapper.ToIntuneEspProfile);

                // tải ánh xạ template WinAgent theo từng ESP profile
                if (orgItemId != null && data.Length > 0)
                {
                    // The mapping is built only when an organization item is given and the page
                    // has profiles.
                    var winAgentSettings = _windowsAgentController.Value.GetWinAgentSettingsDataList(orgItemId);
                    var profileToTemplateMapping = new Dictionary<string, List<string>>();

                    // Xây dựng ánh xạ
                    foreach (var setting in winAgentSettings)
                    {
                        // Each setting is fetched again by its Id to read its EspProfileId value,
                        // so this makes one call per setting.
                        var espProfileId = _windowsAgentController.Value.GetWinAgentSettings(setting.Id)[WinAgentSettingsKey.EspProfileId].StringValue;
                        if (!string.IsNullOrEmpty(espProfileId))
                        {
                            // Several settings can reference the same profile id, so each key
                            // holds a list of setting names.
                            if (!profileToTemplateMapping.ContainsKey(espProfileId))
                                profileToTemplateMapping[espProfileId] = new List<string>();

                            profileToTemplateMapping[espProfileId].Add(setting.Name);
                        }
                    }

                    // Cập nhật dữ liệu ESP profiles với tên template
                    foreach (var profile in data)
                    {
                        var assignedTemplates = new List<string>();

                        // Kiểm tra theo Id
                        if (profileToTemplateMapping.TryGetValue(profile.Id.ToString(), out var templatesById))
                            assignedTemplates.AddRange(templatesById);

                        // Kiểm tra theo GraphId cho các tổ chức
                        if (profile.IntuneEspOrganizationProfile != null)
                        {
                            foreach (var orgProfile in profile.IntuneEspOrganizationProfile)
                            {
                                if (!string.IsNullOrEmpty(orgProfile.GraphId) &&
                                    profileToTemplateMapping.TryGetValue(orgProfile.GraphId, out var templatesByGraphId))
                                {
                                    assignedTemplates.AddRange(templatesByGraphId);
                                }
                            }
                        }

                        // Distinct drops a name that was found through both Id and GraphId.
                        // Profiles with no match keep whatever value the mapper gave them.
                        if (assignedTemplates.Count > 0)
                            profile.AssignedDeviceTemplateNames = assignedTemplates.Distinct().ToArray();
                    }
                }

                return new PagedData<IntuneEspProfile>()
                {
                    Data = data,
                    Total = total
                };
            }
            catch (Exception e)
            {
                // The task is started only on failure, so the message and the error are written
                // under it. The value returned by WriteError is what gets thrown.
                RunningBackgroundTask task = _taskManager.StartTask(MicrosoftOnlineServices, "GetEspProfiles", orgItemId);
                try
                {
                    _taskManager.Write($"Error getting ESP profiles (orgItemId: {orgItemId})");
                    throw _taskManager.WriteError(e);
                }
                finally
                {
                    // The finally block disposes the task even though the catch block always
                    // rethrows.
                    if (task != null)
                    {
                        task.Dispose();
                        task = null;
                    }
                }
            }
        }
    }
}
