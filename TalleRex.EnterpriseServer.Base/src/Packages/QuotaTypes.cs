namespace TalleRex.EnterpriseServer.Base.Packages
{
    /// <summary>
    /// Quotas.QuotaTypeID values the code names: type 1 is the on/off quota, whose unlimited value is 1
    /// (LicensingHelper.GetUnlimited), where every other type takes -1.
    /// </summary>
    public enum QuotaTypes
    {
        Allocated = 1
    }
}
