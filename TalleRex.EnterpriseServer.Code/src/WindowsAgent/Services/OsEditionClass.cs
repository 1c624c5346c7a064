namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Services
{
    /// <summary>
    /// The servicing channel an OS caption belongs to (OsServicingPolicy.ClassifyEdition), which picks the end of
    /// servicing date of its family.
    /// </summary>
    public enum OsEditionClass
    {
        Consumer,
        Enterprise,
        Ltsc
    }
}
