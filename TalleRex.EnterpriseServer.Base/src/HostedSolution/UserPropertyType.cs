namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// Numbered from 1; the trailing comma allows appending.
    /// </summary>
    public enum UserPropertyType
    {
        String = 1,
        Int = 2,
        Date = 3,
        // The name TalleRex.EnterpriseServer.Code's OrganizationUserProperty gives Date.
        DateTime = Date,
    }
}
