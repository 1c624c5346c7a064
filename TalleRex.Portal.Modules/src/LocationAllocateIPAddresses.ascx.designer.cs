namespace TalleRex.Portal
{
    public partial class LocationAllocateIPAddresses
    {
        protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.ExchangeServer.AllocatePackageLocationIPAddress allocateAddresses;
    }
}
