using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Users;

/// <summary>
/// Notification groups (NotificationGroups rows), the chat beacon scripts, the global Exchange Online security policy,
/// protected mail templates and the active-user peer form roles.
/// </summary>
public partial class UserController
{
    // The NotificationGroups columns (Id, Name, Description, UserId): no table holds a group's recipients, so
    // Recipients come back empty and are not stored.
    public async Task<PagedData<NotificationGroupInfo>> GetNotificationGroups(int userId, string filterValue, string orderBy, int pageSize,
        int pageIndex)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        IQueryable<NotificationGroupsEntity> query = db.NotificationGroups.AsNoTracking().Where(g => g.UserId == userId);
        if (!string.IsNullOrWhiteSpace(filterValue))
        {
            query = query.Where(g => g.Name.Contains(filterValue) || g.Description.Contains(filterValue));
        }

        // "Column" or "Column DESC", as the paged procedures take it; the name is the default.
        string[] order = (orderBy ?? string.Empty).Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        bool descending = order.Length > 1 && order[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
        string column = order.Length > 0 ? order[0] : nameof(NotificationGroupInfo.Name);
        query = column.Equals(nameof(NotificationGroupInfo.Description), StringComparison.OrdinalIgnoreCase)
            ? descending ? query.OrderByDescending(g => g.Description) : query.OrderBy(g => g.Description)
            : column.Equals(nameof(NotificationGroupInfo.Id), StringComparison.OrdinalIgnoreCase)
                ? descending ? query.OrderByDescending(g => g.Id) : query.OrderBy(g => g.Id)
                : descending ? query.OrderByDescending(g => g.Name) : query.OrderBy(g => g.Name);

        int total = await query.CountAsync();
        if (pageSize > 0)
        {
            query = query.Skip(Math.Max(pageIndex, 0) * pageSize).Take(pageSize);
        }

        List<NotificationGroupsEntity> rows = await query.ToListAsync();
        return new PagedData<NotificationGroupInfo>
        {
            Total = total,
            Data = rows.Select(ToNotificationGroupInfo).ToArray(),
            Page = pageIndex,
            PageSize = pageSize
        };
    }

