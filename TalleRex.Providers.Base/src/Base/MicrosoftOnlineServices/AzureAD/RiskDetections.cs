/*
 * Carries one risk detection as plain data: identifiers, risk classification values each wrapped
 * in EnumParsedValueModel, the affected user, timestamps and an optional location.
 * RiskDetectionLocation is a nested value held by RiskDetection.Location. Neither class has any
 * behaviour, so whatever fills them decides which fields are set.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class RiskDetection
    {
        public string Id { get; set; }
        public string RequestId { get; set; } = null;
        public string CorrelationId { get; set; } = null;
        public EnumParsedValueModel<RiskDetectionRiskEventTypeEnum> RiskEventType { get; set; }
        public EnumParsedValueModel<RiskyUserRiskStateEnum> RiskState { get; set; }
        public EnumParsedValueModel<RiskyUserRiskLevelEnum> RiskLevel { get; set; }
        public EnumParsedValueModel<RiskyUserRiskDetailEnum> RiskDetail { get; set; }
        public string Source { get; set; }
        public EnumParsedValueModel<RiskDetectionTimingTypeEnum> DetectionTimingType { get; set; }
        public EnumParsedValueModel<RiskDetectionActivityEnum> Activity { get; set; }
        public EnumParsedValueModel<RiskDetectionTokenIssuerTypeEnum> TokenIssuerType { get; set; }
        public string IpAddress { get; set; } = null;
        /// <summary>
        /// ActivityDateTime and DetectedDateTime are non-nullable, so an unset value reads as
        /// DateTime.MinValue rather than null; only LastUpdatedDateTime can be absent.
        /// </summary>
        public DateTime ActivityDateTime { get; set; }
        public DateTime DetectedDateTime { get; set; }
        public DateTime? LastUpdatedDateTime { get; set; } = null;
        public string UserId { get; set; }
        public string UserDisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public string AdditionalInfo { get; set; } = null;
        /// <summary>
        /// Null by default, so readers must check it before reading City, State or CountryOrRegion.
        /// </summary>
        public RiskDetectionLocation Location { get; set; } = null;
        public string FullJson { get; set; } = null;
    }

    public class RiskDetectionLocation
    {
        public string City { get; set; } = null;
        public string State { get; set; } = null;
        public string CountryOrRegion { get; set; } = null;
    }
}
