namespace TalleRex.Portal.VPS2016
{
    public partial class VdcAddExternalAddress
    {
        protected EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.UserControls.AllocatePackageIPAddresses allocateAddresses;
    }
}