    // The NotificationGroups columns; the recipients have no table and are not kept.
    public async Task<int> AddNotificationGroup(NotificationGroupInfo group)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        var entity = new NotificationGroupsEntity { Name = group.Name, Description = group.Description, UserId = group.UserId };
        db.NotificationGroups.Add(entity);
        await db.SaveChangesAsync();
        return entity.Id;
    }

    // The NotificationGroups columns; the recipients have no table and are not kept.
    public async Task UpdateNotificationGroup(NotificationGroupInfo group)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        NotificationGroupsEntity entity = await db.NotificationGroups.FirstOrDefaultAsync(g => g.Id == group.Id);
        if (entity == null)
            return;

        entity.Name = group.Name;
        entity.Description = group.Description;
        entity.UserId = group.UserId;
        await db.SaveChangesAsync();
    }

    // The group's schedule and device links go with it (ON DELETE CASCADE, Migration4468/4478).
    public async Task DeleteNotificationGroup(int groupId)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        NotificationGroupsEntity entity = await db.NotificationGroups.FirstOrDefaultAsync(g => g.Id == groupId);
        if (entity == null)
            return;

        db.NotificationGroups.Remove(entity);
        await db.SaveChangesAsync();
    }

    // The NotificationGroups columns; Recipients come back empty (no table holds them).
    public async Task<NotificationGroupInfo> GetNotificationGroup(int groupId)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        NotificationGroupsEntity entity = await db.NotificationGroups.AsNoTracking().FirstOrDefaultAsync(g => g.Id == groupId);
        return entity == null ? null : ToNotificationGroupInfo(entity);
    }

    /// <summary>
    /// Group id to owner user id, for the groups that exist (SecurityContext.HasAccessToNotificationGroups).
    /// </summary>
    public async Task<Dictionary<int, int>> GetNotificationGroupOwners(int[] groupIds)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        return await db.NotificationGroups.AsNoTracking()
            .Where(g => groupIds.Contains(g.Id))
            .ToDictionaryAsync(g => g.Id, g => g.UserId);
    }

    private static NotificationGroupInfo ToNotificationGroupInfo(NotificationGroupsEntity entity)
    {
        return new NotificationGroupInfo
        {
            Id = entity.Id,
            Name = entity.Name,
            Description = entity.Description,
            UserId = entity.UserId,
            Recipients = Array.Empty<NotificationGroupUserInfo>()
        };
    }

    // From the ChatBeaconPolicy keys (TalleRex.EnterpriseServer.Base UserSettings): the stored script tag, the skipprechat/skippostchat URL
    // parameters on its src, and the site variables set in a script block before it. Empty when chat is off.
    public string GenerateChatBeaconIntegrationScript(UserInfo userInfo)
    {
        if (userInfo == null)
            return string.Empty;

        UserSettings policy = GetUserSettingsBehalfOfUser(userInfo.UserId, UserSettings.CHAT_BEACON_POLICY);
        string account = userInfo.IsPeer ? GetUserInternally(userInfo.OwnerId)?.Username : userInfo.Username;
        var values = new Dictionary<string, string>
        {
            [UserSettings.CHAT_BEACON_POLICY_SITE_VARIABLE_USERNAME] = userInfo.Username,
            [UserSettings.CHAT_BEACON_POLICY_SITE_VARIABLE_EMAIL] = userInfo.Email,
            [UserSettings.CHAT_BEACON_POLICY_SITE_VARIABLE_FULL_NAME] = userInfo.GetFullName(),
            [UserSettings.CHAT_BEACON_POLICY_SITE_VARIABLE_PHONE] = userInfo.PrimaryPhone,
            [UserSettings.CHAT_BEACON_POLICY_SITE_VARIABLE_LOGIN_NAME] = userInfo.Username,
            [UserSettings.CHAT_BEACON_POLICY_SITE_VARIABLE_DISPLAY_NAME] = userInfo.GetFullName(),
            [UserSettings.CHAT_BEACON_POLICY_SITE_VARIABLE_ACCOUNT_NAME] = account
        };
        return BuildChatBeaconScript(policy, values);
    }

    // From the ChatBeaconPolicyWebDavPortal keys of the administrator's settings; WebDavLoginUserInfo carries no
    // user data, so no site variables are set.
    public string GenerateChatBeaconIntegrationScriptWebDavPortal(WebDavLoginUserInfo userInfo)
    {
        UserSettings policy = GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.CHAT_BEACON_POLICY_WEB_DAV_PORTAL);
        return BuildChatBeaconScript(policy, new Dictionary<string, string>());
    }

    private static string BuildChatBeaconScript(UserSettings policy, Dictionary<string, string> values)
    {
        string tag = policy?[UserSettings.CHAT_BEACON_POLICY_INTEGRATION_SCRIPT_TAG];
        if (policy == null || !policy.GetBoolOrDefault(UserSettings.CHAT_BEACON_POLICY_CHAT_ENABLED, false) || string.IsNullOrWhiteSpace(tag))
            return string.Empty;

        var parameters = new List<string>();
        if (policy.GetBoolOrDefault(UserSettings.CHAT_BEACON_POLICY_SKIP_PRE_CHAT_SURVEY, false))
            parameters.Add(UserSettings.ChatBeaconPolicy_UrlParam_SkipPreChat + "=true");
        if (policy.GetBoolOrDefault(UserSettings.CHAT_BEACON_POLICY_SKIP_POST_CHAT_SURVEY, false))
            parameters.Add(UserSettings.ChatBeaconPolicy_UrlParam_SkipPostChat + "=true");
        if (parameters.Count > 0)
        {
            tag = Regex.Replace(tag, "src\\s*=\\s*([\"'])(.*?)\\1", m =>
                $"src={m.Groups[1].Value}{m.Groups[2].Value}{(m.Groups[2].Value.Contains('?') ? "&" : "?")}{string.Join("&", parameters)}{m.Groups[1].Value}",
                RegexOptions.IgnoreCase);
        }

        // Each site-variable key names the page variable that carries the user's value.
        var script = new StringBuilder();
        foreach (KeyValuePair<string, string> value in values)
        {
            string variable = policy[value.Key];
            if (!string.IsNullOrWhiteSpace(variable) && Regex.IsMatch(variable, "^[A-Za-z_$][A-Za-z0-9_$]*$"))
                script.Append("var ").Append(variable).Append(" = ").Append(JsonSerializer.Serialize(value.Value ?? string.Empty)).Append(";\n");
        }

        return script.Length == 0 ? tag : "<script type=\"text/javascript\">\n" + script + "</script>\n" + tag;
    }

    /// <summary>
    /// The administrator's GlobalExchangeOnlineSecurityPolicy: each key is the policy's prefix (AntiMalware, AntiPhish,
    /// AntiSpam) and the model's property name; lists are JSON arrays and enums their numbers, as Migration4775 seeds
    /// them. Null when nothing is stored, as GetSecurityCompliancePolicySettingsInternal.
    /// </summary>
    public GlobalExchangeOnlineSecurityPolicySettingsModel GetGlobalExchangeOnlineSecurityPolicyInternal()
    {
        UserSettings s = GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY);
        if (s?.SettingsArray == null || s.SettingsArray.Length == 0)
            return null;

        return new GlobalExchangeOnlineSecurityPolicySettingsModel
        {
            SafeLinksDoNotRewriteUrls = ParsePolicyList(s[UserSettings.GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_SAFE_LINKS_DO_NOT_REWRITE_URLS])?.ToList()
                                        ?? new List<string>(),
            AntiMalwarePolicy = ReadPolicy<Microsoft365SecurityAntiMalwarePolicy>(s, "AntiMalware"),
            AntiPhishPolicy = ReadPolicy<Microsoft365SecurityAntiPhishPolicy>(s, "AntiPhish"),
            AntiSpamPolicy = ReadPolicy<Microsoft365SecurityAntiSpamPolicy>(s, "AntiSpam")
        };
    }

    private static T ReadPolicy<T>(UserSettings s, string prefix) where T : new()
    {
        var policy = new T();
        foreach (PropertyInfo property in typeof(T).GetProperties().Where(p => p.CanWrite))
        {
            string text = s[prefix + property.Name];
            if (string.IsNullOrEmpty(text))
                continue;

            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object value = null;
            if (type == typeof(string))
                value = text;
            else if (type == typeof(string[]))
                value = ParsePolicyList(text);
            else if (type == typeof(bool) && bool.TryParse(text, out bool flag))
                value = flag;
            else if (type == typeof(int) && int.TryParse(text, out int number))
                value = number;
            else if (type.IsEnum && Enum.TryParse(type, text, true, out object member))
                value = member;

            if (value != null)
                property.SetValue(policy, value);
        }

        return policy;
    }

    // A JSON array as Migration4775 stores it; a plain text value is taken as one entry per line.
    private static string[] ParsePolicyList(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;

        return text.TrimStart().StartsWith("[")
            ? JsonSerializer.Deserialize<string[]>(text)
            : text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    // By the template's stored EnableReseller switch (SetMailTemplate): for an account below the administrator,
    // a template its owner keeps a copy of without letting the levels below use it cannot be edited.
    public List<string> GetProtectedMailTemplates(int userId, List<string> names)
    {
        UserInfoInternal user = GetUser(userId);
        if (user == null || names == null || user.Role == UserRole.Administrator)
            return new List<string>();

        return names.Where(name =>
        {
            UserSettings owned = user.OwnerId > 0 ? GetUserSettings(user.OwnerId, name) : null;
            return owned?["HtmlBody"] != null && !GetMailTemplate(user.OwnerId, name).ResellerEnable;
        }).ToList();
    }

    // GetPeerRolesForPeerForm and GetPeerRolesForViewList: the account's roles and the system roles the
    // caller may see; the organization item (checked by the caller) does not narrow the list.
    public List<PeerRoleTiny> GetPeerRolesForActiveUserPeerForm(int userId, int orgItemId = 0)
    {
        List<PeerRoleTiny> roles = GetPeerRolesForPeerForm(userId);
        HashSet<int> listed = roles.Select(r => r.Id).ToHashSet();
        roles.AddRange(GetSystemPeerRoles().Where(r => !listed.Contains(r.Id)));
        return roles;
    }
}
