/*
 * Converts SDK console responses into provider types through overloaded Get extension methods.
 * List responses call Get on each element, so an endpoints page maps through the Endpoint
 * overload, a policies response through the GSMSitePolicy overload and a groups response through
 * the Group overload. Scalar fields are copied unchanged; only an endpoint's FirstSeen is turned
 * into a string.
 */
using Belnetia.UnityAPI.SDK.Client.Console.Model;

using System.Linq;
namespace TalleRex.Providers.Belnetia
{
    /// <summary>
    /// Extension methods that map Belnetia Unity SDK console models onto the provider's own types,
    /// field by field.
    /// </summary>
    internal static class ConvertCentre
    {
        public static Agent Get(this Endpoint endpoint)
        {
            // A null endpoint yields an empty Agent rather than null, so this overload never
            // returns null.
            if (endpoint == null) return new Agent();

            // FirstSeen becomes an empty string when null and otherwise its ToString() text, so
            // its format follows the SDK type; every other field is copied unchanged.
            Agent agent = new Agent()
            {
                ADDomain = endpoint.ADDomain,
                ADOU = endpoint.ADOU,
                AgentLanguage = endpoint.AgentLanguage,
                AgentVersion = endpoint.AgentVersion,
                CurrentUser = endpoint.CurrentUser,
                Deactivated = endpoint.Deactivated,
                EndpointId = endpoint.EndpointId,
                Expired = endpoint.Expired,
                FirstSeen = endpoint.FirstSeen == null ? string.Empty : endpoint.FirstSeen.ToString(),
                FriendlyPCName = endpoint.FriendlyPCName,
                GroupId = endpoint.GroupId,
                GroupName = endpoint.GroupName,
                HostName = endpoint.HostName,
                InfectedNow = endpoint.InfectedNow,
                InternalIP = endpoint.InternalIP,
                LastChangesUserId = endpoint.LastChangesUserId,
                LastInfected = endpoint.LastInfected,
                LastPublicIP = endpoint.LastPublicIP,
                LastScanSeq = endpoint.LastScanSeq,
                LastSeen = endpoint.LastSeen,
                LicenseKey = endpoint.LicenseKey,
                Mac = endpoint.Mac,
                MACAddress = endpoint.MACAddress,
                MachineId = endpoint.MachineId,
                MaxUsers = endpoint.MaxUsers,
                ModifiedDate = endpoint.ModifiedDate,
                NumUsers = endpoint.NumUsers,
                PolicyId = endpoint.PolicyId,
                PolicyName = endpoint.PolicyName,
                Seq = endpoint.Seq,
                VM = endpoint.VM,
                WindowsFullOS = endpoint.WindowsFullOS,
                Workgroup = endpoint.Workgroup
            };

            return agent;
        }
        public static AgentsList Get(this GetGSMSiteEndpointsResponse endpoints)
        {
            // Because the Endpoint overload never returns null, the Where filter removes nothing:
            // a page of 3 endpoints with one null entry still yields 3 agents, one of them empty.
            // A null Endpoints collection makes Select throw.
            return new AgentsList()
            {
                Agents = endpoints.Endpoints.Select(e => e.Get()).Where(e => e != null).ToArray(),
                PageNr = endpoints.PageNr,
                PageSize = endpoints.PageSize,
                TotalAvailable = endpoints.TotalAvailable
            };
        }
        public static SitePoliciesList Get(this GetGSMSitePoliciesResponse policies)
        {
            // Policies map one to one, in order, through the GSMSitePolicy overload; that overload
            // has no null check, so a null entry in Policies throws NullReferenceException.
            SitePoliciesList list = new SitePoliciesList()
            {
                Deleted = policies.Deleted,
                TotalCount = policies.TotalCount,
                Policies = policies.Policies.Select(p => p.Get()).ToArray()
            };

            return list;
        }
        public static SitePolicy Get(this GSMSitePolicy policy)
        {
            SitePolicy sitePolicy = new SitePolicy()
            {
                Deleted = policy.Deleted,
                Canned = policy.Canned,
                DateCreated = policy.DateCreated,
                DefaultSetting = policy.DefaultSetting,
                GlobalPolicy = policy.GlobalPolicy,
                LivePolicy = policy.LivePolicy,
                PendingPolicy = policy.PendingPolicy,
                PolicyDescription = policy.PolicyDescription,
                PolicyId = policy.PolicyId,
                PolicyName = policy.PolicyName,
                PolicyType = policy.PolicyType
            };

            return sitePolicy;
        }
        public static SiteGroupsList Get(this GetGSMSiteGroupsResponse groups)
        {
            // Groups map one to one, in order, through the Group overload; as with policies, a
            // null group entry or a null Groups collection throws.
            SiteGroupsList list = new SiteGroupsList()
            {
                TotalCount = groups.TotalCount,
                Groups = groups.Groups.Select(g => g.Get()).ToArray()
            };

            return list;
        }
        public static SiteGroup Get(this Group group)
        {
            SiteGroup siteGroup = new SiteGroup()
            {
                Endpoints = group.Endpoints,
                GroupCode = group.GroupCode,
                GroupDescription = group.GroupDescription,
                GroupId = group.GroupId,
                GroupName = group.GroupName,
                GroupPolicyId = group.GroupPolicyId,
                GroupPolicyName = group.GroupPolicyName,
            };

            return siteGroup;
        }
    }
}
