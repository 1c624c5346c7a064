/*
 * Holds one risky user record: its Guid id, deletion and processing flags, risk level, state and
 * detail as parsed enum values, the user's names, and optionally the full JSON string.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    //riskyUser, https://docs.microsoft.com/en-us/graph/api/resources/riskyuser?view=graph-rest-beta
    public class RiskyUserModel
    {
        public Guid Id { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsProcessing { get; set; }

        public EnumParsedValueModel<RiskyUserRiskLevelEnum> RiskLevel { get; set; }

        public EnumParsedValueModel<RiskyUserRiskStateEnum> RiskState  { get; set; }

        public EnumParsedValueModel<RiskyUserRiskDetailEnum> RiskDetail  { get; set; }

        /// <summary>
        /// Non-nullable, so an absent timestamp reads as DateTime.MinValue.
        /// </summary>
        public DateTime RiskLastUpdatedDateTime { get; set; }

        public string UserDisplayName { get; set; } = null;

        public string UserPrincipalName { get; set; } = null;
        //Full Json string
        public string FullJson { get; set; } = null;
    }
}
