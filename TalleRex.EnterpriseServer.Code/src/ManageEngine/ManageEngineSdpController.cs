/*
 * Connects the enterprise server to a ManageEngine SDP integration. It reads a global policy from
 * user settings, runs the OAuth authorization-code exchange and the refresh-token check for each
 * organization, and stores ConnectWise ticket, mapping and ticket-note rows through Entity
 * Framework Core. GetManageEngineSdpPolicySettingsInternal is the shared gate:
 * CompleteAuthorization and VerifyManageEngineSdpClientRefreshToken both need its
 * AccountsServerUrl plus the client id and secret kept in the organization's general settings.
 * CompleteAuthorization saves the refresh token that verification later exchanges for an access
 * token through the cached OAuth service, so authorization must succeed before verification can.
 * Each database method creates and disposes its own context, and most operations log failures
 * under a MANAGE_ENGINE_SDP task before rethrowing or swallowing them.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ManageEngine;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.ManageEngine.Api;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ManageEngine
{
    public class ManageEngineSdpController : IManageEngineSdpController
    {
        /// <summary>
        /// Opens named log tasks; the error, warning and parameter writes below attach to whichever
        /// task is currently open.
        /// </summary>
        private readonly ITaskManager _taskManager;

        /// <summary>
        /// The Defer-wrapped dependencies are reached through .Value only inside the methods, never
        /// in the constructor.
        /// </summary>
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IManageEngineSdpApiOAuthCachedService> _manageEngineSdpApiOAuthCachedService;
        /// <summary>
        /// Each method creates a fresh EnterpriseServerContext and disposes it before returning, so
        /// no tracked entity state carries over between calls.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<IOrganizationController> _organizationController;

        public ManageEngineSdpController(
            ITaskManager taskManager,
            Defer<IUserController> userController,
            Defer<IManageEngineSdpApiOAuthCachedService> manageEngineSdpApiOAuthCachedService,
            IDbContextFactory dbContextFactory,
            Defer<IOrganizationController> organizationController)
        {
            _taskManager = taskManager;
            _userController = userController;
            _manageEngineSdpApiOAuthCachedService = manageEngineSdpApiOAuthCachedService;
            _dbContextFactory = dbContextFactory;
            _organizationController = organizationController;
        }

        /// <summary>
        /// Returns true only when the stored integration flag parses as boolean true. Missing
        /// settings, a blank value, an unparsable value such as "yes", and any exception all return
        /// false.
        /// </summary>
        public bool IsManageEngineSdpIntegrationEnabled()
        {
            try
            {
                UserSettings userSettings = _userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.MANAGE_ENGINE_SDP_POLICY);

                // bool.TryParse ignores case and surrounding whitespace, so " True " yields true,
                // while "1" fails and falls through to false.
                if (userSettings != null
                    && !string.IsNullOrWhiteSpace(userSettings[UserSettings.MANAGE_ENGINE_SDP_POLICY_INTEGRATION_ENABLED])
                    && bool.TryParse(
                        userSettings[UserSettings.MANAGE_ENGINE_SDP_POLICY_INTEGRATION_ENABLED],
                        out bool value))
                {
                    return value;
                }

                return false;
            }
            catch (Exception ex)
            {
                // A task is opened only on failure, so the exception has a task to be logged
                // under; the normal path writes nothing.
                using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "IS_INTEGRATION_ENABLED"))
                {
                    _taskManager.WriteError(ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Has three outcomes: null when no settings exist or an exception occurs, a model with
        /// IntegrationEnabled false when the flag is missing, unparsable or false, and a fully
        /// filled model otherwise. Callers must handle both null and the disabled model, since the
        /// disabled model has no URLs set.
        /// </summary>
        public ManageEngineSdpPolicySettingsModel GetManageEngineSdpPolicySettingsInternal()
        {
            ManageEngineSdpPolicySettingsModel manageEngineSdpPolicySettings = null;

            try
            {
                UserSettings preferableSettings =
                    _userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.MANAGE_ENGINE_SDP_POLICY);

                if (preferableSettings == null)
                {
                    return null;
                }

                // Short-circuit order matters: TryParse runs only on a non-blank value, and
                // integrationEnabled is read only after TryParse has assigned it. For example,
                // "false" parses but fails the last check, so it returns the disabled model.
                if (string.IsNullOrWhiteSpace(preferableSettings[UserSettings.MANAGE_ENGINE_SDP_POLICY_INTEGRATION_ENABLED])
                    || !bool.TryParse(
                        preferableSettings[UserSettings.MANAGE_ENGINE_SDP_POLICY_INTEGRATION_ENABLED],
                        out bool integrationEnabled)
                    || !integrationEnabled)
                {
                    return new ManageEngineSdpPolicySettingsModel
                    {
                        IntegrationEnabled = false,
                    };
                }

                // IntegrationEnabled is always true at this point. The URLs are copied as stored,
                // so they may still be blank, and callers check AccountsServerUrl themselves.
                manageEngineSdpPolicySettings = new ManageEngineSdpPolicySettingsModel
                {
                    IntegrationEnabled = integrationEnabled,
                    ApiDomainUrl = preferableSettings[UserSettings.MANAGE_ENGINE_SDP_POLICY_API_DOMAIN_URL],
                    AccountsServerUrl = preferableSettings[UserSettings.MANAGE_ENGINE_SDP_POLICY_ACCCOUNTS_SERVER_URL],
                };
            }
            catch (Exception ex)
            {
                // The variable is still null when an exception lands here, so callers see the same
                // result as when no settings exist.
                using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "GET_POLICY_SETTINGS"))
                {
                    _taskManager.WriteError(ex);
                }
            }

            return manageEngineSdpPolicySettings;
        }

        /// <summary>
        /// Exchanges an OAuth authorization code for tokens and stores only the refresh token in
        /// the organization's general settings. It returns false without contacting the server when
        /// the policy or the settings are unavailable. Exceptions from the exchange are not caught
        /// here and reach the caller.
        /// </summary>
        public bool CompleteAuthorization(int itemId, string authorizationCode, string redirectUri)
        {
            ManageEngineSdpPolicySettingsModel manageEngineSdpPolicySettings = GetManageEngineSdpPolicySettingsInternal();
            OrganizationGeneralSettings settings = _organizationController.Value.GetOrganizationGeneralSettings(itemId, true);

            // A disabled integration also stops here, because the disabled model leaves
            // AccountsServerUrl unset.
            if (manageEngineSdpPolicySettings == null
                || string.IsNullOrWhiteSpace(manageEngineSdpPolicySettings.AccountsServerUrl)
                || settings == null)
            {
                return false;
            }

            // Client id and secret come from the organization's settings, not from the policy. The
            // redirect URI is passed through as given; OAuth servers usually require it to match
            // the URI used to obtain the code.
            var refreshToken = RetrieveManageEngineSdpApiAccessAndRefreshToken(
                manageEngineSdpPolicySettings.AccountsServerUrl,
                authorizationCode,
                settings.ManageEngineSdpClientId,
                settings.ManageEngineSdpClientSecret,
                redirectUri);

            // The null-conditional check covers both a null response and a response without a
            // refresh token; in either case nothing is saved.
            if (string.IsNullOrWhiteSpace(refreshToken?.RefreshToken))
            {
                return false;
            }

            // The whole settings object is written back with the new token, replacing any refresh
            // token stored before.
            settings.ManageEngineSdpClientRefreshToken = refreshToken.RefreshToken;
            _organizationController.Value.UpdateOrganizationGeneralSettings(itemId, settings);

            return true;
        }

        /// <summary>
        /// A synchronous wrapper over the async token request: Task.Run with .Result blocks the
        /// calling thread until the response arrives. A failure surfaces from .Result wrapped in an
        /// AggregateException, which is logged and rethrown unchanged.
        /// </summary>
        public ManageEngineSdpAccessToken RetrieveManageEngineSdpApiAccessAndRefreshToken(
            string accountsServerUrl,
            string authorizationCode,
            string clientId,
            string clientSecret,
            string redirectUri)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "RETRIEVE_API_ACCESS_AND_REFRESH_TOKEN"))
            {
                try
                {
                    var response = Task.Run(
                        async () =>
                        {
                            return await ManageEngineSdpApiOAuthUtils.GetAccessAndRefreshToken(
                                accountsServerUrl,
                                authorizationCode,
                                clientId,
                                clientSecret,
                                redirectUri);
                        })
                        .Result;

                    return response;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks that the stored client id, secret and refresh token can still produce an access
        /// token. It never throws: any failure returns false, and logAsWarning chooses whether
        /// exceptions are logged as warnings or errors.
        /// </summary>
        public bool VerifyManageEngineSdpClientRefreshToken(
            int itemId,
            bool logAsWarning = false)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "VERIFY_CLIENT_REFRESH_TOKEN"))
            {
                _taskManager.WriteParameter("OrgId", itemId);

                // Stays false on every early return below; it becomes true only when an access
                // token is actually obtained.
                bool verified = false;

                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);

                    // A missing organization returns false without writing anything to the log.
                    if (org == null)
                    {
                        return verified;
                    }

                    // When the integration is disabled this is a non-null model with an empty
                    // AccountsServerUrl, so the check below logs the warning and returns false.
                    var manageEngineSdpPolicy = GetManageEngineSdpPolicySettingsInternal();

                    if (manageEngineSdpPolicy == null)
                    {
                        _taskManager.Write("Manage Engine Sdp Policy is empty.");
                        return verified;
                    }

                    if (string.IsNullOrWhiteSpace(manageEngineSdpPolicy.AccountsServerUrl))
                    {
                        _taskManager.WriteWarning("Manage Engine Sdp Policy. " +
                            $"One of required settings are empty: Accounts Server Url.");
                        return verified;
                    }

                    var generalSettings = _organizationController.Value.GetOrganizationGeneralSettings(itemId, true);

                    if (generalSettings == null)
                    {
                        _taskManager.Write($"General settings doesn't exists for organization id:{itemId}.");
                        return verified;
                    }

                    // All three values are required. A refresh token is present only after
                    // CompleteAuthorization has succeeded for this organization.
                    if (string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpClientId)
                        || string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpClientSecret)
                        || string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpClientRefreshToken))
                    {
                        _taskManager.WriteWarning("General settings. " +
                            $"One of required settings are empty: Client Id, Client Secret, Client Refresh Token.");
                        return verified;
                    }

                    // Goes through the cached service rather than calling the token endpoint
                    // directly; a blank token is treated the same as a failure.
                    string accessToken = _manageEngineSdpApiOAuthCachedService.Value.GetAccessToken(
                        manageEngineSdpPolicy.AccountsServerUrl,
                        generalSettings.ManageEngineSdpClientRefreshToken,
                        generalSettings.ManageEngineSdpClientId,
                        generalSettings.ManageEngineSdpClientSecret);

                    verified = !string.IsNullOrWhiteSpace(accessToken);
                }
                catch (Exception ex)
                {
                    // The exception is logged here and not rethrown, so callers only see false and
                    // must read the task log for the cause.
                    string errorMessage = $"Failed to verify refresh token. " +
                        $"Please check ManageEngine credentials in Organization General Settings. OrgId:'{itemId}'.";

                    if (logAsWarning)
                    {
                        _taskManager.WriteWarning($"{errorMessage} Exception:'{ex}'.");
                    }
                    else
                    {
                        _taskManager.WriteError(ex, errorMessage);
                    }
                }

                return verified;
            }
        }

        #region ManageEngineSdpConnectWiseTicket

        /// <summary>
        /// Maps the model to an entity, inserts it and returns entity.Id read after SaveChanges, so
        /// a key generated by the database on save is what the caller receives. Failures are logged
        /// and rethrown.
        /// </summary>
        public int AddManageEngineSdpConnectWiseTicket(ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "ADD_CONNECT_WISE_TICKET"))
            {
                try
                {
                    var entity = EsMapper.ToManageEngineSdpConnectWiseTicketEntity(manageEngineSdpConnectWiseTicket);

                    using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        db.Add(entity);
                        db.SaveChanges();
                        return entity.Id;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Update attaches the freshly mapped entity and marks all of its properties as modified,
        /// so every column is overwritten from the model. The model must therefore carry the
        /// existing row's Id and the full set of values, not only the changed ones.
        /// </summary>
        public void UpdateManageEngineSdpConnectWiseTicket(ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "UPDATE_CONNECT_WISE_TICKET"))
            {
                try
                {
                    var entity = EsMapper.ToManageEngineSdpConnectWiseTicketEntity(manageEngineSdpConnectWiseTicket);

                    using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        db.Update(entity);
                        db.SaveChanges();
                    }

                    return;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Each null argument means no filter on that column, and the conditions are combined with
        /// AND. For example, itemId 5 with the other two null returns all tickets of item 5, open
        /// or closed; all three null returns every ticket.
        /// </summary>
        public IEnumerable<ManageEngineSdpConnectWiseTicket> GetManageEngineSdpConnectWiseTickets(
            int? itemId, long? requestId, bool? isTicketClosed)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "GET_CONNECT_WISE_TICKETS"))
            {
                try
                {
                    using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        // AsQueryable lets each optional Where compose into one query that runs in
                        // the database.
                        var entities = db.ManageEngineSdpConnectWiseTicket.AsQueryable();

                        if (itemId != null)
                        {
                            entities = entities
                                .Where(o => o.ItemId == itemId.Value);
                        }

                        if (requestId != null)
                        {
                            entities = entities.Where(o => o.RequestId == requestId.Value);
                        }

                        if (isTicketClosed != null)
                        {
                            entities = entities.Where(o => o.IsTicketClosed == isTicketClosed.Value);
                        }

                        // ToList runs the query and maps the results while the context is still
                        // open; returning the unexecuted query would fail once the context is
                        // disposed.
                        return entities.Select(
                            item => EsMapper.ToManageEngineSdpConnectWiseTicket(item)).ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        #endregion

        #region ManageEngineSdpConnectWiseMapping

        /// <summary>
        /// Returns all mappings for one item, possibly an empty list. Rows are loaded first and
        /// mapped in memory afterwards.
        /// </summary>
        public async Task<IEnumerable<ManageEngineSdpConnectWiseMapping>> GetManageEngineSdpConnectWiseMapping(int itemId)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "GET_CONNECT_WISE_MAPPING"))
            {
                try
                {
                    // await using disposes the context asynchronously after the awaited query
                    // completes.
                    await using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        var entities = await db.ManageEngineSdpConnectWiseMapping
                            .Where(o => o.ItemId == itemId)
                            .ToListAsync();

                        return entities.Select(EsMapper.ToManageEngineSdpConnectWiseMapping).ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same insert pattern as AddManageEngineSdpConnectWiseTicket, but async; the returned Id
        /// is read after SaveChangesAsync.
        /// </summary>
        public async Task<int> AddManageEngineSdpConnectWiseMapping(
            ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "ADD_CONNECT_WISE_MAPPING"))
            {
                try
                {
                    var entity = EsMapper.ToManageEngineSdpConnectWiseMappingEntity(manageEngineSdpConnectWiseMapping);

                    await using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        await db.AddAsync(entity);
                        await db.SaveChangesAsync();
                        return entity.Id;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same full overwrite as the ticket update: the model must hold the existing Id and every
        /// value to keep.
        /// </summary>
        public async Task UpdateManageEngineSdpConnectWiseMapping(
            ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "UPDATE_CONNECT_WISE_MAPPING"))
            {
                try
                {
                    var entity = EsMapper.ToManageEngineSdpConnectWiseMappingEntity(manageEngineSdpConnectWiseMapping);

                    await using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        db.Update(entity);
                        await db.SaveChangesAsync();
                    }

                    return;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes without reading the row first. A stub holding the key is attached and marked
        /// Deleted, and SaveChangesAsync issues the delete. If no row matches, EF Core throws
        /// DbUpdateConcurrencyException, which is logged and rethrown.
        /// </summary>
        public async Task RemoveManageEngineSdpConnectWiseMapping(int itemId, int mappingId)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "REMOVE_CONNECT_WISE_MAPPING"))
            {
                try
                {
                    await using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        var entityToRemove = new ManageEngineSdpConnectWiseMappingEntity
                        {
                            Id = mappingId,
                            ItemId = itemId,
                        };

                        db.ManageEngineSdpConnectWiseMapping.Remove(entityToRemove);

                        await db.SaveChangesAsync();
                    }

                    return;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        #endregion

        #region ManageEngineSdpConnectWiseTicketNote

        /// <summary>
        /// Both conditions must hold, so a single call returns either the time-entry notes or the
        /// other notes of one ticket, never both kinds together.
        /// </summary>
        public async Task<IEnumerable<ManageEngineSdpConnectWiseTicketNote>> GetManageEngineSdpConnectWiseTicketNotes(
            int manageEngineSdpConnectWiseTicketId, bool isTimeEntryNote)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "GET_CONNECT_WISE_TICKET_NOTES"))
            {
                try
                {
                    await using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        var entities = await db.ManageEngineSdpConnectWiseTicketNote
                            .Where(
                                o => o.ManageEngineSdpConnectWiseTicketId == manageEngineSdpConnectWiseTicketId
                                && o.IsTimeEntryNote == isTimeEntryNote)
                            .ToListAsync();

                        return entities.Select(
                            EsMapper.ToManageEngineSdpConnectWiseTicketNote).ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Inserts one note and returns its key as read after SaveChangesAsync; the note's ticket
        /// id comes from the model unchanged.
        /// </summary>
        public async Task<int> AddManageEngineSdpConnectWiseTicketNote(
            ManageEngineSdpConnectWiseTicketNote manageEngineSdpConnectWiseTicketNote)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "ADD_CONNECT_WISE_TICKET_NOTE"))
            {
                try
                {
                    var entity = EsMapper.ToManageEngineSdpConnectWiseTicketNoteEntity(manageEngineSdpConnectWiseTicketNote);

                    await using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        await db.AddAsync(entity);
                        await db.SaveChangesAsync();
                        return entity.Id;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Overwrites every column of the note from the model, so the model must carry the existing
        /// Id and all values to keep.
        /// </summary>
        public async Task UpdateManageEngineSdpConnectWiseTicketNote(
            ManageEngineSdpConnectWiseTicketNote manageEngineSdpConnectWiseTicketNote)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "UPDATE_CONNECT_WISE_TICKET_NOTE"))
            {
                try
                {
                    var entity = EsMapper.ToManageEngineSdpConnectWiseTicketNoteEntity(manageEngineSdpConnectWiseTicketNote);

                    await using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        db.Update(entity);
                        await db.SaveChangesAsync();
                    }

                    return;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses the same stub-entity delete as mapping removal. A missing note makes
        /// SaveChangesAsync throw, and the exception is logged and rethrown to the caller.
        /// </summary>
        public async Task RemoveManageEngineSdpConnectWiseTicketNote(
            int manageEngineSdpConnectWiseTicketId, int id)
        {
            using (_taskManager.StartTask("MANAGE_ENGINE_SDP", "REMOVE_CONNECT_WISE_TICKET_NOTE"))
            {
                try
                {
                    await using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        var entityToRemove = new ManageEngineSdpConnectWiseTicketNoteEntity
                        {
                            Id = id,
                            ManageEngineSdpConnectWiseTicketId = manageEngineSdpConnectWiseTicketId,
                        };

                        db.ManageEngineSdpConnectWiseTicketNote.Remove(entityToRemove);

                        await db.SaveChangesAsync();
                    }

                    return;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        #endregion
    }
}
