/*
 * Pairs a resource group id with a disk space amount, both starting at zero.
 */
namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

public class ResourceGroupDiskSpace
{
    public int GroupId { get; set; } = 0;
    public long DiskSpace { get; set; } = 0;
}
