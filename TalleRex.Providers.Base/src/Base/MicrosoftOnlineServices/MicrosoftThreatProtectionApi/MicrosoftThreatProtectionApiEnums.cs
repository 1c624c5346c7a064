using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi
{
    public enum MicrosoftDefenderIncidentAlertInvestigationStateEnum
    {
    }

    public enum MicrosoftDefenderIncidentAlertStatusEnum
    {
    }

    public enum MicrosoftDefenderIncidentSeverityEnum
    {
        Informational,
        Low,
        Medium,
        High
    }

    public enum MicrosoftDefenderIncidentStatusEnum
    {
        Resolved
    }
}
