using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

// The parts HeadRequestsAndDailyMails, BulkAndOvertimeMails and OvertimeHours read the constructor's fields and the
// request types under their older names.
public partial class CheckInApprovalService
{
    private IDbContextFactory dbContextFactory => _dbContext;
    private SecurityContext securityContext => _securityContext;
    private IUserController userController => _userController;
    private IPackageController packageController => _packageController;
    private IMailHelper mailHelper => _mailHelper;
    private ITaskManager taskManager => _taskManager;
    private ICheckInHoursCalculationService checkInHoursCalculationService => _hoursCalculationService;
    private ICheckInHoursCalculationService calculationService => _hoursCalculationService;

    private enum ApprovalRequestType { OvertimeApproval = CheckInApprovalRequestType.Overtime }
    private enum eReqType { WeeklyOvertime = CheckInApprovalRequestType.Overtime }
    private enum eIdentity { SYSTEM_OBJECT_ID_PREDEFINED = 1 }
}
