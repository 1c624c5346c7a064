/*
 * Refreshes the DNS records of one domain as a scheduled job. It reads a package id and a domain
 * id from the current top task's parameters and hands them to the domain registrar controller.
 * Start, end and any error are written through the task manager. A schedule of type Once is
 * deleted after the run, whether the refresh succeeded or failed.
 */
using System;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.DomainRegistrar;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Threading.Tasks;


namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class DomainRegistrarDnsRefreshTask: SchedulerTask
    {
        private readonly Defer<IDomainRegistrarController> _domainRegistrarController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;

        public DomainRegistrarDnsRefreshTask(Defer<ISchedulerController> schedulerController, ITaskManager taskManager
            , Defer<IDomainRegistrarController> domainRegistrarController)
        {
            _domainRegistrarController = domainRegistrarController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
        }

        public const string ScheduleId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH";
        public const string ScheduleName = "Domain Registrar Dns Refresh Task";
        /// <summary>
        /// Parameter names looked up on the top task in DoWorkAsync; the scheduled task must carry
        /// both for the refresh to run.
        /// </summary>
        public const string PackageId = "PACKAGE_ID";
        public const string DomainId = "DOMAIN_ID";

        public override async Task DoWorkAsync()
        {
            // Nothing else is awaited, so the rest of the method runs synchronously.
            await Task.CompletedTask;

            _taskManager.Write("Start DomainRegistrarDnsRefreshTask");

            // Fetched before the try, so a failure here escapes without the end message or the
            // schedule cleanup.
            var schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

            try
            {
                // A value that is not a valid integer throws here; the catch below logs it and the
                // refresh is skipped.
                var packageId = Convert.ToInt32(_taskManager.TopTask.GetParamValue(PackageId));
                var domainId = Convert.ToInt32(_taskManager.TopTask.GetParamValue(DomainId));

                _domainRegistrarController.Value.RefreshDomainDnsRecords(packageId, domainId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End DomainRegistrarDnsRefreshTask");

                // Runs in finally, so a one-off schedule is removed even when parsing or the
                // refresh threw.
                if (schedule.ScheduleType == ScheduleType.Once)
                {
                    _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
                }
            }
        }
    }
}
