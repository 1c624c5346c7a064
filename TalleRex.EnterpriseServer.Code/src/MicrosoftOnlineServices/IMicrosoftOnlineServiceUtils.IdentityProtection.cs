using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure.AzureSecurity;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

// The organization's Identity Protection reads (risk detections, risky sign-ins, risky users) that
// MicrosoftOnlineServicesController.RiskDetections makes through these helpers.
public partial interface IMicrosoftOnlineServiceUtils
{
    List<RiskDetection> GetAzureADRiskDetections(int itemId, int? startWithinLastXDays, string userObjectId = null,
        RiskDetectionPolicy riskDetectionPolicy = null, OrganizationAzureSecuritySettings securitySettings = null, bool usePolicy = false);

    List<RiskySignIn> GetAzureADRiskySignIns(int itemId, int? startWithinLastXDays, RiskySignInRiskState[] riskStates);

    Task<RiskySignIn> GetAzureADRiskySignInById(int itemId, string id);

    Task<RiskyUserModel> GetRiskyUser(int itemId, string id);

    Task<RiskDetection> GetRiskyDetection(int itemId, string id);
}
