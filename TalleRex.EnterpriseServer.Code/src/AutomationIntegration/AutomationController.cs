/*
 * Manages automation connector records, keyed by provider, and checks the client credentials and
 * redirect URIs used in an authorization-code flow. Read and write methods map database entities
 * to and from AutomationClient models, store client secrets only as hashes, and replace redirect
 * URI lists as a whole. VerifyAutomationClient and ValidateRedirectUri run the same checks in the
 * same order: client id present, connector found, connector active. Each rejection before the
 * final check is logged as a warning inside a task started on the task manager. CreateRedirectUri
 * first calls ValidateRedirectUri, then asks the auth controller for a code for the current
 * security-context user and adds the result to the redirect URI's query. Every method opens and
 * disposes its own database context, so no entity is kept between calls.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Collections.Specialized;
using System.Web;


namespace TalleRex.EnterpriseServer.Code.AutomationIntegration
{
    public class AutomationController : IAutomationController
    {
        /// <summary>
        /// Each method creates its own context from this factory, so no entity outlives a single
        /// call.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly IAuthController _authController;
        /// <summary>
        /// Provides the signed-in user whose id is bound into the authorization codes issued by
        /// CreateRedirectUri.
        /// </summary>
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;


        public AutomationController (IDbContextFactory dbContextFactory, IAuthController authController, SecurityContext securityContext, ITaskManager taskManager)
        {
            _dbContextFactory = dbContextFactory;
            _authController = authController;
            _securityContext = securityContext;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Returns null when no connector row exists for the provider. The secret itself is never
        /// exposed: ClientSecretExists is true only when a non-empty hash is stored, and a null
        /// IsActive reads as false.
        /// </summary>
        public async Task<AutomationClient> GetAutomationClient (AutomationConnectorProvider providerType)
        {
            using (var db = _dbContextFactory.Create())
            {
                var acEntiy = await db.AutomationConnectors
                    .Include(x => x.AutomationConnectorRedirectUris)
                    .FirstOrDefaultAsync(x => x.Provider == (int)providerType);

                if (acEntiy == null)
                    return null;

                var automationClient = new AutomationClient()
                {
                    Id = acEntiy.Id,
                    ClientId = acEntiy.ClientId,
                    Provider = (AutomationConnectorProvider)acEntiy.Provider,
                    IsActive = acEntiy.IsActive.GetValueOrDefault(),
                    ClientSecretExists = !string.IsNullOrEmpty(acEntiy.ClientSecretHash),
                    RedirectUris = acEntiy.AutomationConnectorRedirectUris.Select(uriEntity => new AutomationClientRedirectUri()
                    {
                        Id = uriEntity.Id,
                        ClientId = uriEntity.ClientId,
                        RedirectUri = uriEntity.RedirectUri
                    }).ToList()
                };

                return automationClient;
            }
        }

        /// <summary>
        /// The checks run in order: client id, connector lookup, active flag, then secret. Each
        /// earlier failure returns false after logging a warning, while a wrong secret returns
        /// false silently.
        /// </summary>
        public async Task<bool> VerifyAutomationClient(string clientId, string clientSecret)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                using (_taskManager.StartTask("AUTH", "VerifyAutomationClient"))
                {
                    _taskManager.WriteWarning("Automation token request rejected: no client_id was supplied.");
                    return false;
                }
            }

            using (var db = _dbContextFactory.Create())
            {
                var acEntiy = await db.AutomationConnectors
                    .Include(x => x.AutomationConnectorRedirectUris)
                    .FirstOrDefaultAsync(x => x.ClientId == clientId);

                if (acEntiy == null)
                {
                    using (_taskManager.StartTask("AUTH", "VerifyAutomationClient", clientId))
                    {
                        _taskManager.WriteWarning($"Automation token request rejected: no connector is registered with client_id '{clientId}'.");
                        return false;
                    }
                }

                // A null IsActive counts as inactive, so only an explicit true lets the request
                // through.
                if (!acEntiy.IsActive.GetValueOrDefault())
                {
                    using (_taskManager.StartTask("AUTH", "VerifyAutomationClient", clientId))
                    {
                        _taskManager.WriteWarning($"Automation token request rejected: connector '{clientId}' is not active. Enable it under Settings > Policies > TalleRex > User Automation Integration.");
                        return false;
                    }
                }

                // On a correct secret whose stored hash is flagged for rehashing, the hash is
                // recomputed from the plain secret and saved, so the stored form is upgraded
                // during a successful login.
                if (CryptoUtils.VerifyAndCheckRehash(clientSecret, acEntiy.ClientSecretHash, out bool needsRehash))
                {
                    if (needsRehash)
                    {
                        acEntiy.ClientSecretHash = CryptoUtils.HashSecret(clientSecret);
                        await db.SaveChangesAsync();
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Looks up the connector by provider, not by id. A blank or whitespace ClientId disables
        /// the connector and returns 0, even when no row existed. A new row is always created
        /// active, whatever IsActive the model carries. An existing row takes the model's ClientId
        /// and IsActive. Its redirect URIs are replaced by fresh entities, so their previous ids
        /// are not kept.
        /// </summary>
        public async Task<int> AddUpdateAutomationClient(AutomationClient automationClient)
        {
            using (var db = _dbContextFactory.Create())
            {
                var automationClientEntity = await db.AutomationConnectors
                    .Include(x => x.AutomationConnectorRedirectUris)
                    .FirstOrDefaultAsync(x => x.Provider == (int)automationClient.Provider);

                if (string.IsNullOrWhiteSpace(automationClient.ClientId))
                {
                    if (automationClientEntity != null)
                    {
                        // The row is kept rather than deleted, so GetAutomationClient still finds
                        // it afterwards and reports it as inactive with ClientSecretExists false.
                        automationClientEntity.ClientId = String.Empty;
                        automationClientEntity.IsActive = false;
                        automationClientEntity.ClientSecretHash = string.Empty;

                        await db.SaveChangesAsync();
                    }

                    return 0;
                }

                if (automationClientEntity == null)
                {
                    automationClientEntity = new AutomationConnectorsEntity()
                    {
                        Provider = (int)automationClient.Provider,
                        ClientId = automationClient.ClientId,
                        ClientSecretHash = CryptoUtils.HashSecret(automationClient.ClientSecret),
                        IsActive = true,
                        AutomationConnectorRedirectUris =
                        [.. automationClient.RedirectUris.Select(uri => (new AutomationConnectorRedirectUrisEntity()
                        {
                            RedirectUri = uri.RedirectUri
                        })).ToList()]
                    };
                    await db.AutomationConnectors.AddAsync(automationClientEntity);
                }
                else
                {
                    automationClientEntity.ClientId = automationClient.ClientId;
                    automationClientEntity.IsActive = automationClient.IsActive;
                    // An empty or null secret keeps the existing hash, so updates can leave the
                    // secret unchanged.
                    if (!string.IsNullOrEmpty(automationClient.ClientSecret))
                    {
                        automationClientEntity.ClientSecretHash = CryptoUtils.HashSecret(automationClient.ClientSecret);
                    }
                    automationClientEntity.AutomationConnectorRedirectUris =
                        [.. automationClient.RedirectUris.Select(uri => (new AutomationConnectorRedirectUrisEntity()
                        {
                            RedirectUri = uri.RedirectUri
                        })).ToList()];
                    db.AutomationConnectors.Update(automationClientEntity);
                }

                await db.SaveChangesAsync();

                // After SaveChangesAsync the entity carries its database id, including for a row
                // that was just added.
                return automationClientEntity.Id;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id instead of returning a status.
        /// </summary>
        public async Task ChangeAutomationClientActiveState(int id, bool isActive)
        {
            using (var db = _dbContextFactory.Create())
            {
                var acEntiy = await db.AutomationConnectors.FirstOrDefaultAsync(x => x.Id == id);
                if (acEntiy == null)
                    throw new KeyNotFoundException($"Automation Client with Id {id} not found.");

                acEntiy.IsActive = isActive;
                db.AutomationConnectors.Update(acEntiy);

                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Returns false for a missing client id, an unknown or inactive connector, or a URI that
        /// matches none of the registered ones. Each case logs its own warning.
        /// </summary>
        public async Task<bool> ValidateRedirectUri(string clientId, string redirectUri)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                using (_taskManager.StartTask("AUTH", "ValidateAutomationRedirectUri"))
                {
                    _taskManager.WriteWarning("Automation authorize request rejected: no client_id was supplied.");
                    return false;
                }
            }

            using (var db = _dbContextFactory.Create())
            {
                var acEntiy = await db.AutomationConnectors
                    .Include(x => x.AutomationConnectorRedirectUris)
                    .FirstOrDefaultAsync(x => x.ClientId == clientId);

                if (acEntiy == null)
                {
                    using (_taskManager.StartTask("AUTH", "ValidateAutomationRedirectUri", clientId))
                    {
                        _taskManager.WriteWarning($"Automation connector rejected: no connector is registered with client_id '{clientId}'.");
                        return false;
                    }
                }

                if (!acEntiy.IsActive.GetValueOrDefault())
                {
                    using (_taskManager.StartTask("AUTH", "ValidateAutomationRedirectUri", clientId))
                    {
                        _taskManager.WriteWarning($"Automation authorize request rejected: connector '{clientId}' is not active. Enable it under Settings > Policies > TalleRex > User Automation Integration.");
                        return false;
                    }
                }

                var matches = acEntiy.AutomationConnectorRedirectUris.Any(uriEntity =>
                    uriEntity.RedirectUri.Equals(redirectUri, StringComparison.OrdinalIgnoreCase));

                if (!matches)
                {
                    // The warning lists every registered URI in quotes, or "(none registered)", so
                    // an administrator can see why the URI failed to match.
                    var registered = acEntiy.AutomationConnectorRedirectUris.Count == 0
                        ? "(none registered)"
                        : string.Join(", ", acEntiy.AutomationConnectorRedirectUris.Select(uriEntity => $"'{uriEntity.RedirectUri}'"));

                    using (_taskManager.StartTask("AUTH", "ValidateAutomationRedirectUri", clientId))
                    {
                        _taskManager.WriteWarning($"Automation connector '{clientId}' rejected redirect_uri '{redirectUri}': " +
                            $"it matches none of its registered redirect URIs: {registered}.");
                    }
                }

                return matches;
            }
        }
        /// <summary>
        /// Throws InvalidOperationException when validation fails; the specific reason has already
        /// been logged by ValidateRedirectUri. The code is bound to the current user, the client id
        /// and the exact redirect URI that was passed in.
        /// </summary>
        public async Task<string> CreateRedirectUri(string clientId, string redirectUri, string state)
        {
            bool isValid = await ValidateRedirectUri(clientId, redirectUri);

            if (!isValid)
                throw new InvalidOperationException("The redirect URI is not authorized.");

            int userId = _securityContext.User.UserId;

            // Parse so we can safely add/replace query parameters (the URI may already carry a query string)
            UriBuilder uriBuilder = new UriBuilder(redirectUri);
            NameValueCollection queryParams = HttpUtility.ParseQueryString(uriBuilder.Query);

            // Generate authorization code
            string code = _authController.CreateAuthorizationCode(userId, clientId, redirectUri);

            // An empty code does not throw. The client is still redirected, with
            // error=server_error and a description in place of a code.
            if (!string.IsNullOrEmpty(code))
            {
                queryParams["code"] = code;
            }
            else
            {
                queryParams["error"] = "server_error";
                queryParams["error_description"] = "Failed to generate authorization code.";
            }

			// Include state parameter if provided
			if (!string.IsNullOrEmpty(state))
			{
				queryParams["state"] = state;
			}

			// The collection from ParseQueryString URL-encodes its values when turned back into a
			// string, so codes or states with special characters still form a valid query.
			uriBuilder.Query = queryParams.ToString();
			return uriBuilder.Uri.ToString();
		}
    }
}
