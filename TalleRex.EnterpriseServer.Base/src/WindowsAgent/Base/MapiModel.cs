/*
 * Plain data holders: a settings class recording which Exchange accounts exist and the server
 * names involved, plus enums for profile kinds and cache durations.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class MapiModel
    {
        public bool IsExchangeOnPremiseAccountExist { get; set; }
        public string ServerName { get; set; }
        public string AutodiscoverRedirectServerFqdn { get; set; }
        public bool IsExchangeOnlineAccountExist { get; set; }
    }
    public enum MapiProfiles
    {
        OnPremise,
        O365
    }
    /// <summary>
    /// Default comes first, then None, then periods that grow steadily from three days to two
    /// years, ending with All.
    /// </summary>
    public enum MapiExchangeCache
    {
        Default,
        None,
        ThreeDays,
        OneWeek,
        TwoWeeks,
        OneMonth,
        ThreeMonths,
        SixMonths,
        OneYear,
        TwoYears,
        All
    }
}
