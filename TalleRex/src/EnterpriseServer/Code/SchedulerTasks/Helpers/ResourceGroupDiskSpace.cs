/*
 * Plain settable holder pairing a resource group id with a disk space amount.
 */
namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    public class ResourceGroupDiskSpace
    {
        public int GroupId { get; set; }

        public long DiskSpace { get; set; }
    }
}
