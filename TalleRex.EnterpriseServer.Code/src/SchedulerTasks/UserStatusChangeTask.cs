/*
 * Changes one user's status as a scheduled background job, then removes the schedule that started
 * it. DoWorkAsync reads the user id and target status from the top task's parameters through
 * ScheduleTaskParametersHelper, logs them, and calls IUserController.ChangeUserStatus. A nonzero
 * result and any other exception are written to the task log rather than rethrown, while
 * cancellation propagates. The finally block deletes the schedule after success, a logged failure
 * or cancellation.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using static TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParamters.UserStatusChangeTask;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class UserStatusChangeTask : SchedulerTask
    {
        private SecurityContext _securityContext;
        private IUserController _userController;
        private ITaskManager _taskManager;
        private IDataProvider _dataProvider;

        public UserStatusChangeTask(SecurityContext securityContext,
                                    IUserController userController,
                                    ITaskManager taskManager,
                                    IDataProvider dataProvider)
        {
            _securityContext = securityContext;
            _userController = userController;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        public override async Task DoWorkAsync()
        {
            // The awaited task is already complete, so the rest of the method runs synchronously
            // on the caller's thread.
            await Task.CompletedTask;

            try
            {
                _taskManager.Write("Start UserStatusChangeTask");
                BackgroundTask topTask = _taskManager.TopTask;
                int userId = ScheduleTaskParametersHelper.GetIntParameter(topTask, UserIdParameter, _taskManager, LocalizingUserId);
                // UserStatus.All is passed as the fallback value and the next check rejects it, so
                // All is never applied as a target status.
                UserStatus status = ScheduleTaskParametersHelper.GetEnumParameter(topTask, UserStatusParameter, UserStatus.All, _taskManager);

                // This exception is caught by the general handler below and logged, and the
                // schedule is still deleted in finally.
                if (status == UserStatus.All)
                    throw new InvalidOperationException("UserStatusChangeTask failed. Invalid User Status");

                _taskManager.WriteParameter("userId", userId);
                // Format "D" writes the enum's numeric value rather than its name, under the key
                // "User".
                _taskManager.WriteParameter("User", status.ToString("D"));

                // Zero is treated as success; any other code is logged as an error but does not
                // fail the task.
                int result = _userController.ChangeUserStatus(topTask.TaskId, userId, status);
                if (result != 0)
                {
                    _taskManager.WriteError($"{nameof(UserStatusChangeTask)}: changing user {userId} to {status} returned error code {result}");
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End UserStatusChangeTask");
                // Uses the security context's user and the top task's schedule id.
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
        }
    }
}
