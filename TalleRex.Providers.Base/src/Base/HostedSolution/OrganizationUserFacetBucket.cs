using System;

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>One value of a user facet and how many users hold it (UserSearchEngine.Buckets).</summary>
    [Serializable]
    public class OrganizationUserFacetBucket
    {
        public string Value { get; set; }
        public int Count { get; set; }
    }
}
