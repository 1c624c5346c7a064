/*
 * Stores and reads each user's agent model settings in the AgentModels table, keeping a model's
 * endpoint list as one JSON column with encrypted API keys. Writes run client endpoints through
 * ResolveEndpointKeyMasks and then SerializeEndpoints; reads run the column through
 * DeserializeEndpoints, which decrypts the keys. UpdateAgentModel first deserializes the stored
 * endpoints in keep mode, so that masked or "use existing" keys from the client take the stored
 * key instead of being saved as sent. Every query is filtered by user ID, and single-row lookups
 * throw KeyNotFoundException when no row matches.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.AgentModels
{
    public class AgentModelsController : IAgentModelsController
    {
        /// <summary>
        /// Each method creates its own context in a using declaration and disposes it on return, so
        /// no tracked entities carry over between calls.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly ICryptoController _cryptoController;

        public AgentModelsController(IDbContextFactory dbContextFactory, ICryptoController cryptoController)
        {
            _dbContextFactory = dbContextFactory;
            _cryptoController = cryptoController;
        }

        private string SerializeEndpoints(AgentModelEndpoint[] endpoints)
        {
            // An absent or empty list is stored as a null column, which DeserializeEndpoints reads
            // back as an empty array.
            if (endpoints == null || endpoints.Length == 0)
            {
                return null;
            }

            // Builds new objects, so the caller's endpoints keep their plaintext keys; the stored
            // JSON always has UseExistingApiKey false.
            var sanitized = endpoints.Select(endpoint => new AgentModelEndpoint
            {
                Id = endpoint.Id,
                ApiUrl = endpoint.ApiUrl,
                DeployemntName = endpoint.DeployemntName,
                ApiKey = CryptoUtils.Encrypt(endpoint.ApiKey, _cryptoController),
                UseExistingApiKey = false,
            }).ToArray();

            return JsonConvert.SerializeObject(sanitized);
        }

        /// <summary>
        /// With forKeep true, a stored key that fails to decrypt comes back as null so
        /// ResolveEndpointKeyMasks can detect it; otherwise it comes back as an empty string.
        /// </summary>
        private AgentModelEndpoint[] DeserializeEndpoints(string json, bool forKeep = false)
        {
            if (string.IsNullOrEmpty(json))
            {
                return global::System.Array.Empty<AgentModelEndpoint>();
            }

            // JSON text "null" deserializes to null, which also becomes an empty array.
            var endpoints = JsonConvert.DeserializeObject<AgentModelEndpoint[]>(json) ?? global::System.Array.Empty<AgentModelEndpoint>();
            foreach (var endpoint in endpoints)
            {
                var stored = endpoint.ApiKey;
                var decrypted = CryptoUtils.DecryptOrPlain(stored, _cryptoController);
                // Cases: stored "" gives "", a decryptable key gives plaintext, an undecryptable
                // key gives null only in keep mode and "" for plain reads.
                if (decrypted == null && !string.IsNullOrEmpty(stored) && forKeep)
                {
                    // A null key marks a stored key that cannot be decrypted.
                    endpoint.ApiKey = null;
                }
                else
                {
                    endpoint.ApiKey = decrypted ?? string.Empty;
                }
            }

            return endpoints;
        }

        public async Task<AgentModelSettingsExt> AddAgentModel(int userId, AgentModelSettingsExt agentModel)
        {
            using var dbContext = _dbContextFactory.Create();

            // Key mask constants originate from the client side. Never copy them into storage and never
            // use one as a replacement value for a real key.
            ResolveEndpointKeyMasks(agentModel, null);

            // With no stored endpoints passed above, a masked key or a "use existing" request with
            // an empty key resolves to an empty string.
            var entity = new AgentModelsEntity
            {
                UserID = userId,
                Name = agentModel.Name,
                IsReasoning = agentModel.IsReasoning,
                ReasoningLevel = (int?)agentModel.ReasoningLevel ?? 0,
                Provider = (int)agentModel.Provider,
                Type = (int)agentModel.Type,
                IsDefaultEmbedding = agentModel.IsDefaultEmbedding,
                IsDefault = agentModel.IsDefault,
                AgentModelEndpointsData = SerializeEndpoints(agentModel.AgentModelEndpoints),
                Description = agentModel.Description,
            };

            await dbContext.AgentModels.AddAsync(entity);
            await dbContext.SaveChangesAsync();

            // AgentModelId is filled in by SaveChangesAsync, so it is only valid after the save.
            agentModel.Id = entity.AgentModelId;

            return agentModel;
        }

        public async Task DeleteAgentModel(int userId, int agentModelId)
        {
            using var dbContext = _dbContextFactory.Create();
            // Matching on both ID and user means another user's model ID fails exactly like a
            // missing one.
            var entity = await dbContext.AgentModels.FirstOrDefaultAsync(
                x => x.AgentModelId == agentModelId && x.UserID == userId);
            if (entity == null)
            {
                throw new KeyNotFoundException("Agent model not found.");
            }

            dbContext.AgentModels.Remove(entity);
            await dbContext.SaveChangesAsync();
        }

        public async Task<AgentModelSettingsExt> GetAgentModel(int userId, int agentModelId)
        {
            using var dbContext = _dbContextFactory.Create();
            // Read-only lookup, so change tracking is switched off.
            var entity = await dbContext.AgentModels.AsNoTracking().FirstOrDefaultAsync(
                x => x.AgentModelId == agentModelId && x.UserID == userId);
            if (entity == null)
            {
                throw new KeyNotFoundException("Agent model not found.");
            }

            // Stored integers are cast straight back to the enums with no range check.
            return new AgentModelSettingsExt
            {
                Id = entity.AgentModelId,
                Name = entity.Name,
                IsDefault = entity.IsDefault,
                IsReasoning = entity.IsReasoning,
                ReasoningLevel = (AgentModelReasoningLevel)entity.ReasoningLevel,
                Provider = (AgentModelProvider)entity.Provider,
                IsDefaultEmbedding = entity.IsDefaultEmbedding,
                Type = (AgentModelType)entity.Type,
                AgentModelEndpoints = DeserializeEndpoints(entity.AgentModelEndpointsData),
                Description = entity.Description,
            };
        }

        public async Task<List<AgentModelSettingsExt>> GetAgentModels(int userId, AgentModelType? modelType)
        {
            using var dbContext = _dbContextFactory.Create();

            var query = dbContext.AgentModels.AsQueryable();
            query = query.Where(x => x.UserID == userId);
            // Without a type the user's models of every type are returned.
            if (modelType.HasValue)
            {
                query = query.Where(x => x.Type == (int)modelType.Value);
            }

            var entities = await query.ToListAsync();

            return entities.Select(entity => new AgentModelSettingsExt
            {
                Id = entity.AgentModelId,
                Name = entity.Name,
                IsDefault = entity.IsDefault,
                IsReasoning = entity.IsReasoning,
                ReasoningLevel = (AgentModelReasoningLevel)entity.ReasoningLevel,
                Provider = (AgentModelProvider)entity.Provider,
                IsDefaultEmbedding = entity.IsDefaultEmbedding,
                Type = (AgentModelType)entity.Type,
                AgentModelEndpoints = DeserializeEndpoints(entity.AgentModelEndpointsData),
                Description = entity.Description,
            }).ToList();
        }

        public async Task<List<AgentModelSettingsExt>> GetDefaultAgentModel(int userId, AgentModelType modelType)
        {
            using var dbContext = _dbContextFactory.Create();

            List<AgentModelsEntity> entities = new List<AgentModelsEntity>();
            // Embedding models use their own default flag; every other type shares IsDefault,
            // regardless of the row's Type column.
            if (modelType == AgentModelType.Embedding)
            {
                entities = await dbContext.AgentModels.Where(x => x.UserID == userId && x.IsDefaultEmbedding).ToListAsync();
            }
            else
            {
                entities = await dbContext.AgentModels.Where(x => x.UserID == userId && x.IsDefault).ToListAsync();
            }

            if (entities.Count == 0)
            {
                throw new KeyNotFoundException("Default Agent model not found.");
            }

            // More than one row can be returned, since AddAgentModel and UpdateAgentModel set the
            // flags without clearing them on other rows.
            return entities.Select(entity => new AgentModelSettingsExt
            {
                Id = entity.AgentModelId,
                Name = entity.Name,
                IsDefault = entity.IsDefault,
                IsReasoning = entity.IsReasoning,
                ReasoningLevel = (AgentModelReasoningLevel)entity.ReasoningLevel,
                Provider = (AgentModelProvider)entity.Provider,
                IsDefaultEmbedding = entity.IsDefaultEmbedding,
                Type = (AgentModelType)entity.Type,
                AgentModelEndpoints = DeserializeEndpoints(entity.AgentModelEndpointsData),
                Description = entity.Description,
            }).ToList();
        }

        public async Task UpdateAgentModel(int userId, AgentModelSettingsExt agentModel)
        {
            using var dbContext = _dbContextFactory.Create();
            var entity = await dbContext.AgentModels.FirstOrDefaultAsync(
                x => x.AgentModelId == agentModel.Id && x.UserID == userId);
            if (entity == null)
            {
                throw new KeyNotFoundException("Agent model not found.");
            }

            // Must run before the endpoint column is overwritten, because it reads the keys
            // currently stored.
            ResolveEndpointKeyMasks(agentModel,
                string.IsNullOrEmpty(entity.AgentModelEndpointsData)
                    ? null
                    : DeserializeEndpoints(entity.AgentModelEndpointsData, forKeep: true));

            entity.Name = agentModel.Name;
            entity.IsReasoning = agentModel.IsReasoning;
            // A null reasoning level is stored as 0.
            entity.ReasoningLevel = (int)agentModel.ReasoningLevel.GetValueOrDefault();
            entity.Provider = (int)agentModel.Provider;
            entity.IsDefaultEmbedding = agentModel.IsDefaultEmbedding;
            entity.Type = (int)agentModel.Type;
            entity.IsDefault = agentModel.IsDefault;
            entity.AgentModelEndpointsData = SerializeEndpoints(agentModel.AgentModelEndpoints);
            entity.Description = agentModel.Description;

            // The entity is tracked from the lookup, so the property changes above are what gets
            // saved.
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Masked API-key values originate from GET responses. Never copy a placeholder into storage: either
        /// keep the existing key of the matching stored endpoint or clear the key.
        /// </summary>
        private static void ResolveEndpointKeyMasks(AgentModelSettingsExt agentModel, AgentModelEndpoint[] stored)
        {
            // Nothing to resolve; SerializeEndpoints then stores a null column.
            if (agentModel.AgentModelEndpoints == null)
            {
                return;
            }

            stored = stored ?? global::System.Array.Empty<AgentModelEndpoint>();
            foreach (var endpoint in agentModel.AgentModelEndpoints)
            {
                // A key counts as genuine when it is not a mask and either the flag is off or a
                // key was supplied, including an empty key with the flag off, which clears it;
                // masks and flagged empty keys fall through to the lookup.
                if ((!endpoint.UseExistingApiKey || !string.IsNullOrEmpty(endpoint.ApiKey)) &&
                    !TalleRex.EnterpriseServer.Base.Common.SecretMask.IsMask(endpoint.ApiKey))
                {
                    // A genuine value (new key, or a legitimately empty key) means "set this key explicitly".
                    endpoint.UseExistingApiKey = false;
                    continue;
                }

                // ID match comes first; with repeated IDs the first stored entry wins.
                var existing = stored.FirstOrDefault(s => s.Id == endpoint.Id);
                if (existing == null)
                {
                    // Match by URL and deployment name only when exactly one stored endpoint fits;
                    // never guess from array positions.
                    var matches = stored.Where(s =>
                        string.Equals(s.ApiUrl, endpoint.ApiUrl, global::System.StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(s.DeployemntName, endpoint.DeployemntName, global::System.StringComparison.OrdinalIgnoreCase)).ToArray();
                    // Example: stored [{Id 1, url U, name D}], incoming {Id 5, url u, name d} with
                    // a mask: no ID match, one case-insensitive URL and name match, so entry 1 is
                    // used.
                    existing = matches.Length == 1 ? matches[0] : null;
                }

                // The URL must still match, so an endpoint matched by ID but pointed at a new URL
                // gets an empty key rather than the old one.
                var sameEndpoint = existing != null && string.Equals(existing.ApiUrl, endpoint.ApiUrl, global::System.StringComparison.OrdinalIgnoreCase);
                if (sameEndpoint && existing.ApiKey == null)
                {
                    // Thrown before anything is saved, so the stored row stays unchanged.
                    throw new global::System.InvalidOperationException("The stored API key cannot be decrypted. Enter the API key again to replace it.");
                }

                // Without a matching stored endpoint the key resolves to empty instead of keeping
                // the mask.
                endpoint.ApiKey = sameEndpoint ? (existing.ApiKey ?? string.Empty) : string.Empty;
                endpoint.UseExistingApiKey = false;
            }
        }

        public async Task SetAgentModelAsDefault(int userId, AgentModelSettings agentModel)
        {
            using var dbContext = _dbContextFactory.Create();
            // All of the user's rows are loaded so the flag can be cleared across them in one
            // save.
            var entities = await dbContext.AgentModels.Where(x => x.UserID == userId).ToListAsync();
            if (!entities.Any())
            {
                throw new KeyNotFoundException("No agent models found for this user.");
            }

            // Which flag to move depends on the Type in the request, not the stored row's type.
            bool isEmbedding = agentModel.Type == AgentModelType.Embedding;

            foreach (var entity in entities)
            {
                if (isEmbedding)
                {
                    entity.IsDefaultEmbedding = false;
                }
                else
                {
                    entity.IsDefault = false;
                }
            }

            var targetEntity = entities.FirstOrDefault(x => x.AgentModelId == agentModel.Id);
            if (targetEntity == null)
            {
                // Thrown before SaveChangesAsync, so the flags cleared above are not persisted.
                throw new KeyNotFoundException("Agent model to set as default not found.");
            }

            if (isEmbedding)
            {
                targetEntity.IsDefaultEmbedding = true;
            }
            else
            {
                targetEntity.IsDefault = true;
            }

            // Clearing and setting are saved together, leaving exactly one row of this user with
            // the chosen flag.
            await dbContext.SaveChangesAsync();
        }
    }
}
