/*
 * Manages a user's document area in a Microsoft Teams channel and keeps a local Documents table in
 * step with it. Team and channel ids, drive id and root folder id live in the user's
 * DOCUMENTS_USER_SETTINGS. They are written by AttachTeam or by the scheduled CreateTeamAndChannel
 * task, so every later document call depends on one of those having run first. InitRequest reads
 * those settings in the caller's context, then switches to user 1 to resolve the partner
 * organization and obtain the online-service proxy used for every Graph-side call. Document reads
 * diff the Graph listing against Documents rows, adding missing rows and cascading deletions
 * through logs, tags and subfolders. Authorizers from the owner hierarchy become team owners, and
 * most public methods log failures through the task manager and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;

namespace TalleRex.EnterpriseServer.Code.Documentation.Documents
{
    public class DocumentsController : IDocumentsController
    {
        #region Fields

        private readonly ISystemController _systemController;

        private readonly IUserController _userController;

        private readonly IMicrosoftOnlineServiceUtils _microsoftOnlineServiceUtils;

        private readonly IDataProvider _dataProvider;

        private readonly ITaskManager _taskManager;

        /// <summary>
        /// Resolved lazily through Value. It is used only for package lookups when scheduling or
        /// checking one-time tasks.
        /// </summary>
        private readonly Defer<IPackageController> _packageController;

        /// <summary>
        /// Supplies the calling principal for audit fields and log texts. ExecuteBehalf(1, ...)
        /// runs the partner-organization and team-owner steps as user 1.
        /// </summary>
        private readonly SecurityContext _securityContext;

        private readonly IDbContextFactory _dbContextFactory;

        private readonly IClock _clock;

        private readonly Defer<ISchedulerController> _scheduler;

        /// <summary>
        /// Header of the task-log summary written when a read finds Documents rows whose drive
        /// items no longer exist in Graph. DeleteTeamsChannelDocument passes its own shorter header
        /// instead.
        /// </summary>
        private const string ClearDeletedDocumentsCommentHeader = "Cleared the data of the removed DriveItems through the Microsoft Teams application or site:";

        #endregion

        public DocumentsController(ISystemController systemController, IUserController userController, IMicrosoftOnlineServiceUtils microsoftOnlineServiceUtils,
        IDataProvider dataProvider, ITaskManager taskManager, Defer<IPackageController> packageController, SecurityContext securityContext, IDbContextFactory dbContextFactory, IClock clock,
        Defer<ISchedulerController> scheduler)
        {
            _systemController = systemController;
            _userController = userController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _packageController = packageController;
            _securityContext = securityContext;
            _dbContextFactory = dbContextFactory;
            _clock = clock;
            _scheduler = scheduler;
        }

        /// <summary>
        /// Builds the feature switches for a user from six separate policy reads. The photo gallery
        /// needs both its flag and a non-empty blob connection string. Assets default to on when
        /// the key is absent. Authorizers are on if the organization override flag is set or the
        /// authorizer-settings flag is set, and that flag also defaults to true.
        /// </summary>
        public DocumentationEnabled DocumentationEnabled(int userId)
        {
            try
            {
                var userSettings = _userController.GetUserSettings(userId, UserSettings.ASSETS_POLICY);
                var userSettings2 = _userController.GetUserSettings(userId, UserSettings.AZURE_BLOB_CONNECTION_POLICY);
                var userSettings3 = _userController.GetUserSettings(userId, UserSettings.NOTES_POLICY);
                var userSettings4 = _userController.GetUserSettings(userId, UserSettings.AZURE_KEY_VAULT_POLICY);
                var userSettings5 = _userController.GetUserSettings(userId, UserSettings.AUTHORIZER_POLICY);
                var userSettings6 = _userController.GetUserSettings(userId, UserSettings.DOCUMENTS_POLICY);

                return new DocumentationEnabled
                {
                    Assets = userSettings.GetBoolOrDefault(UserSettings.ENABLE_ASSETS, true),
                    Documents = userSettings6.GetBool(UserSettings.DOCUMENTS_POLICY_DOCUMENTS_ENABLED),
                    Notes = userSettings3.GetBool(UserSettings.DOCUMENTATION_ENABLE_NOTES),
                    PhotoGallery = userSettings2.GetBool(UserSettings.DOCUMENTATION_ENABLE_PHOTOS) &&
                                   !string.IsNullOrEmpty(userSettings2[UserSettings.DOCUMENTATION_AZURE_BLOB_CONNECTION]),
                    Passwords = userSettings4.GetBool(UserSettings.AZURE_KEY_VAULT_ENABLED),
                    Certificates = userSettings4.GetBool(UserSettings.DOCUMENTATION_ENABLE_CERTIFICATES),
                    Authorizers = userSettings5.GetBool(UserSettings.DOCUMENTATION_ENABLE_OVERRIDE_AUTHORIZER_PEER_FOR_ORG) || userSettings5.GetBoolOrDefault(UserSettings.DOCUMENTATION_ENABLE_AUTHORIZER_SETTINGS, true)
                };
            }
            catch (Exception ex)
            {
                // The task is opened only on failure, so the error is written under a "Documents"
                // task scope before the exception is rethrown. The same pattern is repeated in the
                // other simple getters.
                using (this._taskManager.StartTask("Documents", "DocumentationEnabled", $"User Id: {userId}"))
                {
                    throw this._taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns the AUTHORIZER_POLICY settings as resolved for the user, with no further
        /// interpretation.
        /// </summary>
        public UserSettings GetAuthorizePolicy(int userId)
        {
            try
            {
                return _userController.GetUserSettings(userId, UserSettings.AUTHORIZER_POLICY);               
            }
            catch (Exception ex)
            {
                using (this._taskManager.StartTask("Documents", "GetAuthorizePolicy", $"User Id: {userId}"))
                {
                    throw this._taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Uses the non-inherited read, so only team and channel keys stored on this exact user are
        /// returned, not any inherited from a parent account.
        /// </summary>
        public UserSettings GetTeamSettings(int userId)
        {
            try
            {
                return _userController.GetUserSettingsNotInherited(userId, UserSettings.DOCUMENTS_USER_SETTINGS);
            }
            catch (Exception ex)
            {
                using (this._taskManager.StartTask("Documents", "GetTeamSettings", $"User Id: {userId}"))
                {
                    throw this._taskManager.WriteError(ex);
                }
            }            
        }

        /// <summary>
        /// The order matters. The duplicate check comes first, then the policy and proxy. Owners
        /// are resolved as user 1, the team is attached remotely, and only after the remote call
        /// succeeds are the returned ids persisted locally. A failure at any step leaves the user's
        /// settings unchanged.
        /// </summary>
        public async Task<TeamChannelSettings> AttachTeam(int userId, string teamId)
        {
            // A team id may belong to only one user. The lookup returns that user's id, and any
            // value, even the caller's own id, rejects the request.
            var attachedUserId = await GetTeamAttachedUserId(teamId);
            if (attachedUserId.HasValue)
            {
                var message = $"Team {teamId} is already attached to the user {attachedUserId}";
                this._taskManager.WriteError(message);
                throw new BusinessErrorException(new BusinessError { Message = message, Code = "AttachTeam" });
            }

            var policy = GetDocumentsPolicy(userId);

            // Throws DocumentsException before any remote work if no partner organization is
            // configured. The itemId it returns is not used here, because the lambda below looks
            // it up again.
            var (mos, settings, _, _) = InitRequest(userId);

            // Authorizer collection reads other users' settings and links, so it runs as user 1.
            var documentationAuthorizers = _securityContext.ExecuteBehalf(1, () =>
            {
                var itemId = GetItemIdOfServerAdminPartnerOrganization();
                return GetDocumentationAuthorizers(userId, itemId, settings.Username);
            });

            // The returned settings carry team, channel, drive and folder ids. They are stored
            // as-is and later calls use them as the document root.
            var mosTeamSettings = await mos.AttachTeamAsync(settings, teamId, policy, documentationAuthorizers);

            UpdateUserDocumentsSettings(userId, mosTeamSettings);

            return mosTeamSettings;
        }

        private async Task<int?> GetTeamAttachedUserId(string teamId)
        {
            try
            {
                var db = _dbContextFactory.Create();
                try
                {
                    // Matches the account whose stored team id equals teamId;
                    // SingleOrDefaultAsync throws if more than one row matches.
                    var dbUser = await db.UserSettings.FromSqlRaw(@"SELECT s.UserID, s.SettingsName, s.PropertyName, s.PropertyValue 
FROM UserSettings s 
WHERE s.SettingsName = {0} AND s.PropertyName = {1} AND CAST(s.PropertyValue AS nvarchar(max)) = {2}", UserSettings.DOCUMENTS_USER_SETTINGS, UserSettings.DOCUMENTS_USER_TEAM_ID, teamId)
                        .AsNoTracking()
                        .SingleOrDefaultAsync();

                    // A null result means no user has this team attached.
                    return dbUser?.UserID;
                }
                finally
                {
                    if (db != null)
                        await db.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Maps each user id to its stored team id, taking only rows with a non-empty value that
        /// the database function CheckUserParent accepts for userId. ToDictionaryAsync throws if
        /// the same UserID appears twice.
        /// </summary>
        private async Task<Dictionary<int, string>> GetUserTeams(int userId)
        {
            try
            {
                var db = _dbContextFactory.Create();
                try
                {
                    return await db.UserSettings.FromSqlRaw(@"SELECT s.UserID, s.SettingsName, s.PropertyName, s.PropertyValue 
FROM UserSettings s 
WHERE s.SettingsName = {0} AND s.PropertyName = {1} AND dbo.CheckUserParent({2}, s.UserID) = 1 AND s.PropertyValue IS NOT NULL AND DATALENGTH(s.PropertyValue) > 0", UserSettings.DOCUMENTS_USER_SETTINGS, UserSettings.DOCUMENTS_USER_TEAM_ID, userId)
                        .AsNoTracking()
                        .ToDictionaryAsync(s => s.UserID, s => s.PropertyValue ?? string.Empty);
                }
                finally
                {
                    if (db != null)
                        await db.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Overwrites every documents key with the values of an empty TeamChannelSettings. Later
        /// document calls then have no drive or folder to work with until a team is attached again.
        /// </summary>
        public void DetachTeam(int userId)
        {
            UpdateUserDocumentsSettings(userId, new TeamChannelSettings()); // clear team and channel settings
        }

        public async Task SyncTeamOwners(int userId)
        {
            // Resolved through the normal inherited read, unlike GetTeamSettings.
            var teamId = _userController.GetUserSettings(userId, UserSettings.DOCUMENTS_USER_SETTINGS)[UserSettings.DOCUMENTS_USER_TEAM_ID];
            // With no team attached there is nothing to sync, so the method returns without
            // opening a task or contacting the service.
            if (string.IsNullOrEmpty(teamId))
                return;

            var (mos, settings, _, itemId) = InitRequest(userId);

            using (this._taskManager.StartTask("USER", "SyncTeamOwners", $"User Id: {userId}"))
            {
                try
                {
                    await SyncTeamOwners(userId, teamId, itemId, mos, settings);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }
        
        /// <summary>
        /// Shared by the single-user and bulk sync. serverAdminPartnerOrgId restricts which linked
        /// accounts may become owners, and settings.Username is the fallback owner when none
        /// qualify.
        /// </summary>
        private async Task SyncTeamOwners(int userId, string teamId, int serverAdminPartnerOrgId, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings)
        {
            var documentationAuthorizers = _securityContext.ExecuteBehalf(1, () => // Internal, only ServerAdmin can be owner of the team or channel, so execute on behalf of ServerAdmin
            {
                return GetDocumentationAuthorizers(userId, serverAdminPartnerOrgId, settings.Username);
            });

            var teamOwnerResults = await mos.SyncTeamOwnersAsync(settings, teamId, documentationAuthorizers);

            // Per-owner failures from the service are logged but not thrown, so one rejected owner
            // does not stop the others or fail the sync.
            foreach (var r in teamOwnerResults)
                if (r.Success)
                    _taskManager.Write(r.Message);
                else
                    _taskManager.WriteError(r.Message);
        }

        /// <summary>
        /// Returns 0 when the user has no descendant with a team, so no schedule is created.
        /// Otherwise it returns the schedule id, which is the existing one if a one-time sync is
        /// already queued. 86400 seconds allows a 24-hour run.
        /// </summary>
        public async Task<int> SyncTeamsOwnersTask(int userId)
        {
            if ((await GetUserTeams(userId)).Count == 0)
                return 0;

            var name = GetUserName(userId);
            var line = "Sync Teams Owners for policy owner: " + name;

            var key = CreateOneTimeTaskWithUserIdParam(userId, 86400, line, "SYNC_TEAMS_OWNERS_TASK", "SCHEDULE_TASK_SYNC_TEAMS_OWNERS", "USER_ID");

            return key;
        }

        /// <summary>
        /// The bulk counterpart run by the scheduled task. It resolves the proxy and partner item
        /// once, then syncs each team found by GetUserTeams.
        /// </summary>
        public async Task SyncTeamsOwners(int userId)
        {
            var (MOS, settings, _, itemId) = InitRequest(userId);

            Dictionary<int, string> teams = await GetUserTeams(userId);

            using (this._taskManager.StartTask("USER", "SyncTeamsOwners", $"Policy owner id: {userId}"))
            {
                foreach (var team in teams)
                {                
                    _taskManager.Write($"Sync team owners, user id: {team.Key}, team id: {team.Value}");

                    try
                    {
                        await SyncTeamOwners(team.Key, team.Value, itemId, MOS, settings);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged per team and swallowed, so the loop continues and the
                        // method completes even if every team fails.
                        this._taskManager.WriteError(ex);
                    }
                }
            }
        }

        public bool IsCreateTeamAndChannelTaskScheduled(int userId)
        {
            return IsOneTimeTaskScheduled(userId, "SCHEDULE_TASK_CREATE_TEAM_AND_CHANNEL");
        }

        public bool IsSyncTeamsOwnersTaskScheduled(int userId)
        {
            return IsOneTimeTaskScheduled(userId, "SCHEDULE_TASK_SYNC_TEAMS_OWNERS");
        }

        /// <summary>
        /// A task counts as scheduled when a OneTime schedule with this task id exists for the
        /// user's first package. The check throws if the user has no packages.
        /// </summary>
        private bool IsOneTimeTaskScheduled(int userId, string taskId)
        {
            var packageId = GetPackageId(userId);
            return GetOneTimeTaskScheduled(packageId, taskId) != null;
        }

        /// <summary>
        /// Only the first package returned is used. Scheduling and lookups for a user therefore
        /// always target the same package as long as that ordering holds.
        /// </summary>
        private int GetPackageId(int userId)
        {
            var packagesDataSet = _packageController.Value.GetRawMyPackages(userId);
            var packages = new List<PackageInfo>();
            ObjectUtils.FillCollectionFromDataSet(packages, packagesDataSet);
            if (packages.Count == 0)
            {
                var message = $"User {userId} has no packages";
                this._taskManager.WriteError(message);
                throw new BusinessErrorException(new BusinessError { Message = message, Code = "GetPackageId" });
            }
            return packages[0].PackageId;
        }

        /// <summary>
        /// Filters on package, task id and the "OneTime" schedule type, and takes the first match.
        /// Callers treat a null result as not scheduled.
        /// </summary>
        private ScheduleInfo GetOneTimeTaskScheduled(int packageId, string taskId)
        {
            using var db = _dbContextFactory.Create();

            return db.Schedule.FirstOrDefault(s => s.PackageID == packageId && s.TaskID == taskId && s.ScheduleTypeID == "OneTime").ToScheduleInfo();
        }

        /// <summary>
        /// Queues team creation as a background one-time task with a 1800-second (30-minute) limit.
        /// The work itself is done by CreateTeamAndChannel, which waits at least a minute per
        /// attempt.
        /// </summary>
        public int CreateTeamAndChannelTask(int userId)
        {
            var name = GetUserName(userId);
            var line = "Create Team And Channel for " + name;
            // Create Task
            return CreateOneTimeTaskWithUserIdParam(userId, 1800, line, "CREATE_TEAM_AND_CHANNEL_TASK", "SCHEDULE_TASK_CREATE_TEAM_AND_CHANNEL", "USER_ID");
        }

        /// <summary>
        /// Makes scheduling idempotent per package and task id. If a matching OneTime schedule
        /// exists, its id is returned and no second schedule is made. Otherwise one is created with
        /// a single string parameter holding the user id. For example, two calls for user 42 yield
        /// the same schedule id.
        /// </summary>
        private int CreateOneTimeTaskWithUserIdParam(int userId, int maximumExecutionTimeInSec, string scheduleName, string taskName, string taskId, string parameterId)
        {
            using (this._taskManager.StartTask("USER", taskName, $"User Id: {userId}"))
            {
                var packageId = GetPackageId(userId);
                var scheduled = GetOneTimeTaskScheduled(packageId, taskId);
                if (scheduled != null)
                {
                    return scheduled.ScheduleId;
                }


                // userId is passed as text because the parameter is declared as
                // ScheduleTaskParameterType.String, and the task reads it back from parameterId.
                return this._scheduler.Value.CreateOneTimeTask(packageId, taskId, scheduleName, new[] {
                    new ScheduleTaskParameterInfo()
                    {
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = parameterId,
                        ParameterValue = userId.ToString()
                    }
                }, maximumExecutionTimeInSec, 60);
            }
        }

        /// <summary>
        /// Runs in three phases as user 1. It creates the group and owners, optionally hides the
        /// group from address lists, then creates the team and channel and stores their ids. Each
        /// retry phase allows 15 attempts with a 60-second wait before each. A phase that never
        /// succeeds rethrows its last error, so the user's settings are written only when the final
        /// phase succeeds.
        /// </summary>
        public async Task CreateTeamAndChannel(int userId)
        {
            try
            {
                var userName = GetUserName(userId);
                var policy = GetDocumentsPolicy(userId);

                await _securityContext.ExecuteBehalf(1, async () => // Internal, only ServerAdmin can create team, so execute on behalf of ServerAdmin
                {
                    var serverAdminPartnerOrgId = GetItemIdOfServerAdminPartnerOrganization();
                    var mos = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, serverAdminPartnerOrgId);

                    var documentationAuthorizers = GetDocumentationAuthorizers(userId, serverAdminPartnerOrgId, settings.Username);

                    // Returns the new group id used by both later phases, plus per-owner results
                    // that are logged rather than thrown.
                    var (newTeamGroupId, teamOwnerCreateResults) = await mos.CreateTeamBaseGroupAsync(settings, userName, policy, documentationAuthorizers);
                    _taskManager.Write("Group " + newTeamGroupId + " was created for team of user " + userName);

                    foreach (var teamOwnerResult in teamOwnerCreateResults)
                        if (teamOwnerResult.Success)
                            _taskManager.Write(teamOwnerResult.Message);
                        else
                            _taskManager.WriteError(teamOwnerResult.Message);
                    
                    // attempt++ <= 15 compares the value before the increment, so the loop body
                    // runs at most 15 times. For example, attempt goes 1 through 15, and on the
                    // sixteenth check 16 <= 15 fails.
                    var attempt = 1;
                    var const_attemptsToCreateTeamChannelOrHiddenGroup = 15; 
                    var successfullyCompleted = false;
                    Exception lastException = null;

                    // The hide phase runs only when the policy asks for it. Each try waits a full
                    // minute first, so a successful first try still costs 60 seconds.
                    while (policy.HideNewTeamFromAddressLists && attempt++ <= const_attemptsToCreateTeamChannelOrHiddenGroup && !successfullyCompleted)
                    {
                        try
                        {
                            await Task.Delay(60000);
                            await mos.HideGroupFromAddressListsAsync(settings, newTeamGroupId);
                            successfullyCompleted = true;
                            _taskManager.Write("The group was hidden from the global address list.");
                        }
                        catch (Exception ex)
                        {
                            lastException = ex;
                        }
                    }

                    // If hiding was required and all 15 tries failed, the team is never created
                    // and the last hide error propagates to the outer catch.
                    if (policy.HideNewTeamFromAddressLists && !successfullyCompleted && lastException != null)
                        throw lastException;

                    // The counters are reset so the team phase gets its own 15 tries regardless of
                    // how many the hide phase used.
                    attempt = 1;
                    successfullyCompleted = false;
                    lastException = null;

                    while (attempt++ <= const_attemptsToCreateTeamChannelOrHiddenGroup && !successfullyCompleted)
                    {
                        try
                        {
                            // There is no need to delay that, but desynchronization is possible in the Microsoft, so using versatily delay here.
                            await Task.Delay(60000);
                            var teamSettings = await mos.CreateTeamAndChannelAsync(settings, newTeamGroupId, policy.NewTeamChannelName);
                            WriteLogTeamChannelCreateResponse(teamSettings);
                            UpdateUserDocumentsSettings(userId, teamSettings);
                            successfullyCompleted = true;
                        }
                        catch (Exception ex)
                        {
                            lastException = ex;
                        }
                    }

                    // lastException is set on every failed try, so reaching here without success
                    // always rethrows the final error.
                    if (!successfullyCompleted && lastException != null)
                        throw lastException;
                });
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Writes all eight documents keys for the user in one settings object. These keys are what
        /// InitRequest later hands to every document call.
        /// </summary>
        private void UpdateUserDocumentsSettings(int userId, TeamChannelSettings settings)
        {
            var usettings = new UserSettings
            {
                UserId = userId,
                SettingsName = UserSettings.DOCUMENTS_USER_SETTINGS,
                [UserSettings.DOCUMENTS_USER_TEAM_ID] = settings.TeamId,
                [UserSettings.DOCUMENTS_USER_TEAM_DISPLAY_NAME] = settings.TeamDisplayName,
                [UserSettings.DOCUMENTS_USER_TEAM_WEB_URL] = settings.TeamWebUrl,
                [UserSettings.DOCUMENTS_USER_CHANNEL_ID] = settings.ChannelId,
                [UserSettings.DOCUMENTS_USER_CHANNEL_DISPLAY_NAME] = settings.ChannelDisplayName,
                [UserSettings.DOCUMENTS_USER_CHANNEL_WEB_URL] = settings.ChannelWebUrl,
                [UserSettings.DOCUMENTS_USER_DRIVE_ID] = settings.DriveId,
                [UserSettings.DOCUMENTS_USER_FOLDER_ID] = settings.FolderId
            };
            _userController.UpdateUserSettings(usettings);
        }

        /// <summary>
        /// The log text lists each TeamChannelSettings value under its property name, so the task
        /// log records the ids that were persisted.
        /// </summary>
        private void WriteLogTeamChannelCreateResponse(TeamChannelSettings settings)
        {
            var sb = new StringBuilder(settings.TeamDisplayName + " team was created, details:");
            sb.AppendLine($"{nameof(settings.TeamId)} {settings.TeamId}");
            sb.AppendLine($"{nameof(settings.TeamDisplayName)} {settings.TeamDisplayName}");
            sb.AppendLine($"{nameof(settings.TeamWebUrl)} {settings.TeamWebUrl}");
            sb.AppendLine($"{nameof(settings.ChannelId)} {settings.ChannelId}");
            sb.AppendLine($"{nameof(settings.ChannelDisplayName)} {settings.ChannelDisplayName}");
            sb.AppendLine($"{nameof(settings.ChannelWebUrl)} {settings.ChannelWebUrl}");
            sb.AppendLine($"{nameof(settings.DriveId)} {settings.DriveId}");
            sb.AppendLine($"{nameof(settings.FolderId)} {settings.FolderId}");
            _taskManager.Write(sb.ToString());
        }

        /// <summary>
        /// User id 1 gets the server-admin variants of the channel name, team name prefix and team
        /// type permission keys. Every other user gets the regular keys. Each value goes through a
        /// helper that supplies a default.
        /// </summary>
        private DocumentsPolicy GetDocumentsPolicy(int userId)
        {
            var policy = this._userController.GetUserSettings(userId, UserSettings.DOCUMENTS_POLICY);

            var isServerAdmin = 1 == userId;

            return new DocumentsPolicy
            {
                DocumentsEnabled = DocumentsPolicyHelper.GetValueOrDefaultDocumentsEnabled(policy[UserSettings.DOCUMENTS_POLICY_DOCUMENTS_ENABLED]),
                HideNewTeamFromAddressLists = DocumentsPolicyHelper.GetValueOrDefaultHideNewTeamFromAddressLists(policy[UserSettings.DOCUMENTS_POLICY_HIDE_NEW_TEAM_FROM_ADDRESS_LISTS]),
                NewTeamChannelName = isServerAdmin ?
                 DocumentsPolicyHelper.GetValueOrDefaultNewTeamChannelNameServerAdmin(policy[UserSettings.DOCUMENTS_POLICY_NEW_TEAM_CHANNEL_NAME_SERVERADMIN]) :
                 DocumentsPolicyHelper.GetValueOrDefaultNewTeamChannelName(policy[UserSettings.DOCUMENTS_POLICY_NEW_TEAM_CHANNEL_NAME]),
                NewTeamNamePrefix = isServerAdmin ?
                 DocumentsPolicyHelper.GetValueOrDefaultNewTeamNamePrefixServerAdmin(policy[UserSettings.DOCUMENTS_POLICY_NEW_TEAM_NAME_PREFIX_SERVERADMIN]) :
                 DocumentsPolicyHelper.GetValueOrDefaultNewTeamNamePrefix(policy[UserSettings.DOCUMENTS_POLICY_NEW_TEAM_NAME_PREFIX]),
                NewTeamTypePermission = isServerAdmin ?
                 DocumentsPolicyHelper.GetValueOrDefaultNewTeamTypePermission(policy[UserSettings.DOCUMENTS_POLICY_NEW_TEAM_TYPE_PERMISSION_SERVERADMIN]) :
                 DocumentsPolicyHelper.GetValueOrDefaultNewTeamTypePermission(policy[UserSettings.DOCUMENTS_POLICY_NEW_TEAM_TYPE_PERMISSION])
            };
        }

        /// <summary>
        /// Chooses the wording of the first log entry when a new Documents row is created, such as
        /// a missed record, a new upload or a new folder.
        /// </summary>
        private delegate string GetDocumentsLogComment(TeamChannelDocument doc);

        /// <summary>
        /// Reports whether userIdToCheck is among the collected authorizer peer ids. It also passes
        /// out the data owner and the settings the collection was based on, which are null when the
        /// owner is not found.
        /// </summary>
        public bool IsDocumentationAuthorizer(int userIdToCheck, int dataOwnerUserId, out UserInfo dataOwnerUser, out UserSettings mainUserSettings)
        {
            return CollectDocumentationAuthorizers(dataOwnerUserId, out dataOwnerUser, out mainUserSettings).Contains(userIdToCheck);
        }

        public List<int> GetDocumentationAuthorizerIds(int dataOwnerUserId)
        {
            return CollectDocumentationAuthorizers(dataOwnerUserId, out _, out _).ToList();
        }

        /// <summary>
        /// Gathers authorizer peer ids from the AUTHORIZER_POLICY of the data owner and every owner
        /// above it. When authorizer settings are enabled at a level, the peers stored there are
        /// added. The HashSet drops duplicates, so a peer named at several levels appears once.
        /// </summary>
        private HashSet<int> CollectDocumentationAuthorizers(int dataOwnerUserId, out UserInfo dataOwnerUser, out UserSettings mainUserSettings)
        {
            var authorizersIds = new HashSet<int>();

            // The parent chain must contain the data owner itself and every user whose settings
            // are resolved below. The First calls that follow throw if a resolved settings UserId
            // is missing from it.
            var users = _userController.GetUserAllParentsInternal(dataOwnerUserId);

            dataOwnerUser = users.FirstOrDefault(u => u.UserId == dataOwnerUserId);
            // An unknown data owner yields an empty set and null settings instead of an exception.
            if (dataOwnerUser == null)
            {
                mainUserSettings = null;
                return authorizersIds;
            }            

            int ownerUserId;

            // For role 3 the policy comes from the data owner's OwnerId, not from the data owner.
            // Its UserId shows which user in the chain actually holds the resolved settings, and
            // the hierarchy walk starts from that user's owner.
            if (dataOwnerUser.RoleId == 3)
            {
                var ownerSettings = _userController.GetUserSettings(1, dataOwnerUser.OwnerId, UserSettings.AUTHORIZER_POLICY);

                mainUserSettings = ownerSettings;

                ownerUserId = users.First(u => u.UserId == ownerSettings.UserId).OwnerId;

                var enabledAuthorizersSettings = ownerSettings.GetBool(UserSettings.DOCUMENTATION_ENABLE_AUTHORIZER_SETTINGS);

                // When authorizers are disabled and the policy resolves to user 1, the method
                // returns immediately and skips the hierarchy walk, so the set stays empty.
                if (!enabledAuthorizersSettings && ownerSettings.UserId == 1)
                    return authorizersIds; // Case: Manager ServerAdmin but Reseller. Peer = ServerAdmin and no authorizers. The documentation is disabled.

                if (enabledAuthorizersSettings)
                {
                    AddAuthorizerIds(ownerSettings, authorizersIds);

                    // The policy is also resolved for the data owner itself. It adds a second peer
                    // list only when it comes from a different user than the owner's policy, so
                    // the same settings are never counted twice.
                    var serverAdminSettings = _userController.GetUserSettings(1, dataOwnerUserId, UserSettings.AUTHORIZER_POLICY);
                    if (serverAdminSettings.UserId != ownerSettings.UserId)
                        AddAuthorizerIds(serverAdminSettings, authorizersIds);
                }
            }
            else
            {
                // For all other roles, the policy resolved for the data owner is the main one, and
                // the walk starts above whichever user holds it.
                var userSettings = _userController.GetUserSettings(1, dataOwnerUserId, UserSettings.AUTHORIZER_POLICY);

                mainUserSettings = userSettings;

                ownerUserId = users.First(u => u.UserId == userSettings.UserId).OwnerId;

                if (userSettings.GetBool(UserSettings.DOCUMENTATION_ENABLE_AUTHORIZER_SETTINGS))
                    AddAuthorizerIds(userSettings, authorizersIds);
            }

            // Runs for every path that reaches here, including when the main level had authorizers
            // disabled.
            CollectAuthorizersFromOwnerHierarchy(authorizersIds, users, ownerUserId);

            return authorizersIds;
        }

        /// <summary>
        /// Turns the collected peer ids into account names that can be made owners of the team.
        /// </summary>
        private string[] GetDocumentationAuthorizers(int userId, int serverAdminPartnerOrgId, string tenantAdmin)
        {
            var authorizersIds = CollectDocumentationAuthorizers(userId, out _, out _);

            return MapAuthorizersToTeamOwners(authorizersIds, serverAdminPartnerOrgId, tenantAdmin);
        }

        /// <summary>
        /// Adds every id from the DOCUMENTATION_AUTHORIZER_PEER array. Ids already present are
        /// ignored by the HashSet.
        /// </summary>
        private static void AddAuthorizerIds(UserSettings settings, HashSet<int> authorizersIds)
        {
            foreach (var peerId in settings.GetIntArray(UserSettings.DOCUMENTATION_AUTHORIZER_PEER))
                authorizersIds.Add(peerId);
        }

        /// <summary>
        /// Keeps only peers whose linked organization user belongs to the partner organization
        /// item, and returns their principal names. If none qualify, it falls back to the tenant
        /// admin name, or to an empty array when that name is blank.
        /// </summary>
        private string[] MapAuthorizersToTeamOwners(HashSet<int> authorizersIds, int serverAdminPartnerOrgId, string tenantAdmin)
        {
            var organizationalAccounts = new List<string>();

            foreach (var peerId in authorizersIds)
            {
                var user = this._userController.GetLinkedOrgUserByPeerId(peerId, true);
                if (user is { ItemId: var itemIdOfUser } && itemIdOfUser == serverAdminPartnerOrgId)
                    organizationalAccounts.Add(user.UserPrincipalName);
            }

            if (organizationalAccounts.Count > 0)
                return organizationalAccounts.ToArray();

            return string.IsNullOrWhiteSpace(tenantAdmin) ? Array.Empty<string>() : new[] { tenantAdmin };
        }

        /// <summary>
        /// Climbs from ownerUserId upward. Each step reads the policy resolved for the current
        /// user, adds its peers if enabled, then jumps to the OwnerId of the user that actually
        /// holds those settings. When settings are inherited, the walk can skip intermediate users.
        /// It stops once an OwnerId is zero or negative.
        /// </summary>
        private void CollectAuthorizersFromOwnerHierarchy(HashSet<int> authorizersIds, List<UserInfo> users, int ownerUserId)
        {
            var currentOwnerId = ownerUserId;
            while (currentOwnerId > 0)
            {
                var ownerSettings = _userController.GetUserSettings(1, currentOwnerId, UserSettings.AUTHORIZER_POLICY);

                if (ownerSettings.GetBool(UserSettings.DOCUMENTATION_ENABLE_AUTHORIZER_SETTINGS))
                    AddAuthorizerIds(ownerSettings, authorizersIds);

                // Throws if the settings holder is not in the parent list passed in.
                currentOwnerId = users.First(u => u.UserId == ownerSettings.UserId).OwnerId;
            }
        }

        /// <summary>
        /// Only peers and user 1 are considered. Any other principal gets false without a lookup.
        /// </summary>
        public bool HasCurrentUserLinkedServerAdminPartnerOrgAccount()
        {
            var principal = this._securityContext.User;
            if (!principal.IsPeer && principal.UserId != 1)
                return false;

            var userId = principal.UserId;
            
            return HasUserLinkedServerAdminPartnerOrgAccount(userId); // Internal, only ServerAdmin can invite new user to team
        }

        /// <summary>
        /// True when the user's linked organization account sits in the partner organization item.
        /// Both lookups run as user 1.
        /// </summary>
        private bool HasUserLinkedServerAdminPartnerOrgAccount(int userId)
        {
            return _securityContext.ExecuteBehalf(1, () => // Internal, execute on behalf of ServerAdmin
            {
                var partnerOrgItemId = GetItemIdOfServerAdminPartnerOrganization();
                var linkedOrgUser = this._userController.GetLinkedOrgUserByPeerId(userId, true);
                return linkedOrgUser != null && linkedOrgUser.ItemId == partnerOrgItemId;
            });
        }

        /// <summary>
        /// Lists the whole tree under the stored root folder, then reconciles it against all
        /// Documents rows of the user, whatever their parent folder.
        /// </summary>
        public async Task<TeamChannelDocumentExt[]> GetAllTeamsChannelDocuments(int userId)
        {
            var (mos, settings, userSettings, _) = InitRequest(userId);

            var rootFolderId = userSettings[UserSettings.DOCUMENTS_USER_FOLDER_ID];

            var teamsChannelDocuments = await mos.GetTeamsChannelDocumentsTreeAsync(settings, userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID], rootFolderId);

            // The filter is passed as an expression so EF Core can translate it to SQL in the
            // synchronization step.
            Expression<Func<DocumentsEntity, bool>> filterExpression = (d) => d.UserId == userId;
            
            return await SynchronizeWithDatabaseAndMapToTeamChannelDocumentExtArray(userId, rootFolderId, teamsChannelDocuments, filterExpression, "GET_ALL_TEAMS_CHANNEL_DOCUMENTS");
        }

        /// <summary>
        /// Lists one folder level and reconciles only rows of the user whose parent is that folder.
        /// </summary>
        public async Task<TeamChannelDocumentExt[]> GetTeamsChannelDocuments(int userId, string folderId)
        {
            var (mos, settings, userSettings, _) = InitRequest(userId);

            var teamsChannelDocuments = await mos.GetTeamsChannelDocumentsAsync(settings, userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID], folderId);

            Expression<Func<DocumentsEntity, bool>> filterExpression = (d) => d.ParentFolderId == folderId && d.UserId == userId;

            return await SynchronizeWithDatabaseAndMapToTeamChannelDocumentExtArray(userId, folderId, teamsChannelDocuments, filterExpression, "GET_TEAMS_CHANNEL_DOCUMENTS");
        }

        /// <summary>
        /// Reconciles the Graph listing with the filtered rows, then maps the listing to results
        /// that carry database ids and tags. Rows whose drive item is gone are purged with their
        /// subfolders, and drive items without a row get one. After this step every listed item
        /// must have a row, because the mapping below requires one.
        /// </summary>
        private async Task<TeamChannelDocumentExt[]> SynchronizeWithDatabaseAndMapToTeamChannelDocumentExtArray(int userId, string folderId, TeamChannelDocument[] teamChannelDocuments, Expression<Func<DocumentsEntity, bool>> documentsFilterExpression, string callerTaskName)
        {
            var db = _dbContextFactory.Create();
            try
            {
                var documents = await db.Documents.Where(documentsFilterExpression).ToArrayAsync();

                // Matching is by DriveItemId only. For example, rows {A, B} against a listing {B,
                // C} mark A as deleted and C as new, and B is left untouched.
                var deletedDocuments = documents.Where(d => teamChannelDocuments.All(td => td.DriveItemId != d.DriveItemId)).ToArray();

                var newDocuments = teamChannelDocuments.Where(td => documents.All(d => d.DriveItemId != td.DriveItemId)).ToArray();

                // A task scope is opened only when something changes, so plain reads leave no task
                // entries.
                if (deletedDocuments.Length != 0 || newDocuments.Length != 0)
                {
                    using var task = this._taskManager.StartTask("DOCUMENTS", callerTaskName, "Synchronization");

                    try
                    {
                        if (deletedDocuments.Length != 0)
                        {
                            await ClearDeletedDocumentsInformationWithSubFolders(userId, db, deletedDocuments, ClearDeletedDocumentsCommentHeader);
                            // The in-memory list is trimmed as well, because the rows were
                            // bulk-deleted and must not be matched below.
                            documents = documents.Where(d => deletedDocuments.All(dd => dd.DriveItemId != d.DriveItemId)).ToArray();
                        }

                        if (newDocuments.Length != 0)
                        {
                            var newDocs = await AddNewDocumentsInformation(db, newDocuments, userId, folderId);
                            // The new entities have their database ids after saving, and the
                            // mapping loop reads those ids.
                            documents = documents.Concat(newDocs).ToArray();
                        }
                    }
                    catch (Exception ex)
                    {
                        throw this._taskManager.WriteError(ex);
                    }
                }

                // Only tags of LinkedItemType 8 that belong to this user, on documents whose
                // parent is folderId, are loaded.
                var tagsDocIds = await db.TaggedItems
                    .Join(db.Documents,
                        t => t.LinkedItemId,
                        d => d.Id,
                        (t, d) => new { t, d })
                    .Where(x => x.d.ParentFolderId == folderId
                                && x.t.LinkedItemType == 8
                                && x.t.UserId == userId
                                && x.d.UserId == userId
                    )
                    .Select(x => x.t)
                    .ToListAsync();

                var tagsByDocId = tagsDocIds.GroupBy(d => d.LinkedItemId).ToDictionary(g => g.Key, g => g.ToList());

                var mapped = teamChannelDocuments.ToArray(EsMapper.ToTeamChannelDocumentExt);
                foreach (var document in mapped)
                {
                    // First throws if a listed item has no row. The synchronization above exists
                    // so that every listed DriveItemId has one.
                    var d = documents.First(d => d.DriveItemId == document.DriveItemId);
                    document.Id = d.Id;
                    if (tagsByDocId.TryGetValue(d.Id, out var tagsByDoc))
                    {
                        document.Tags = tagsByDoc.ToArray(EsMapper.ToTaggedItem);
                    }
                }

                return mapped;
            }
            finally
            {
                if (db != null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Every new row gets folderId as its parent and a "missed record" log entry. All rows are
        /// inserted with a single SaveChangesAsync.
        /// </summary>
        private async Task<DocumentsEntity[]> AddNewDocumentsInformation(EnterpriseServerContext db, TeamChannelDocument[] newDocuments, int userId, string folderId)
        {
            if (newDocuments.Length == 0)
                return Array.Empty<DocumentsEntity>();

            var newDocs = newDocuments.Select(doc => { return GetNewDocumentsEntity(userId, folderId, doc, GetDocumentsLogCommentForMissedRecord); }).ToArray();

            db.Documents.AddRange(newDocs);

            await db.SaveChangesAsync();

            return newDocs;
        }

        /// <summary>
        /// The owner is userId, but CreatedBy, UpdatedBy and the log author are the calling
        /// principal. Missing Graph timestamps fall back to the clock's current instant. The first
        /// log entry is saved together with the row.
        /// </summary>
        private DocumentsEntity GetNewDocumentsEntity(int userId, string folderId, TeamChannelDocument doc, GetDocumentsLogComment getDocumentsLogComment)
        {
            var callingUserId = _securityContext.User.UserId;

            var document = new DocumentsEntity
            {
                DriveItemId = doc.DriveItemId, 
                IsFolder = doc.IsFolder,
                UserId = userId, 
                ParentFolderId = folderId,
                CreatedDate = doc.CreatedDateTime ?? _clock.GetCurrentInstant().ToDateTimeOffset(),
                UpdatedDate = doc.LastModifiedDateTime ?? _clock.GetCurrentInstant().ToDateTimeOffset(),
                CreatedBy = callingUserId,
                UpdatedBy = callingUserId,

                DocumentsLog = new List<DocumentsLogEntity>
                {
                    new ()
                    {
                        UserId = callingUserId,
                        CreatedDate = _clock.GetCurrentInstant().ToDateTimeOffset(),
                        Comment = getDocumentsLogComment.Invoke(doc)
                    }
                }
            };

            return document;
        }

        private static string GetDriveItemTypeLowName(TeamChannelDocument doc)
        {
            return doc.IsFolder ? "folder" : "document";
        }

        private static string GetDriveItemTypeCamelName(TeamChannelDocument doc)
        {
            return doc.IsFolder ? "Folder" : "Document";
        }

        /// <summary>
        /// Used for rows created during retrieval or renaming, when no earlier record of the item
        /// existed.
        /// </summary>
        private static string GetDocumentsLogCommentForMissedRecord(TeamChannelDocument doc)
        {
            var sb = new StringBuilder($"Information about the {GetDriveItemTypeLowName(doc)} '{doc.Name}' was automatically added during retrieval.");
            DocumentsLogCommentAppendEditors(sb, doc);
            return sb.ToString();
        }

        /// <summary>
        /// Names the calling user as the uploader, followed by the Graph creator and modifier
        /// details.
        /// </summary>
        private string GetDocumentsLogCommentForNewUploadedRecord(TeamChannelDocument doc)
        {
            var callingUser = _securityContext.User;

            var sb = new StringBuilder($"{GetDriveItemTypeCamelName(doc)} {doc.Name} was uploaded / created by "
                                       + $"the user: {callingUser.Identity.Name} user id: {callingUser.UserId}");
            DocumentsLogCommentAppendEditors(sb, doc);

            return sb.ToString();
        }

        private string GetDocumentsLogCommentForNewCreatedFolder(TeamChannelDocument doc)
        {
            var callingUser = _securityContext.User;

            var sb = new StringBuilder($"Folder {doc.Name} was created by "
                                       + $"the user: {callingUser.Identity.Name} user id: {callingUser.UserId}");
            DocumentsLogCommentAppendEditors(sb, doc);

            return sb.ToString();
        }

        /// <summary>
        /// Appends creator text, then last-modifier text. Each part may be empty.
        /// </summary>
        private static void DocumentsLogCommentAppendEditors(StringBuilder sb, TeamChannelDocument doc)
        {
            DocumentsLogCommentAppendCreatedEditor(sb, doc);
            DocumentsLogCommentAppendLastModifiedEditor(sb, doc);
        }

        /// <summary>
        /// An application id takes precedence over a user id. With neither set, nothing is
        /// appended. CreatedEditor itself must be non-null, because it is dereferenced directly.
        /// </summary>
        private static void DocumentsLogCommentAppendCreatedEditor(StringBuilder sb, TeamChannelDocument doc)
        {
            var creditor = doc.CreatedEditor;

            if (!string.IsNullOrEmpty(creditor.ApplicationId))
            {
                sb.Append($" {GetDriveItemTypeCamelName(doc)} uploaded / created for the first time through the '{creditor.DisplayName}' "
                          + $"at {doc.CreatedDateTime}");

                return;
            }

            if (!string.IsNullOrEmpty(creditor.UserId))
            {
                sb.Append($" {GetDriveItemTypeCamelName(doc)} uploaded / created for the first time by user: '{creditor.DisplayName}', SharePoint user id: '{creditor.UserId}' "
                          + $"through the Microsoft Teams application or site at {doc.CreatedDateTime}");
            }
        }

        /// <summary>
        /// Same rule as for the creator: application first, then user, otherwise nothing. This part
        /// is also used for update and rename log entries.
        /// </summary>
        private static void DocumentsLogCommentAppendLastModifiedEditor(StringBuilder sb, TeamChannelDocument doc)
        {
            var modeditor = doc.LastModifiedEditor;

            if (!string.IsNullOrEmpty(modeditor.ApplicationId))
            {
                sb.Append($" {GetDriveItemTypeCamelName(doc)} last uploaded / updated through the '{modeditor.DisplayName}' "
                          + $"at {doc.LastModifiedDateTime}");

                return;
            }

            if (!string.IsNullOrEmpty(modeditor.UserId))
            {
                sb.Append($" {GetDriveItemTypeCamelName(doc)} last uploaded / updated by user: '{modeditor.DisplayName}', SharePoint user id: '{modeditor.UserId}' "
                          + $"through the Microsoft Teams application or site at {doc.LastModifiedDateTime}");
            }
        }

        /// <summary>
        /// Deletes rows level by level, children before leaving each level. For every level it
        /// deletes log entries, then the user's tags, then the document rows themselves. Each step
        /// uses ExecuteDeleteAsync, which runs at once in SQL and bypasses the change tracker. The
        /// descent follows folders by DriveItemId into rows whose ParentFolderId matches, until a
        /// level has no folders or no children.
        /// </summary>
        private async Task ClearDeletedDocumentsInformationWithSubFolders(int userId, EnterpriseServerContext db,
            DocumentsEntity[] deletedDocuments, string commentHeader)
        {
            var callingUser = _securityContext.User;
            StringBuilder sb;

            // _1 - level of a folder documents structure

            // documents
            var deletedDocumentIds_0 = deletedDocuments.Select(d => d.Id).ToArray();

            // taggedItems, documentsTags
            var deletedTagsByDocIds = await db.TaggedItems
                .Join(db.Documents,
                    t => t.LinkedItemId,
                    d => d.Id,
                    (t, d) => new { t, d })
                .Where(x => deletedDocumentIds_0.Contains(x.d.Id) 
                            && x.t.LinkedItemType == 8
                            && x.t.UserId == userId
                            && x.d.UserId == userId
                )
                .Select(x => x.t)
                .ToListAsync();
            
            // documentsLog
            await db.DocumentsLog.Where(l => deletedDocumentIds_0.Contains(l.DocumentId)).ExecuteDeleteAsync();

            // documentsTags, taggedItems
            await db.TaggedItems
                .Join(db.Documents,
                    t => t.LinkedItemId,
                    d => d.Id,
                    (t, d) => new { t, d })
                .Where(x => deletedDocumentIds_0.Contains(x.d.Id)
                            && x.t.LinkedItemType == 8
                            && x.t.UserId == userId
                            && x.d.UserId == userId
                )
                .Select(x => x.t)
                .ExecuteDeleteAsync();

            // documents
            if (deletedDocumentIds_0.Length > 0)
            {
                // The summary lists each removed item with its row id and drive item id, and names
                // the calling user as the one who removed it.
                sb = new StringBuilder(commentHeader);
                var index = 0;
                foreach (var doc in deletedDocuments)
                {
                    sb.Append($"\n{++index}) {(doc.IsFolder ? "Folder" : "Document")} id: {doc.Id}, DriveItemId: {doc.DriveItemId}...");
                }
                sb.Append($"...were deleted by the user: {callingUser.Identity.Name} user id: {callingUser.UserId}");
                // The summary goes to the task log, since the document rows are bulk-deleted next.
                _taskManager.Write(sb.ToString());

                // Rows go last, after their log entries and tags, so nothing still points at a
                // removed row.
                await db.Documents.Where(d => deletedDocumentIds_0.Contains(d.Id)).ExecuteDeleteAsync(); // base level deletion

                // _1 level of deleted documents structure
                var deletedFoldersLevel_1 = deletedDocuments.Where(d => d.IsFolder).Select(d => d.DriveItemId).ToList();

                // If no deleted item was a folder, there are no children to look for.
                if (deletedFoldersLevel_1.Count == 0) 
                    return; // only top 1 level document structure was deleted, no nested folders were deleted

                // _1 level
                deletedFoldersLevel_1.RemoveAll(d => deletedFoldersLevel_1.Any(c => c != d && c.StartsWith(d)));

                // Each pass handles one level of children. deletedFoldersLevel_1 is replaced with
                // that level's folders, so the loop descends one level per pass and ends when a
                // level has no folders.
                while (deletedFoldersLevel_1.Count > 0)
                {
                    // _1+1 level of deleted documents structure
                    var deletedDocumentsLevel_1_1 = await db.Documents.Where(d => deletedFoldersLevel_1.Contains(d.ParentFolderId)).ToListAsync();
                    // Child rows that were never stored end the descent even if the folders list
                    // was not empty.
                    if (deletedDocumentsLevel_1_1.Count == 0)
                        break;

                    // _1+1 level of deleted Ids
                    var deletedDocumentsIds_1_1 = deletedDocumentsLevel_1_1.Select(d => d.Id).ToArray();
                                        
                    // _1+1 level of tags
                    var deletedTagsByDocIds_1_1 = await db.TaggedItems
                        .Join(db.Documents,
                            t => t.LinkedItemId,
                            d => d.Id,
                            (t, d) => new { t, d })
                        .Where(x => deletedDocumentsIds_1_1.Contains(x.d.Id) 
                                    && x.t.LinkedItemType == 8
                                    && x.t.UserId == userId
                                    && x.d.UserId == userId
                        )
                        .Select(x => x.t)
                        .ToListAsync();
                    
                    deletedTagsByDocIds.AddRange(deletedTagsByDocIds_1_1);

                    // documentsLog
                    await db.DocumentsLog.Where(l => deletedDocumentsIds_1_1.Contains(l.DocumentId)).ExecuteDeleteAsync(); 

                    // documentsTags, taggedItems
                    await db.TaggedItems
                        .Join(db.Documents,
                            t => t.LinkedItemId,
                            d => d.Id,
                            (t, d) => new { t, d })
                        .Where(x => deletedDocumentsIds_1_1.Contains(x.d.Id)
                                    && x.t.LinkedItemType == 8
                                    && x.t.UserId == userId
                                    && x.d.UserId == userId
                        )
                        .Select(x => x.t)
                        .ExecuteDeleteAsync(); 


                    sb = new StringBuilder(commentHeader);
                    index = 0;
                    foreach (var doc in deletedDocumentsLevel_1_1)
                    {
                        sb.Append($"\n{++index}) {(doc.IsFolder ? "Folder" : "Document")} id: {doc.Id}, DriveItemId: {doc.DriveItemId}...");
                    }
                    sb.Append($"...were deleted by the user: {callingUser.Identity.Name} user id: {callingUser.UserId}");
                    _taskManager.Write(sb.ToString());

                    // The next level's parents are taken from the rows that were just loaded, so
                    // they stay available after those rows are bulk-deleted below.
                    deletedFoldersLevel_1 = deletedDocumentsLevel_1_1.Where(d => d.IsFolder).Select(d => d.DriveItemId).ToList();

                    await db.Documents.Where(d => deletedDocumentsIds_1_1.Contains(d.Id)).ExecuteDeleteAsync(); // deleted documents level 1
                }
            }
        }

        /// <summary>
        /// A straight pass-through to the paged Graph query under the stored drive and root folder.
        /// Documents rows are neither synchronized nor touched.
        /// </summary>
        public async Task<TeamChannelDocumentsPaged> GetTeamsChannelDocumentsTablePaged(int userId, DocumentsTablePagedFilter filter)
        {
            var (mos, settings, userSettings, _) = InitRequest(userId);

            return await mos.GetTeamsChannelDocumentsTablePagedAsync(settings, userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID], userSettings[UserSettings.DOCUMENTS_USER_FOLDER_ID], filter);
        }

        /// <summary>
        /// Uploads first, then records the item. An item already known by DriveItemId gets an
        /// "updated" log entry. An unknown item gets a new row with the upload wording. Any failure
        /// is logged under the upload task and rethrown.
        /// </summary>
        public async Task<TeamChannelDocumentExt> UploadTeamsChannelDocument(int userId, string parentFolderId, string fileName, byte[] buffer, DriveItemConflictBehavior conflictBehavior)
        {
            using var task = this._taskManager.StartTask("DOCUMENTS", "UPLOAD_TEAMS_CHANNEL_DOCUMENT", fileName);
            try
            {
                var (mos, settings, userSettings, _) = InitRequest(userId);

                var uploadedDocument = await mos.UploadTeamsChannelDocumentAsync(settings, userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID], parentFolderId, fileName, buffer, conflictBehavior);

                _taskManager.Write($"Document {fileName} was uploaded. File size: {buffer.Length} bytes. File id: {uploadedDocument.DriveItemId} Paren folder id: {parentFolderId}");

                var mappedDocument = EsMapper.ToTeamChannelDocumentExt(uploadedDocument);

                mappedDocument.Id = await CreateOrUpdateDocumentsEntity(userId, parentFolderId, uploadedDocument, "updated", GetDocumentsLogCommentForNewUploadedRecord);

                return mappedDocument;
            }
            catch (Exception ex)
            {
                throw this._taskManager.WriteError(ex);
            }
        }

        /// <returns>New or existent id of the record in the Documents table</returns>
        private async Task<int> CreateOrUpdateDocumentsEntity(int userId, string parentFolderId,
            TeamChannelDocument uploadedDocument, string action, GetDocumentsLogComment getDocumentsLogComment)
        {
            // The lookup matches DriveItemId alone. An existing row is updated and logged whatever
            // its owner or parent, and parentFolderId is used only when a new row is created.
            var db = _dbContextFactory.Create();
            try
            {
                // An existing row keeps its creation data. Only UpdatedDate, UpdatedBy and a new
                // log entry change, and all are saved together.
                var document = await db.Documents.FirstOrDefaultAsync(d => d.DriveItemId == uploadedDocument.DriveItemId);
                if (document != null)
                {
                    document.UpdatedDate = uploadedDocument.LastModifiedDateTime ?? _clock.GetCurrentInstant().ToDateTimeOffset();
                    document.UpdatedBy = _securityContext.User.UserId;

                    AddDocumentsLogEntity(db, uploadedDocument, document.Id, action);

                    await db.SaveChangesAsync();

                    return document.Id;
                }

                // No row exists yet, so the caller's delegate supplies the wording of the first
                // log entry.
                document = GetNewDocumentsEntity(userId, parentFolderId, uploadedDocument, getDocumentsLogComment);

                db.Documents.Add(document);
                await db.SaveChangesAsync();

                return document.Id;
            }
            finally
            {
                if (db!=null) await db.DisposeAsync();
            }

        }

        /// <summary>
        /// Adds the entry to the context without saving. The caller must call SaveChangesAsync for
        /// it to persist. The text names the calling user and the action, plus the last Graph
        /// modifier.
        /// </summary>
        private void AddDocumentsLogEntity(EnterpriseServerContext db, TeamChannelDocument updatedDocument, int documentId, string action)
        {
            var user = _securityContext.User;

            var sb = new StringBuilder($"{GetDriveItemTypeCamelName(updatedDocument)} {updatedDocument.Name} "
                                       + $"was {action} by the user: {user.Identity.Name} user id: {user.UserId}");
            DocumentsLogCommentAppendLastModifiedEditor(sb, updatedDocument);

            var documentsLog = new DocumentsLogEntity
            {
                DocumentId = documentId,
                UserId = user.UserId,
                CreatedDate = _clock.GetCurrentInstant().ToDateTimeOffset(),
                Comment = sb.ToString(),
            };

            db.DocumentsLog.Add(documentsLog);
        }

        /// <summary>
        /// A pure pass-through that returns the file bytes from the stored drive. It does not read
        /// or write Documents rows.
        /// </summary>
        public async Task<byte[]> DownloadTeamsChannelDocument(int userId, string fileId)
        {
            var (mos, settings, userSettings, _) = InitRequest(userId);

            return await mos.DownloadTeamsChannelDocumentAsync(settings, userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID], fileId);
        }

        public async Task DeleteTeamsChannelDocument(int userId, string driveItemId)
        {
            using (this._taskManager.StartTask("DOCUMENTS", "DELETE_TEAMS_CHANNEL_DOCUMENT", "DriveItemId: " + driveItemId))
            {
                try
                {
                    var (mos, settings, userSettings, _) = InitRequest(userId);

                    // The Graph deletion happens first. If it throws, the local rows are left as
                    // they were.
                    await mos.DeleteTeamsChannelDocumentAsync(settings, userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID], driveItemId);
                    _taskManager.Write($"DriveItem with id {driveItemId} was deleted.");

                    // There is this piece of code due to the lack of Graph API eventing to publish the deletion of documents through the Microsoft Teams application or site.
                    // Here we check existence of recently deleted records about this drive item in our database and synchronize it if it has not yet been cleared.
                    var db = _dbContextFactory.Create();
                    try
                    {
                        var dd = await db.Documents.FirstOrDefaultAsync(d => d.DriveItemId == driveItemId);
                        if (dd != null)
                            await ClearDeletedDocumentsInformationWithSubFolders(userId, db, new[] { dd }, "Cleared the data of the removed DriveItem");
                    }
                    finally
                    {
                        if (db != null)
                            await db.DisposeAsync();
                    }
                }
                catch (Exception ex)
                {
                    throw this._taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Renames the item remotely, then updates or creates its row with action "renamed". A
        /// newly created row uses the missed-record wording.
        /// </summary>
        public async Task<TeamChannelDocumentExt> RenameTeamsChannelDocument(int userId, string parentFolderId, string fileId, string newFileName)
        {
            using var task = this._taskManager.StartTask("DOCUMENTS", "RENAME_TEAMS_CHANNEL_DOCUMENT", newFileName);
            try
            {
                var (mos, settings, userSettings, _) = InitRequest(userId);

                var driveId = userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID];

                var renamedDocument = await mos.RenameTeamsChannelDocumentAsync(settings, parentFolderId, driveId, fileId, newFileName);

                _taskManager.Write(GetDriveItemTypeCamelName(renamedDocument) + " was renamed to " + newFileName);

                var mappedDocument = EsMapper.ToTeamChannelDocumentExt(renamedDocument);

                mappedDocument.Id = await CreateOrUpdateDocumentsEntity(userId, parentFolderId, renamedDocument, "renamed", GetDocumentsLogCommentForMissedRecord);

                return mappedDocument;
            }
            catch (Exception ex)
            {
                throw this._taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// A new row is always inserted after the remote folder is created, without checking
        /// whether one already exists for that DriveItemId.
        /// </summary>
        public async Task<TeamChannelDocumentExt> CreateFolder(int userId, string parentFolderId, string folderName)
        {
            using (this._taskManager.StartTask("DOCUMENTS", "CREATE_FOLDER", folderName))
            {
                try
                {
                    var (mos, settings, userSettings, _) = InitRequest(userId);

                    var folder = await mos.CreateFolderAsync(settings, userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID], parentFolderId, folderName);
                    
                    _taskManager.Write($"Folder {folderName} was created. Folder id: {folder.DriveItemId}. Paren folder id: {parentFolderId}");

                    var mappedDocument = EsMapper.ToTeamChannelDocumentExt(folder);

                    var db = _dbContextFactory.Create();
                    try
                    {
                        // The new-folder wording names the calling user as the creator.
                        var document = GetNewDocumentsEntity(userId, parentFolderId, folder, GetDocumentsLogCommentForNewCreatedFolder);
                        db.Documents.Add(document);
                        await db.SaveChangesAsync();
                        mappedDocument.Id = document.Id;
                        return mappedDocument;
                    }
                    finally
                    {
                        if (db != null)
                            await db.DisposeAsync();
                    }
                }
                catch (Exception ex)
                {
                    throw this._taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns null without touching the database when the folder does not exist remotely.
        /// Otherwise it records the folder with action "retrieved", creating a row if none exists.
        /// </summary>
        public async Task<TeamChannelDocumentExt> GetFolder(int userId, string parentFolderId, string folderName)
        {
            try
            {
                var (mos, settings, userSettings, _) = InitRequest(userId);

                var folder = await mos.GetFolderAsync(settings, userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID], parentFolderId, folderName);
                if (folder == null)
                    return null;

                var mappedDocument = EsMapper.ToTeamChannelDocumentExt(folder);
                
                mappedDocument.Id = await CreateOrUpdateDocumentsEntity(userId, parentFolderId, folder, "retrieved", GetDocumentsLogCommentForMissedRecord);

                return mappedDocument;
            }
            catch (Exception ex)
            {
                throw this._taskManager.WriteError(ex);
            }
        }
        
        /// <summary>
        /// Same check as InitRequest, but it answers with a bool instead of throwing.
        /// </summary>
        public bool IsServeradminPartnerOrganizationSpecified()
        {
            return _securityContext.ExecuteBehalf(1, () =>
            {
                return !string.IsNullOrWhiteSpace(_systemController.GetSystemSettingsInternal("PartnerOrgSettings", true)?.GetValueOrDefault("PartnerOrgId", string.Empty));
            }); // Internal, execute on behalf of ServerAdmin
        }

        /// <summary>
        /// The user's documents settings are read in the caller's own context before switching to
        /// user 1. Only the partner-organization lookup and the service proxy are obtained as user
        /// 1. Throws DocumentsException when PartnerOrgId is missing or blank.
        /// </summary>
        private (MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings, UserSettings userSettings, int itemId) InitRequest(int userId)
        {
            var userSettings = _userController.GetUserSettings(userId, UserSettings.DOCUMENTS_USER_SETTINGS);

            var result = _securityContext.ExecuteBehalf(1, () => // Internal and used in User context, so execute on behalf of ServerAdmin
            {
                var partnerOrgId = _systemController.GetSystemSettingsInternal("PartnerOrgSettings", true)?.GetValueOrDefault("PartnerOrgId", string.Empty);
                if (string.IsNullOrWhiteSpace(partnerOrgId))
                    throw new DocumentsException("Serveradmin Partner Organization is not specified.");

                var itemId = _dataProvider.GetItemIdByOrganizationId(partnerOrgId);

                var mos = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, itemId);
                return (mos, settings, userSettings, itemId);
            });

            return result;
        }

        /// <summary>
        /// Throws DocumentsException when no user exists for the id, so scheduling and team
        /// creation stop before any remote work.
        /// </summary>
        private string GetUserName(int userId)
        {
            // Get the user name
            var user = (UserInfo)_userController.GetUserInternally(userId);
            if (user == null)
            {
                throw new DocumentsException($"The user with the id: {userId} does not exist.");
            }
            return user.UserName;
        }

        /// <summary>
        /// Get itemId of the Server AdminPartner organization
        /// </summary>
        /// <returns></returns>
        private int GetItemIdOfServerAdminPartnerOrganization()
        {
            // Callers run this inside ExecuteBehalf(1, ...), since it reads system settings
            // through the internal call.
            var partnerOrgId = this._systemController.GetSystemSettingsInternal("PartnerOrgSettings", true)?.GetValueOrDefault("PartnerOrgId", string.Empty);

            if (string.IsNullOrWhiteSpace(partnerOrgId))
                throw new DocumentsException("Serveradmin Partner Organization is not specified.");

            return this._dataProvider.GetItemIdByOrganizationId(partnerOrgId);
        }
        
        /// <summary>
        /// Get the documents attached to the asset by assetId
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns>File list</returns>
        public async Task<TeamChannelDocumentExt[]> GetAssetDocuments(int assetId)
        {
            var db = this._dbContextFactory.Create();
            try
            {
                // Check if the item exists 
                int? ownerUserId = await db.AssetManagerAssets
                    .Where(a => a.Id == assetId)
                    .Select(a => a.UserId)
                    .FirstOrDefaultAsync();

                // Check user rights to access this Item Id
                var userId = OwnerOrDeny(ownerUserId);

                // The owner of the asset becomes the user whose documents and tags are searched.
                // GetDocumentsByTag then checks that the caller may access that user.
                return await this.GetDocumentsByTag(TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType.Assets, assetId, userId, db);
            }
            finally
            {
                if (db != null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Turns a missing owner into UnauthorizedAccessException, so a failed lookup looks the
        /// same as an access denial.
        /// </summary>
        private int OwnerOrDeny(int? ownerUserId)
        {
            if (!ownerUserId.HasValue)
            {
                throw new UnauthorizedAccessException("Access to the item is denied.");
            }

            return ownerUserId.Value;
        }

        /// <summary>
        /// Get the documents attached to the account by id
        /// </summary>
        /// <param name="accountId">Account id</param>
        /// <returns>Document list</returns>
        public async Task<TeamChannelDocumentExt[]> GetActiveUserDocuments(int accountId)
        {
            var db = this._dbContextFactory.Create();
            try
            {
                // Check if the item exists 
                int? ownerUserId = await db.Accounts
                    .Where(a => a.Id == accountId)
                    .Select(a => a.UserId)
                    .FirstOrDefaultAsync();

                // Check user rights to access this Item Id
                var userId = OwnerOrDeny(ownerUserId);

                // Same flow as assets, keyed by TagType.Account.
                return await this.GetDocumentsByTag(TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType.Account, accountId, userId, db);
            }
            finally
            {
                if (db != null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Get the documents attached to the device by deviceId
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <returns>Document list</returns>
        public async Task<TeamChannelDocumentExt[]> GetDeviceDocuments(int deviceId)
        {
            var db = this._dbContextFactory.Create();
            try
            {
                // Check if the item exists 
                int? ownerUserId = await db.Devices
                    .Where(a => a.DeviceId == deviceId)
                    .Select(a => a.UserId)
                    .FirstOrDefaultAsync();

                // Check user rights to access this Item Id
                var userId = OwnerOrDeny(ownerUserId);

                // Same flow, keyed by TagType.Device and the device id.
                return await this.GetDocumentsByTag(TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType.Device, deviceId, userId, db);
            }
            finally
            {
                if (db != null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Get the documents attached to the location by locationId
        /// </summary>
        /// <param name="locationId">Location id</param>
        /// <returns>Document list</returns>
        public async Task<TeamChannelDocumentExt[]> GetLocationDocuments(int locationId)
        {
            var db = this._dbContextFactory.Create();
            try
            {
                // Check if the item exists 
                int? ownerUserId = await db.Locations
                    .Where(a => a.Id == locationId)
                    .Select(a => a.UserId)
                    .FirstOrDefaultAsync();

                // Check user rights to access this Item Id
                var userId = OwnerOrDeny(ownerUserId);

                // Same flow, keyed by TagType.Location.
                return await this.GetDocumentsByTag(TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType.Location, locationId, userId, db);
            }
            finally
            {
                if (db != null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Get the documents attached to a specific type and ID.
        /// </summary>
        /// <param name="tagType">Tag type</param>
        /// <param name="tagTypeId">Tag type id</param>
        /// <param name="userId">System user id</param>
        /// <param name="db"></param>
        /// <returns></returns>
        private async Task<TeamChannelDocumentExt[]> GetDocumentsByTag(TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, int userId, EnterpriseServerContext db)
        {
            // Check access to the user
            this._securityContext.CheckAccessToUserId(userId);

            // Get documents list by items from db
            var documents0 = await db.TaggedItems
                .Join(db.Documents,
                    t => t.LinkedItemId,
                    d => d.Id,
                    (t, d) => new
                    {
                        t,
                        d
                    })
                .Where(x => x.t.TagTypeId == tagTypeId
                            && x.t.TagType == (int)tagType
                            && x.t.LinkedItemType == 8
                            && x.t.UserId == userId
                            && x.d.UserId == userId)
                .Select(x => x.d)
                .ToListAsync();

            // Folders are excluded, and files are grouped by parent folder so Graph can be asked
            // for each parent's items in one batch.
            var teamsChannelDocuments = documents0.Where(d => !d.IsFolder)
                .GroupBy(d => d.ParentFolderId)
                .Select(g => new DriveItemParentGroup
                {
                    ParentFolderId = g.Key,
                    DriveItemIds = g.Select(d => d.DriveItemId).ToArray()
                })
                .ToArray();

            // With nothing tagged, InitRequest is never called. No partner-organization check or
            // remote call happens, and an empty array is returned.
            if (teamsChannelDocuments.Length == 0)
                return Array.Empty<TeamChannelDocumentExt>();

            // Get documents from the storage
            var (mos, settings, userSettings, _) = this.InitRequest(userId);

            var driveId = userSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID];

            // Get documents list by driveItemId and parentFolderId from graph api
            var documents1 = await mos.GetTeamsChannelDocumentsByGroupedDriveItemIdsAsync(settings, driveId, teamsChannelDocuments);

            // The rows from the tag join act as the lookup source for ids, so each item Graph
            // returns must match one of them by DriveItemId.
            return await MapToTeamChannelDocumentExtArray(userId, documents1, documents0, db);
        }

        /// <summary>
        /// Maps the Graph items and attaches the database id and tags for each. It loads every
        /// LinkedItemType 8 tag of the user, not just those for these documents. First throws if
        /// Graph returns an item with no matching row.
        /// </summary>
        private static async Task<TeamChannelDocumentExt[]> MapToTeamChannelDocumentExtArray(int userId, TeamChannelDocument[] teamChannelDocuments, List<DocumentsEntity> documents, EnterpriseServerContext db)
        {
            // Map the returned response from Microsoft Graph API
            var mapped = teamChannelDocuments.ToArray(EsMapper.ToTeamChannelDocumentExt);

            // Get tags
            var tagsDocIds = await db.TaggedItems
                .Where(d => d.LinkedItemType == 8
                            && d.UserId == userId
                )
                .ToListAsync();

            // Groups tags by linked document id, so each document's tags are found with a single
            // dictionary lookup.
            var tagsByDocId = tagsDocIds.GroupBy(d => d.LinkedItemId).ToDictionary(g => g.Key, g => g.ToList());

            foreach (var document in mapped)
            {
                var d = documents.First(d => d.DriveItemId == document.DriveItemId);
                document.Id = d.Id;
                if (tagsByDocId.TryGetValue(d.Id, out var tagsByDoc))
                {
                    document.Tags = tagsByDoc.ToArray(EsMapper.ToTaggedItem);
                }
            }
            return mapped;
        }
    }
}
