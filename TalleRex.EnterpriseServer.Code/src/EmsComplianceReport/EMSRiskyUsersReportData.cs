/*
 * Holds the three risk lists for a report: risky users, risk detections and risky sign-ins. Each
 * list is created empty, so an unfilled report has zero entries rather than null.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSRiskyUsersReportData
    {
        public EMSRiskyUsersReportData()
        {
            RiskyUsers = new List<RiskyUserModel>();
            RiskDetections = new List<RiskDetection>();
            RiskySignIns = new List<RiskySignIn>();
        }

        public List<RiskyUserModel> RiskyUsers { get; set; }
        public List<RiskDetection> RiskDetections { get; set; }
        public List<RiskySignIn> RiskySignIns { get; set; }
    }
}
