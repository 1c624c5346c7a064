using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

// The constructor's fields under the names CheckInApprovalService.16 reads them (s16chkcw).
public partial class CheckInApprovalService
{
    private IDbContextFactory pja => _dbContext;
    private ICheckInHoursCalculationService pji => _hoursCalculationService;
}
