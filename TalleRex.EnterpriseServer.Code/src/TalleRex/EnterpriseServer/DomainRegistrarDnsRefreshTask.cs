/*
 * Refreshes the DNS records of one domain through the domain registrar controller, using ids taken
 * from the running task's parameters. The schedule is loaded before the work so the finally block
 * can check it. A schedule of type Once has its result task completed and is then deleted, whether
 * the refresh succeeded or threw.
 */
using TalleRex.Providers.HostedSolution;
using System;
using TalleRex.Providers.OS;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer
{
    public class DomainRegistrarDnsRefreshTask : SchedulerTask
    {
        public const string ScheduleId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH";
        public const string ScheduleName = "Domain Registrar Dns Refresh Task";

        public const string PackageId = "PACKAGE_ID";
        public const string DomainId = "DOMAIN_ID";

        public override void DoWork()
        {
            TaskManager.Write("Start DomainRegistrarDnsRefreshTask");
            ScheduleInfo schedule = SchedulerController.GetSchedule(TaskManager.TopTask.ScheduleId);

            try
            {
                // The PACKAGE_ID value becomes the first id passed to RefreshDomainDnsRecords.
                // Convert.ToInt32 turns a null parameter into 0 rather than throwing.
                int itemId = Convert.ToInt32(TaskManager.TopTask.GetParamValue(PackageId));
                int domainId = Convert.ToInt32(TaskManager.TopTask.GetParamValue(DomainId));

                Singleton<DomainRegistrarController>.Inst.RefreshDomainDnsRecords(itemId, domainId);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.Write("End DomainRegistrarDnsRefreshTask");

                if (schedule.ScheduleType == ScheduleType.Once)
                {
                    TaskManager.CompleteResultTask();
                    SchedulerController.DeleteSchedule(schedule.ScheduleId);
                }
            }
        }
    }
}
