/*
 * Converts REST models for teams, sites, groups and users into one common object holding a type
 * tag, an id and a display name. Every method returns null for null input and chooses the name
 * from fallback fields.
 */
using TalleRex.Desktop.Agent.VeeamO365.Model;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;

namespace TalleRex.Desktop.Agent.Common.Service.Services;

public static class VeeamO365Mapper
{
    public static VeeamO365Object GetTeamObject(RESTTeam x)
    {
        if (x == null) return null;
        return new VeeamO365Object
        {
            Type = VeeamO365ObjectType.Team,
            VeeamId = x.Id?.ToString(),
            Name = x.DisplayName ?? x.Mail ?? x.Description
        };
    }

    public static VeeamO365Object GetSiteObject(RESTJobSite x)
    {
        if (x == null) return null;
        return new VeeamO365Object
        {
            Type = VeeamO365ObjectType.Site,
            VeeamId = x.Id,
            Name = x.Name ?? x.Title
        };
    }

    /// <summary>
    /// Maps the same way as the job-site overload above.
    /// </summary>
    public static VeeamO365Object GetSiteObject(RESTSite x)
    {
        if (x == null) return null;
        return new VeeamO365Object
        {
            Type = VeeamO365ObjectType.Site,
            VeeamId = x.Id,
            Name = x.Name ?? x.Title
        };
    }

    public static VeeamO365Object GetGroupObject(RESTGroup x)
    {
        if (x == null) return null;
        return new VeeamO365Object
        {
            Type = VeeamO365ObjectType.Group,
            VeeamId = x.Id,
            Name = string.IsNullOrWhiteSpace(x.Name) ? x.DisplayName : x.Name
        };
    }

    public static VeeamO365Object GetUserObject(RESTUser x)
    {
        if (x == null) return null;
        return new VeeamO365Object
        {
            Type = VeeamO365ObjectType.User,
            VeeamId = x.Id,
            Name = x.Name ?? x.DisplayName
        };
    }
}
