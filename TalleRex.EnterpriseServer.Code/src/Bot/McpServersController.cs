/*
 * Stores and reads MCP server settings for users and organizations through Entity Framework,
 * translating between the McpServerPolicyItem model and two entity tables. Each public method
 * opens its own context from the factory and disposes it before returning. Writes go through
 * ApplyToEntity or ApplyToOrgEntity, which turn list fields into CSV or JSON text and choose the
 * stored API key through ResolveSecretForWrite. Reads go through ToModel or ToOrgModel, which
 * parse those fields back and decrypt the key only when includeSecret is true.
 * GetEffectiveMcpServers merges the base list read for user ID 1 with one organization's rows, and
 * organization rows replace base entries that share their Id.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Bot.Policy;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Bot;

public class McpServersController : IMcpServersController
{
    /// <summary>
    /// Source of a fresh database context for every call, so no tracked entities carry over between
    /// methods.
    /// </summary>
    private readonly IDbContextFactory _dbContextFactory;
    /// <summary>
    /// Passed to CryptoUtils to encrypt API keys on write and decrypt them on read.
    /// </summary>
    private readonly ICryptoController _cryptoController;

    public McpServersController(IDbContextFactory dbContextFactory, ICryptoController cryptoController)
    {
        _dbContextFactory = dbContextFactory;
        _cryptoController = cryptoController;
    }

    /// <summary>
    /// The Id on the incoming model is ignored here. The database assigns the new key on
    /// SaveChangesAsync, and the same model object is then updated with it and returned.
    /// </summary>
    public async Task<McpServerPolicyItem> AddMcpServer(int userId, McpServerPolicyItem server)
    {
        using var dbContext = _dbContextFactory.Create();

        var entity = new McpServersEntity { UserID = userId };
        // The entity is new, so its Url is null. A key is preserved from it only when the incoming
        // Endpoint is also null or empty, and even then the new entity holds no stored key.
        ApplyToEntity(server, entity);
        await dbContext.McpServers.AddAsync(entity);
        await dbContext.SaveChangesAsync();
        server.Id = entity.McpServerId;
        return server;
    }

    public async Task UpdateMcpServer(int userId, McpServerPolicyItem server)
    {
        using var dbContext = _dbContextFactory.Create();

        // Matching on both the row Id and userId means a row owned by another user is reported as
        // not found rather than changed.
        var existing = await dbContext.McpServers.FirstOrDefaultAsync(x => x.McpServerId == server.Id && x.UserID == userId);
        if (existing == null) throw new KeyNotFoundException("MCP server not found.");
        ApplyToEntity(server, existing);
        // The entity was loaded with tracking, so SaveChangesAsync writes whatever ApplyToEntity
        // changed on it.
        await dbContext.SaveChangesAsync();
    }

    public async Task DeleteMcpServer(int userId, int mcpServerId)
    {
        using var dbContext = _dbContextFactory.Create();

        // The same owner check as the update path applies, so a missing row and another user's row
        // give the same KeyNotFoundException.
        var existing = await dbContext.McpServers.FirstOrDefaultAsync(x => x.McpServerId == mcpServerId && x.UserID == userId);
        if (existing == null) throw new KeyNotFoundException("MCP server not found.");
        dbContext.McpServers.Remove(existing);
        await dbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Although the return type is nullable, a missing row or a row owned by another user throws
    /// KeyNotFoundException instead of returning null.
    /// </summary>
    public async Task<McpServerPolicyItem?> GetMcpServer(int userId, int mcpServerId, bool includeSecret = false)
    {
        using var dbContext = _dbContextFactory.Create();

        // AsNoTracking is used because the entity is only converted to a model and never saved.
        var entity = await dbContext.McpServers.AsNoTracking().FirstOrDefaultAsync(x => x.McpServerId == mcpServerId && x.UserID == userId);
        if (entity == null) throw new KeyNotFoundException("MCP server not found.");
        return ToModel(entity, includeSecret);
    }

    public async Task<List<McpServerPolicyItem>> GetMcpServers(int userId, bool includeSecret = false)
    {
        using var dbContext = _dbContextFactory.Create();

        var list = await dbContext.McpServers.AsNoTracking().Where(x => x.UserID == userId).ToListAsync();
        // ToModel always returns an object, so the null-forgiving operator only quiets the
        // nullable warning on the element type.
        return list.Select(e => ToModel(e, includeSecret)).ToList()!;
    }

    public async Task<List<McpServerPolicyItem>> GetOrganizationMcpServers(int organizationUserId, bool includeSecret = false)
    {
        using var dbContext = _dbContextFactory.Create();

        var list = await dbContext.OrganizationMcpServers.AsNoTracking()
            .Where(x => x.OrganizationUserID == organizationUserId)
            .ToListAsync();
        // With includeSecret false, every returned item carries an empty ServiceApiKey and exposes
        // only the HasServiceApiKey flag.
        return list.Select(e => ToOrgModel(e, includeSecret)).ToList()!;
    }

    /// <summary>
    /// Replaces an organization's whole server list: every existing row is deleted and one new row
    /// is added per incoming item, all in one SaveChangesAsync call. A null list is treated as
    /// empty, so it removes every row.
    /// </summary>
    public async Task SaveOrganizationMcpServers(int organizationUserId, List<McpServerPolicyItem> servers)
    {
        using var dbContext = _dbContextFactory.Create();

        // Look up each server's previously stored encrypted key BEFORE deleting,
        // since 'Apply secret masking' sends masked strings that the controller
        // translates back to the stored value.
        var existing = await dbContext.OrganizationMcpServers
            .Where(x => x.OrganizationUserID == organizationUserId)
            .ToListAsync();

        // Finds the encrypted key to carry over for an incoming item. Returns null when no earlier
        // row matches or when the endpoint differs.
        string? LookupStoredKey(McpServerPolicyItem s)
        {
            // Id match wins when the item has a positive Id that exists among the old rows.
            // Otherwise the name is compared case-insensitively. For example, an item with Id 0
            // and name "docs" picks up the old row named "Docs", while an item with Id 7 and no
            // old row 7 also falls back to the name.
            var match = s.Id > 0 && existing.Any(e => e.McpServerId == s.Id)
                ? existing.FirstOrDefault(e => e.McpServerId == s.Id)
                : existing.FirstOrDefault(e => string.Equals(e.Name, s.Name, StringComparison.OrdinalIgnoreCase));
            // Only reuse the stored key if the endpoint is the same. Otherwise
            // we'd attach a secret issued for (say) the managed ITGlue endpoint
            // to a different server the user typed into the override list,
            // silently sending credentials to the wrong place.
            if (match == null || !string.Equals(match.Url ?? string.Empty, s.Endpoint ?? string.Empty, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return match.ServiceApiKey;
        }

        // The old rows were loaded with tracking, which RemoveRange needs in order to mark them
        // deleted. The lookup closure still reads the in-memory list after this call.
        dbContext.OrganizationMcpServers.RemoveRange(existing);

        foreach (var s in servers ?? new List<McpServerPolicyItem>())
        {
            var entity = new OrganizationMcpServersEntity { OrganizationUserID = organizationUserId };
            // The lookup runs before the new entity exists, so it only sees the rows loaded from
            // the database and never the items added in this loop.
            ApplyToOrgEntity(s, entity, LookupStoredKey(s));
            await dbContext.OrganizationMcpServers.AddAsync(entity);
        }
        await dbContext.SaveChangesAsync();
    }

    public async Task<List<McpServerPolicyItem>> GetEffectiveMcpServers(int organizationUserId, bool includeSecret = false)
    {
        // User-level entries are managed persistent base servers; customer rows are
        // per-customer overrides keyed by McpServerId. Customer overrides replace a
        // matching user entry by Id. Customer-only entries (no Id match) are added
        // alongside, which is how per-customer ad-hoc servers are configured.
        var userServers = await GetMcpServers(userId: 1, includeSecret: includeSecret);
        // An organizationUserId of zero or less skips the organization query, and the result is
        // just the base list.
        var customerServers = organizationUserId > 0
            ? await GetOrganizationMcpServers(organizationUserId, includeSecret: includeSecret)
            : new List<McpServerPolicyItem>();

        // ToDictionary throws if two base entries share an Id. Keying by Id lets an organization
        // override swap out the base entry in place.
        var map = userServers.ToDictionary(s => s.Id);
        var additions = new List<McpServerPolicyItem>();

        foreach (var server in customerServers)
        {
            // An organization row with Id 0, or with an Id absent from the base list, cannot
            // override anything and is added as an extra entry. Example: base Ids 3 and 5 with
            // organization rows Id 5 and Id 0 yield base 3, the organization's 5, then the Id 0
            // row.
            if (server.Id > 0 && map.ContainsKey(server.Id))
            {
                map[server.Id] = server;
            }
            else
            {
                additions.Add(server);
            }
        }

        return map.Values.Concat(additions).ToList();
    }

    private void ApplyToEntity(McpServerPolicyItem server, McpServersEntity entity)
    {
        var endpointUnchanged = string.Equals(entity.Url ?? string.Empty, server.Endpoint ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        var preservedEncryptedKey = endpointUnchanged ? entity.ServiceApiKey : null;

        entity.Name = server.Name;
        // Description is cleared on every write because the model supplies no value for it.
        entity.Description = null;
        // A blank or whitespace Transport is stored as "Http", which matches the fallback
        // ToOrgModel uses on read.
        entity.Transport = string.IsNullOrWhiteSpace(server.Transport) ? "Http" : server.Transport;
        entity.Url = server.Endpoint;
        entity.Enabled = server.Enabled;
        entity.PerUserIdentity = server.PerUserIdentity;
        entity.AllReadOnly = server.AllReadOnly;
        // Null or empty lists are stored as null rather than an empty string or "[]". ParseCsv and
        // ParseJsonList map both back to an empty list.
        entity.Agents = server.Agents is { Count: > 0 } ? string.Join(",", server.Agents) : null;
        entity.AllowedTools = server.AllowedTools is { Count: > 0 } ? JsonConvert.SerializeObject(server.AllowedTools) : null;
        entity.ReadOnlyTools = server.ReadOnlyTools is { Count: > 0 } ? JsonConvert.SerializeObject(server.ReadOnlyTools) : null;
        // This can throw ArgumentException when the actions fail validation, which aborts the save
        // before any change is written.
        entity.IndicatorOnlyActions = SerializeIndicatorOnlyActions(server.IndicatorOnlyActions);
        entity.ServiceApiKey = ResolveSecretForWrite(server, preservedEncryptedKey);
    }

    /// <summary>
    /// Unlike ApplyToEntity, this method does not compare URLs itself. The caller passes a key
    /// already filtered by endpoint through LookupStoredKey, or null.
    /// </summary>
    private void ApplyToOrgEntity(McpServerPolicyItem server, OrganizationMcpServersEntity entity, string? storedEncryptedKey = null)
    {
        // Per-customer 'Existing' servers (server.Id > 0) are intentional
        // overrides of the user-level entry with the same Id. New rows the user
        // adds in the admin form have Id == 0 and stay standalone, so the
        // service won't try to attach them to a user row that doesn't exist.
        entity.McpServerId = server.Id > 0 ? server.Id : null;
        entity.Name = server.Name;
        entity.Transport = string.IsNullOrWhiteSpace(server.Transport) ? "Http" : server.Transport;
        entity.Url = server.Endpoint;
        entity.Enabled = server.Enabled;
        entity.PerUserIdentity = server.PerUserIdentity;
        entity.AllReadOnly = server.AllReadOnly;
        entity.Agents = server.Agents is { Count: > 0 } ? string.Join(",", server.Agents) : null;
        entity.AllowedTools = server.AllowedTools is { Count: > 0 } ? JsonConvert.SerializeObject(server.AllowedTools) : null;
        entity.ReadOnlyTools = server.ReadOnlyTools is { Count: > 0 } ? JsonConvert.SerializeObject(server.ReadOnlyTools) : null;
        entity.IndicatorOnlyActions = SerializeIndicatorOnlyActions(server.IndicatorOnlyActions);
        entity.ServiceApiKey = ResolveSecretForWrite(server, storedEncryptedKey);
    }

    /// <summary>
    /// HasServiceApiKey and UseExistingServiceApiKey are both true when a key is stored. A model
    /// that makes the round trip with its key left empty therefore keeps the stored key on the next
    /// write.
    /// </summary>
    private McpServerPolicyItem? ToModel(McpServersEntity entity, bool includeSecret = false)
    {
        return new McpServerPolicyItem
        {
            Id = entity.McpServerId,
            Name = entity.Name,
            Transport = entity.Transport,
            Endpoint = entity.Url,
            Enabled = entity.Enabled,
            PerUserIdentity = entity.PerUserIdentity,
            AllReadOnly = entity.AllReadOnly,
            ServiceApiKey = includeSecret ? DecryptSecret(entity.ServiceApiKey) : string.Empty,
            HasServiceApiKey = !string.IsNullOrWhiteSpace(entity.ServiceApiKey),
            UseExistingServiceApiKey = !string.IsNullOrWhiteSpace(entity.ServiceApiKey),
            Agents = ParseCsv(entity.Agents),
            AllowedTools = ParseJsonList(entity.AllowedTools),
            ReadOnlyTools = ParseJsonList(entity.ReadOnlyTools),
            IndicatorOnlyActions = ParseIndicatorOnlyActions(entity.IndicatorOnlyActions)
        };
    }

    /// <summary>
    /// The organization entity allows null in several columns, so each one is given a default: an
    /// empty string, "Http" or false.
    /// </summary>
    private McpServerPolicyItem? ToOrgModel(OrganizationMcpServersEntity entity, bool includeSecret = false)
    {
        return new McpServerPolicyItem
        {
            // Surface the underlying user-level Id so the UI can round-trip it
            // back and we can detect Existing-style overrides on save.
            Id = entity.McpServerId ?? 0,
            Name = entity.Name ?? string.Empty,
            Transport = entity.Transport ?? "Http",
            Endpoint = entity.Url ?? string.Empty,
            Enabled = entity.Enabled,
            PerUserIdentity = entity.PerUserIdentity ?? false,
            AllReadOnly = entity.AllReadOnly ?? false,
            ServiceApiKey = includeSecret ? DecryptSecret(entity.ServiceApiKey) : string.Empty,
            HasServiceApiKey = !string.IsNullOrWhiteSpace(entity.ServiceApiKey),
            UseExistingServiceApiKey = !string.IsNullOrWhiteSpace(entity.ServiceApiKey),
            Agents = ParseCsv(entity.Agents),
            AllowedTools = ParseJsonList(entity.AllowedTools),
            ReadOnlyTools = ParseJsonList(entity.ReadOnlyTools),
            IndicatorOnlyActions = ParseIndicatorOnlyActions(entity.IndicatorOnlyActions)
        };
    }

    /// <summary>
    /// A blank value encrypts to an empty string, which is how a key gets cleared.
    /// </summary>
    private string EncryptSecret(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        return CryptoUtils.Encrypt(value, _cryptoController);
    }

    /// <summary>
    /// Example: UseExistingServiceApiKey true with an empty key keeps the stored value, a masked
    /// string keeps it too, and "abc" is encrypted fresh. An empty key with the flag false falls
    /// through to EncryptSecret and becomes an empty string.
    /// </summary>
    private string ResolveSecretForWrite(McpServerPolicyItem server, string? storedEncryptedKey)
    {
        // Masked or no-change: keep whatever was already stored for this row.
        // Fresh value: encrypt and save. Empty + flag false: blank the field.
        if (server.UseExistingServiceApiKey && string.IsNullOrWhiteSpace(server.ServiceApiKey))
        {
            return storedEncryptedKey ?? string.Empty;
        }

        if (SecretMask.IsMask(server.ServiceApiKey))
        {
            return storedEncryptedKey ?? string.Empty;
        }

        // Any value that is neither blank-with-flag nor a mask is treated as a new plain-text key.
        return EncryptSecret(server.ServiceApiKey);
    }

    /// <summary>
    /// A blank stored value decrypts to an empty string without calling CryptoUtils.
    /// </summary>
    private string DecryptSecret(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        try
        {
            return CryptoUtils.Decrypt(value, _cryptoController);
        }
        catch
        {
            // When decryption throws, the stored string is returned unchanged instead of failing
            // the read.
            return value;
        }
    }

    /// <summary>
    /// Shared by both entity types. A null list means use defaults; any other list, including an
    /// empty one, is normalized and validated before being stored as JSON.
    /// </summary>
    internal static string? SerializeIndicatorOnlyActions(List<string>? actions)
    {
        if (actions == null)
        {
            // null = "use defaults" on every read; persisting null is the right
            // way to represent that without freezing today's defaults into the DB.
            return null;
        }

        var normalized = McpIndicatorOnlyActions.Normalize(actions);
        var error = McpIndicatorOnlyActions.Validate(normalized);
        if (error != null)
        {
            // The validator's message becomes the exception text, so callers can show it to the
            // user.
            throw new ArgumentException(error);
        }

        return JsonConvert.SerializeObject(normalized);
    }

    /// <summary>
    /// A blank column, or JSON that deserializes to null such as the literal null, yields the
    /// current defaults. A stored list is normalized again on every read.
    /// </summary>
    internal static List<string> ParseIndicatorOnlyActions(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return McpIndicatorOnlyActions.Defaults();
        }

        try
        {
            // Only JsonException is caught here; any other exception from Normalize still
            // propagates.
            var deserialized = JsonConvert.DeserializeObject<List<string>>(json);
            return deserialized == null
                ? McpIndicatorOnlyActions.Defaults()
                : McpIndicatorOnlyActions.Normalize(deserialized);
        }
        catch (JsonException)
        {
            // Corrupt or older row — fall back to safe defaults rather than blowing up
            // when the admin opens the form.
            return McpIndicatorOnlyActions.Defaults();
        }
    }

    /// <summary>
    /// Splits the comma-joined Agents column. Whitespace is trimmed and empty pieces are dropped,
    /// so " a, ,b" becomes ["a", "b"].
    /// </summary>
    private static List<string> ParseCsv(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return new List<string>();
        }

        return value.Split(',').Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
    }

    /// <summary>
    /// Every exception from deserialization is swallowed, so a malformed column reads as an empty
    /// list rather than failing the whole conversion.
    /// </summary>
    private static List<string> ParseJsonList(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return new List<string>();
        }

        try
        {
            return JsonConvert.DeserializeObject<List<string>>(json) ?? new List<string>();
        }
        catch
        {
            return new List<string>();
        }
    }
}
