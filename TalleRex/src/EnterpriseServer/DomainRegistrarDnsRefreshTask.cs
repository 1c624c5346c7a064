/*
 * Runs as a scheduled job that reads a package id and a domain id from the current task's
 * parameters and asks the domain registrar controller to refresh that domain's DNS records. The
 * schedule record is loaded before the work starts so that the finally block can use its type.
 * Failures in the refresh are logged rather than rethrown, and a one-time schedule is completed
 * and deleted on every path that reaches the finally block.
 */
using System;
using TalleRex.CoreEnterpriseServer;


namespace TalleRex.EnterpriseServer
{
    public class DomainRegistrarDnsRefreshTask : SchedulerTask
    {
        /// <summary>
        /// Identifier and display name under which the scheduler knows this task. PackageId and
        /// DomainId are the parameter keys that DoWork reads from the top task.
        /// </summary>
        public const string ScheduleId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH";
        public const string ScheduleName = "Domain Registrar Dns Refresh Task";
        public const string PackageId = "PACKAGE_ID";
        public const string DomainId = "DOMAIN_ID";

        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDomainRegistrarController> _domainRegistrarController;

        public DomainRegistrarDnsRefreshTask(
                                Lazy<ISchedulerController> schedulerController,
                                Lazy<ITaskManager> taskManager,
                                Lazy<IDomainRegistrarController> domainRegistrarController)
        {
            _domainRegistrarController = domainRegistrarController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start DomainRegistrarDnsRefreshTask");
            var scheduleInfo = _schedulerController.Value.GetSchedule(_taskManager.Value.TopTask.ScheduleId);
            try
            {
                // Convert.ToInt32 turns a null parameter value into 0 and throws FormatException
                // on non-numeric text. The catch below logs that exception.
                var packageId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(PackageId));
                var domainId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(DomainId));
                _domainRegistrarController.Value.RefreshDomainDnsRecords(packageId, domainId);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write("End DomainRegistrarDnsRefreshTask");
                if (scheduleInfo.ScheduleType == ScheduleType.Once)
                {
                    _taskManager.Value.CompleteResultTask();
                    _schedulerController.Value.DeleteSchedule(scheduleInfo.ScheduleId);
                }
            }
        }

    }
}
