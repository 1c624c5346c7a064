/*
 * Manages Intune enrollment status page (ESP) profiles for organizations, and forwards two PIM
 * role calls to the online-services proxy. Each profile is a stored row: a null OrgItemId marks a
 * shared template, and a value marks an organization's own profile. Deployment rows link a profile
 * to an organization and keep the Graph id of the copy created in the cloud. Reads, creates and
 * updates touch only the database, while DeployEspProfile, UndeployEspProfile and DeleteEspProfile
 * also create or delete the cloud copy through the proxy returned with the organization's
 * settings. Access is checked through the security context before data is returned or changed, and
 * every public ESP method logs failures under a named task and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;
using System.Linq.Dynamic.Core;
using MicrosoftOnlineServicesProxy = TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Microsoft Intune device management operations.
    /// </summary>
    public partial class MicrosoftOnlineServicesController
    {
        /// <summary>
        /// Updates a PIM role eligibility request.
        /// </summary>
        /// <param name="itemId">Organization item ID</param>
        /// <param name="userPrincipalId">User principal name</param>
        /// <param name="roleDefinitionId">Entra directory role definition id</param>
        /// <param name="justification">Justification text for the request</param>
        /// <param name="startDateTime">Start of the assignment</param>
        /// <param name="endDateTime">End of the assignment</param>
        public void UpdateRoleEligibility(
            int itemId,
            string userPrincipalId,
            string roleDefinitionId,
            string justification,
            DateTimeOffset startDateTime,
            DateTimeOffset? endDateTime)
        {
            // The helper returns the proxy and, through the out parameter, the organization's
            // settings. Both come from the same itemId lookup, and the settings must be handed
            // back to the proxy call that follows.
            OrganizationO365Settings settings;
            MicrosoftOnlineServicesProxy onlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
            onlineService.UpdateRoleEligibility(settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime);
        }

        /// <summary>
        /// Extends a PIM role active assignment's end date.
        /// </summary>
        public void ExtendRoleAssignment(
            int itemId,
            string userPrincipalId,
            string roleDefinitionId,
            string justification,
            DateTimeOffset? endDateTime)
        {
            // Same lookup as UpdateRoleEligibility, but no start date is sent: only the end date
            // of the assignment is passed, and a null endDateTime is forwarded unchanged.
            OrganizationO365Settings settings;
            MicrosoftOnlineServicesProxy onlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
            onlineService.ExtendRoleAssignment(settings, userPrincipalId, roleDefinitionId, justification, endDateTime);
        }

        #region Enrollment Status Page

        /// <summary>
        /// A null orgItemId marks a shared template, so no organization access check runs for it.
        /// Any value is passed to CheckAccess for the caller's security context.
        /// </summary>
        private void CheckEspProfileOrganization(int? orgItemId)
        {
            if (orgItemId.HasValue)
            {
                _securityContext.CheckAccess(orgItemId.Value);
            }
        }

        /// <summary>
        /// Trims a loaded template's deployment list to the deployments the caller may see. A
        /// deployment with no OrgItemId of its own takes the template's. When both are null the
        /// pattern match fails, and a non-administrator loses that row.
        /// </summary>
        private void KeepVisibleEspOrgProfiles(IntuneEspProfileEntity template)
        {
            // Administrators may see every org profile deployed for the template
            if (template?.IntuneEspOrganizationProfile == null || _securityContext.IsAdministrator)
            {
                return;
            }

            // Example: a template with OrgItemId 7 has deployments with OrgItemId 5 and null,
            // which gives owners 5 and 7. Each is kept only if HasAccessToOrganization returns
            // true for its owner. The list is replaced in memory only; callers load the entity
            // untracked, so nothing is written back.
            template.IntuneEspOrganizationProfile = template.IntuneEspOrganizationProfile
                .Where(op => (op.OrgItemId ?? template.OrgItemId) is int owningOrgId && _securityContext.HasAccessToOrganization(owningOrgId))
                .ToList();
        }

        /// <summary>
        /// Gets ESP profiles for the enterprise (paginated/filtered). Templates (OrgItemId == null)
        /// are shared; organization overrides belong to the caller's organization.
        /// </summary>
        public async Task<PagedData<IntuneEspProfile>> GetEspProfiles(
            string filterValue, string orderBy, int pageSize, int pageIndex, int? orgItemId)
        {
            try
            {
                await using var db = _dbContextFactory.Create();
                // The rows are only read and mapped, hence AsNoTracking. The Include chain loads
                // each profile's deployments and their assignments, so the mapper and
                // KeepVisibleEspOrgProfiles see them without further queries.
                var query = db.IntuneEspProfile.AsNoTracking()
                    .Include(p => p.IntuneEspOrganizationProfile)
                        .ThenInclude(op => op.IntuneEspProfileAssignment)
                    .AsQueryable();

                // Administrators may target a specific organization; everyone else is scoped
                // to the organization derived from the security context.
                int? scopeOrgItemId = _securityContext.IsAdministrator
                    ? orgItemId
                    : (_securityContext.User.IsPeer ? _securityContext.User.TenantId : _securityContext.User.OwnerId);

                // Scoped callers see their own organization's profiles plus every shared template
                // (OrgItemId null). For a peer user the scope is the tenant id; for other
                // non-administrators it is the owner id. The scope is null only when an
                // administrator passes no orgItemId, and then profiles of every organization are
                // returned.
                if (scopeOrgItemId.HasValue)
                {
                    query = query.Where(p => p.OrgItemId == scopeOrgItemId || p.OrgItemId == null);
                }

                // The filter matches an exact id when the text parses as a whole number, or a
                // case-insensitive substring of the name or description. Example: "42" matches the
                // profile with Id 42 and any profile whose name or description contains "42",
                // while "esp" matches text only. Description is null-checked because it is
                // optional; DisplayName is read directly.
                if (!string.IsNullOrEmpty(filterValue))
                {
                    long searchId;
                    var isNumeric = long.TryParse(filterValue, out searchId);
                    var search = filterValue.Trim().ToLower();

                    query = query.Where(a =>
                        (isNumeric && a.Id == searchId) ||
                        a.DisplayName.ToLower().Contains(search) ||
                        (a.Description != null && a.Description.ToLower().Contains(search)));
                }

                // The sort string is parsed by System.Linq.Dynamic.Core, so it can be a property
                // name with an optional direction, such as "DisplayName desc". An empty value
                // falls back to DisplayName. The sort is applied before Skip and Take so that each
                // page is cut from a fixed order.
                query = query.OrderBy(string.IsNullOrEmpty(orderBy) ? "DisplayName" : orderBy);

                // The count runs on the filtered query before paging, so TotalItems is the number
                // of all matches, not just this page. Example: pageSize 20 and pageIndex 2 skip 40
                // rows and take rows 41 to 60.
                var totalItems = await query.CountAsync();
                var items = await query.Skip(pageSize * pageIndex).Take(pageSize)
                    .ToListAsync();

                var rowCount = 0;
                var results = new List<IntuneEspProfile>();

                // Each returned profile first has its deployment list cut to organizations the
                // caller may see, then is mapped to the service model. The loop stops once
                // pageSize items have been added.
                foreach (var item in items)
                {
                    if (rowCount >= pageSize)
                        break;

                    KeepVisibleEspOrgProfiles(item);
                    results.Add(EsMapper.ToIntuneEspProfile(item));
                    rowCount++;
                }

                // PageSize echoes the request; the page index is not part of the result.
                return new PagedData<IntuneEspProfile>
                {
                    PageSize = pageSize,
                    Items = results,
                    TotalItems = totalItems
                };
            }
            catch (Exception ex)
            {
                // A task is started only on failure, so the error is recorded with the call's
                // inputs. The exception returned by WriteError is then thrown, so callers still
                // see the failure. The other methods follow the same pattern.
                using (_taskManager.StartTask(MicrosoftOnlineServices, "GetEspProfiles", filterValue, orderBy, pageSize, pageIndex))
                {
                    _taskManager.Write("Error getting ESP profiles");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Gets an ESP profile by id.
        /// </summary>
        public async Task<IntuneEspProfile> GetEspProfile(int id)
        {
            try
            {
                await using var db = _dbContextFactory.Create();
                // The profile is read untracked with its deployments and assignments. A missing id
                // leaves entity null; the null skips the access check and the deployment filter
                // and is handed to the mapper as is.
                var entity = await db.IntuneEspProfile.AsNoTracking()
                    .Include(p => p.IntuneEspOrganizationProfile)
                        .ThenInclude(op => op.IntuneEspProfileAssignment)
                    .FirstOrDefaultAsync(p => p.Id == id);

                // Access is checked on the stored OrgItemId before anything is returned, and a
                // shared template (null) passes for any caller. The deployment list is then
                // trimmed to the organizations the caller can see.
                CheckEspProfileOrganization(entity?.OrgItemId);
                KeepVisibleEspOrgProfiles(entity);

                return EsMapper.ToIntuneEspProfile(entity);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "GetEspProfile", id))
                {
                    _taskManager.Write($"Error getting ESP profile {id}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Creates an ESP profile.
        /// </summary>
        public async Task<int> CreateEspProfile(IntuneEspProfile profile)
        {
            try
            {
                // Access is checked against the organization named in the incoming profile before
                // the database is touched. A profile with no OrgItemId is created as a shared
                // template.
                CheckEspProfileOrganization(profile.OrgItemId);

                await using var db = _dbContextFactory.Create();
                var entity = EsMapper.ToIntuneEspProfileEntity(profile);
                // Id is zeroed so the database assigns a new key even if the caller sent one.
                // After SaveChangesAsync the generated key is on entity.Id, and that is what is
                // returned.
                entity.Id = 0;
                // CreatedBy is the username of the calling user, looked up by the user id in the
                // security context; CreatedDate is stored in UTC.
                entity.CreatedBy = _userController.Value.GetUserInternally(_securityContext.User.UserId).Username;
                entity.CreatedDate = DateTime.UtcNow;

                await db.IntuneEspProfile.AddAsync(entity);
                await db.SaveChangesAsync();

                return entity.Id;
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "CreateEspProfile", profile?.DisplayName))
                {
                    _taskManager.Write($"Error creating ESP profile '{profile?.DisplayName}'");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Updates an ESP profile.
        /// </summary>
        public async Task UpdateEspProfile(IntuneEspProfile profile)
        {
            try
            {
                await using var db = _dbContextFactory.Create();
                // FindAsync returns a tracked entity, so the field assignments below are written
                // by SaveChangesAsync without an explicit Update call.
                var entity = await db.IntuneEspProfile.FindAsync(profile.Id);
                if (entity == null)
                {
                    throw new Exception($"ESP profile {profile.Id} not found");
                }

                // The check uses the stored OrgItemId, not the one in the incoming profile.
                // OrgItemId itself is never copied, so an update cannot move a profile to another
                // organization.
                CheckEspProfileOrganization(entity.OrgItemId);

                // Only these settings are copied; IsDefault, CreatedBy, CreatedDate and the
                // deployment rows keep their stored values. Nothing is pushed to Graph here, so
                // deployed copies change only when DeployEspProfile runs again.
                entity.DisplayName = profile.DisplayName;
                entity.Description = profile.Description;
                entity.ShowInstallationProgress = profile.ShowInstallationProgress;
                entity.BlockDeviceSetupRetryByUser = profile.BlockDeviceSetupRetryByUser;
                entity.AllowDeviceResetOnInstallFailure = profile.AllowDeviceResetOnInstallFailure;
                entity.AllowLogCollectionOnInstallFailure = profile.AllowLogCollectionOnInstallFailure;
                entity.CustomErrorMessage = profile.CustomErrorMessage;
                entity.InstallProgressTimeoutInMinutes = profile.InstallProgressTimeoutInMinutes;
                entity.AllowDeviceUseOnInstallFailure = profile.AllowDeviceUseOnInstallFailure;
                entity.SelectedMobileAppIds = profile.SelectedMobileAppIds;
                entity.AllowNonBlockingAppInstallation = profile.AllowNonBlockingAppInstallation;
                entity.InstallQualityUpdates = profile.InstallQualityUpdates;
                entity.TrackInstallProgressForAutopilotOnly = profile.TrackInstallProgressForAutopilotOnly;
                entity.DisableUserStatusTrackingAfterFirstUser = profile.DisableUserStatusTrackingAfterFirstUser;
                entity.ModifiedDate = DateTime.UtcNow;

                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "UpdateEspProfile", profile?.Id))
                {
                    _taskManager.Write($"Error updating ESP profile {profile?.Id}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Deletes an ESP profile.
        /// </summary>
        public async Task DeleteEspProfile(int id)
        {
            try
            {
                await using var db = _dbContextFactory.Create();
                // The entity is tracked and loaded with its deployment rows, which are needed to
                // find every cloud copy to delete.
                var entity = await db.IntuneEspProfile
                    .Include(p => p.IntuneEspOrganizationProfile)
                    .FirstOrDefaultAsync(p => p.Id == id);

                // An unknown id is not an error: nothing is deleted and the call returns normally.
                if (entity != null)
                {
                    CheckEspProfileOrganization(entity.OrgItemId);

                    // The profile currently marked default cannot be removed until
                    // SetDefaultEspProfile marks another one.
                    if (entity.IsDefault)
                    {
                        throw new Exception("Cannot delete the default ESP profile");
                    }

                    // Remove the ESP profile from the cloud configuration of all
                    // organizations it is deployed to. Deleting the local row alone would
                    // leave the enrollment status page behind in Intune.
                    if (entity.IntuneEspOrganizationProfile != null)
                    {
                        foreach (var orgProfile in entity.IntuneEspOrganizationProfile)
                        {
                            // A deployment is removed from the cloud only when it has a Graph id
                            // and an owning organization, taken from the deployment or, if that is
                            // null, from the template. Example: a shared template deployed to org
                            // 12 with a GraphId uses org 12's settings, while a deployment with an
                            // empty GraphId is skipped.
                            if (!string.IsNullOrEmpty(orgProfile.GraphId) && (orgProfile.OrgItemId ?? entity.OrgItemId) is int owningOrgId)
                            {
                                try
                                {
                                    OrganizationO365Settings settings;
                                    // Settings and proxy are resolved per deployment, because each
                                    // deployment may belong to a different organization.
                                    await _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(
                                            out settings, owningOrgId)
                                        .DeleteEnrollmentStatusPageAsync(settings, orgProfile.GraphId);
                                }
                                catch (Exception undeployEx)
                                {
                                    // Best effort - keep deleting locally even if the cloud
                                    // profile is already gone or unreachable
                                    _taskManager.Write($"Warning: failed to delete Graph ESP profile {orgProfile.GraphId}: {undeployEx.Message}");
                                }
                            }
                        }
                    }

                    // The local row is removed after the cloud loop, so a failed Graph delete
                    // still leaves the profile deleted here, with only a warning written.
                    db.IntuneEspProfile.Remove(entity);
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "DeleteEspProfile", id))
                {
                    _taskManager.Write($"Error deleting ESP profile {id}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Resets an organization ESP profile to its default values.
        /// </summary>
        public async Task ResetEspProfileToDefault(int id)
        {
            try
            {
                await using var db = _dbContextFactory.Create();
                // The entity is tracked, so the assignments below are saved by SaveChangesAsync.
                var entity = await db.IntuneEspProfile.FindAsync(id);
                if (entity == null)
                {
                    throw new Exception($"ESP profile {id} not found");
                }

                CheckEspProfileOrganization(entity.OrgItemId);

                // Reset to the default profile's values (if one exists)
                var defaultTemplate = await db.IntuneEspProfile.AsNoTracking()
                    .FirstOrDefaultAsync(p => p.IsDefault && p.Id != id);

                // The values come from whichever other profile is marked default, and the
                // profile's own name and description are kept. The fixed values below apply when
                // no other default exists, for example when the profile being reset is itself the
                // default.
                if (defaultTemplate != null)
                {
                    entity.ShowInstallationProgress = defaultTemplate.ShowInstallationProgress;
                    entity.BlockDeviceSetupRetryByUser = defaultTemplate.BlockDeviceSetupRetryByUser;
                    entity.AllowDeviceResetOnInstallFailure = defaultTemplate.AllowDeviceResetOnInstallFailure;
                    entity.AllowLogCollectionOnInstallFailure = defaultTemplate.AllowLogCollectionOnInstallFailure;
                    entity.CustomErrorMessage = defaultTemplate.CustomErrorMessage;
                    entity.InstallProgressTimeoutInMinutes = defaultTemplate.InstallProgressTimeoutInMinutes;
                    entity.AllowDeviceUseOnInstallFailure = defaultTemplate.AllowDeviceUseOnInstallFailure;
                    entity.SelectedMobileAppIds = defaultTemplate.SelectedMobileAppIds;
                    entity.AllowNonBlockingAppInstallation = defaultTemplate.AllowNonBlockingAppInstallation;
                    entity.InstallQualityUpdates = defaultTemplate.InstallQualityUpdates;
                    entity.TrackInstallProgressForAutopilotOnly = defaultTemplate.TrackInstallProgressForAutopilotOnly;
                    entity.DisableUserStatusTrackingAfterFirstUser = defaultTemplate.DisableUserStatusTrackingAfterFirstUser;
                }
                else
                {
                    entity.ShowInstallationProgress = false;
                    entity.BlockDeviceSetupRetryByUser = false;
                    entity.AllowDeviceResetOnInstallFailure = false;
                    entity.AllowLogCollectionOnInstallFailure = false;
                    entity.CustomErrorMessage = null;
                    // 60 is the fallback install progress timeout in minutes. Every flag is
                    // switched off, and the error message and app list are cleared.
                    entity.InstallProgressTimeoutInMinutes = 60;
                    entity.AllowDeviceUseOnInstallFailure = false;
                    entity.SelectedMobileAppIds = null;
                    entity.AllowNonBlockingAppInstallation = false;
                    entity.InstallQualityUpdates = false;
                    entity.TrackInstallProgressForAutopilotOnly = false;
                    entity.DisableUserStatusTrackingAfterFirstUser = false;
                }

                entity.ModifiedDate = DateTime.UtcNow;
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "ResetEspProfileToDefault", id))
                {
                    _taskManager.Write($"Error resetting ESP profile {id} to default");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Marks an ESP profile as the default one.
        /// </summary>
        public async Task SetDefaultEspProfile(int id)
        {
            try
            {
                await using var db = _dbContextFactory.Create();
                // All profiles are loaded and tracked, so exactly one row ends up default in a
                // single save. Example: with profiles 1, 2 and 3 and id 2, only profile 2 has
                // IsDefault true afterwards. An id that matches no profile leaves none marked
                // default.
                var allProfiles = await db.IntuneEspProfile.ToListAsync();
                foreach (var p in allProfiles)
                {
                    p.IsDefault = p.Id == id;
                }
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "SetDefaultEspProfile", id))
                {
                    _taskManager.Write($"Error setting default ESP profile {id}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Deploys an ESP profile to an Entra ID organization.
        /// </summary>
        public async Task<IntuneEspOrganizationProfile> DeployEspProfile(int orgItemId, int espProfileId)
        {
            try
            {
                OrganizationO365Settings orgSettings;
                // The proxy and settings are resolved from the target organization first. The
                // Graph create call below uses them, so the cloud copy is always made for
                // orgItemId.
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, orgItemId);

                // Get the local ESP profile
                await using var db = _dbContextFactory.Create();
                // Unlike the read methods, this load is tracked. MapToEnrollmentStatusPage may
                // change fields on this entity, and the SaveChangesAsync calls further down then
                // save those changes too.
                var profileEntity = await db.IntuneEspProfile.FirstOrDefaultAsync(p => p.Id == espProfileId);
                if (profileEntity == null)
                {
                    throw new Exception($"ESP profile {espProfileId} not found");
                }

                // Access is checked on the profile's owner; a shared template skips this check.
                CheckEspProfileOrganization(profileEntity.OrgItemId);

                // Map to Graph API model (disable apps/updates if non-blocking is off)
                var espPage = MapToEnrollmentStatusPage(profileEntity);

                // Deploy the profile to Graph API
                var graphId = (await service.CreateEnrollmentStatusPageAsync(orgSettings, espPage))?.Id;

                // Update or create the org tracking record
                var existingOrgProfile = await db.IntuneEspOrganizationProfile
                    .FirstOrDefaultAsync(op => op.EspProfileId == espProfileId && (op.OrgItemId == orgItemId || op.EspProfile.OrgItemId == orgItemId));

                // An existing deployment matches when it belongs to this organization directly, or
                // through the template's OrgItemId. Each call creates a new Graph object and
                // replaces the stored GraphId with the new id. A null result from the create call
                // stores a null GraphId while still marking the row Synced.
                if (existingOrgProfile != null)
                {
                    // The sync fields are reset here, so any error message left by an earlier
                    // attempt is cleared.
                    existingOrgProfile.GraphId = graphId;
                    existingOrgProfile.LastSyncStatus = "Synced";
                    existingOrgProfile.LastSyncAt = DateTime.UtcNow;
                    existingOrgProfile.ErrorMessage = null;
                    await db.SaveChangesAsync();
                    return EsMapper.ToIntuneEspOrganizationProfile(existingOrgProfile);
                }

                // Create new org profile deployment record
                var orgProfileEntity = new IntuneEspOrganizationProfileEntity
                {
                    EspProfileId = espProfileId,
                    OrgItemId = orgItemId,
                    GraphId = graphId,
                    LastSyncStatus = "Synced",
                    LastSyncAt = DateTime.UtcNow,
                    DeployedDate = DateTime.UtcNow
                };

                // A first deployment gets a new row, with DeployedDate and LastSyncAt set to UTC
                // now. The mapped result carries the key assigned on save.
                await db.IntuneEspOrganizationProfile.AddAsync(orgProfileEntity);
                await db.SaveChangesAsync();

                return EsMapper.ToIntuneEspOrganizationProfile(orgProfileEntity);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "DeployEspProfile", orgItemId, espProfileId))
                {
                    _taskManager.Write($"Error deploying ESP profile {espProfileId} to org {orgItemId}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Builds the Graph request from a stored profile. When non-blocking installation is off,
        /// three options are forced false on the entity itself, not only in the result.
        /// SelectedMobileAppIds is stored as a JSON string array and parsed here; null or empty
        /// becomes a null array. Text that is not a JSON string array makes JsonConvert throw, and
        /// DeployEspProfile logs that as a deployment error.
        /// </summary>
        private static IntuneEnrollmentStatusPage MapToEnrollmentStatusPage(IntuneEspProfileEntity template)
        {
            // Intune rejects blocking/non-blocking app options when the profile does not
            // install apps in a non-blocking way, so normalize the profile here
            if (!template.AllowNonBlockingAppInstallation)
            {
                template.BlockDeviceSetupRetryByUser = false;
                template.AllowDeviceResetOnInstallFailure = false;
                template.AllowDeviceUseOnInstallFailure = false;
            }

            return new IntuneEnrollmentStatusPage
            {
                DisplayName = template.DisplayName,
                Description = template.Description,
                ShowInstallationProgress = template.ShowInstallationProgress,
                BlockDeviceSetupRetryByUser = template.BlockDeviceSetupRetryByUser,
                AllowDeviceResetOnInstallFailure = template.AllowDeviceResetOnInstallFailure,
                AllowLogCollectionOnInstallFailure = template.AllowLogCollectionOnInstallFailure,
                CustomErrorMessage = template.CustomErrorMessage,
                InstallProgressTimeoutInMinutes = template.InstallProgressTimeoutInMinutes,
                AllowDeviceUseOnInstallFailure = template.AllowDeviceUseOnInstallFailure,
                SelectedMobileAppIds = string.IsNullOrEmpty(template.SelectedMobileAppIds) ? null : JsonConvert.DeserializeObject<string[]>(template.SelectedMobileAppIds),
                AllowNonBlockingAppInstallation = template.AllowNonBlockingAppInstallation,
                InstallQualityUpdates = template.InstallQualityUpdates,
                TrackInstallProgressForAutopilotOnly = template.TrackInstallProgressForAutopilotOnly,
                DisableUserStatusTrackingAfterFirstUser = template.DisableUserStatusTrackingAfterFirstUser
            };
        }

        /// <summary>
        /// Finds the organization that owns a deployment: its own OrgItemId, or else its
        /// template's. Unless the caller is an administrator, it throws UnauthorizedAccessException
        /// when that owner differs from orgItemId. Example: a deployment with OrgItemId null on a
        /// template with OrgItemId 4, called with orgItemId 9, throws. If both are null the owner
        /// is null and never matches.
        /// </summary>
        private void CheckEspOrgProfileBelongsToOrganization(IntuneEspOrganizationProfileEntity orgProfile, int orgItemId)
        {
            var owningOrgItemId = orgProfile.OrgItemId ?? orgProfile.EspProfile?.OrgItemId;
            if (owningOrgItemId != orgItemId && !_securityContext.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Access to the settings is denied.");
            }
        }

        /// <summary>
        /// Removes an ESP profile deployment from an Entra ID organization.
        /// </summary>
        public async Task UndeployEspProfile(int orgItemId, int espOrgProfileId)
        {
            try
            {
                await using var db = _dbContextFactory.Create();
                // The deployment is loaded tracked, with its template and its assignments. The
                // ownership check reads the template when the deployment has no OrgItemId.
                var orgProfile = await db.IntuneEspOrganizationProfile
                    .Include(op => op.EspProfile)
                    .Include(op => op.IntuneEspProfileAssignment)
                    .FirstOrDefaultAsync(op => op.Id == espOrgProfileId);

                if (orgProfile == null)
                {
                    throw new Exception($"ESP org profile {espOrgProfileId} not found");
                }

                // The check runs before any cloud call, so a caller naming another organization
                // changes nothing.
                CheckEspOrgProfileBelongsToOrganization(orgProfile, orgItemId);

                // Delete from Graph API if synced
                if (!string.IsNullOrEmpty(orgProfile.GraphId))
                {
                    // The Graph copy is deleted with the settings of the orgItemId passed in.
                    // Unlike DeleteEspProfile, a failure here is not caught locally: it skips the
                    // row removal, and the local row remains.
                    OrganizationO365Settings orgSettings;
                    var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, orgItemId);
                    await service.DeleteEnrollmentStatusPageAsync(orgSettings, orgProfile.GraphId);
                }

                // The row is removed only after the cloud delete succeeded, or when no delete was
                // needed because the deployment has no Graph id.
                db.IntuneEspOrganizationProfile.Remove(orgProfile);
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "UndeployEspProfile", espOrgProfileId))
                {
                    _taskManager.Write($"Error undeploying ESP org profile {espOrgProfileId} from org {orgItemId}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        #endregion
    }
}
