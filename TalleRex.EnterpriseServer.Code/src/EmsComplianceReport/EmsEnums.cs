/*
 * Defines severity levels for security recommendations and conditional access policy states, with
 * Unknown and Absent at zero.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public enum EMSSecurityRecommendationSeverityEnum
    {
        Unknown = 0,
        High = 1,
        Medium = 2,
        Low = 3,
    }

    public enum EmsComplianceConditionaAccessPolicyState
    {
        Absent = 0,

        [Description("Report-only")]
        ReportOnly = 1,

        On = 2,
        Off = 3,
    }
}
