using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

// The constructor's fields under the names CheckInApprovalService.SupervisorApprove reads them.
public partial class CheckInApprovalService
{
    private IDbContextFactory _dbFactory => _dbContext;
    private SecurityContext _callContext => _securityContext;
}
