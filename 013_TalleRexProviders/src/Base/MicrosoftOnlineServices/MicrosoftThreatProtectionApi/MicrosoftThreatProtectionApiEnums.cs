// Enums that no folder declares; their members are the ones their callers name.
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
