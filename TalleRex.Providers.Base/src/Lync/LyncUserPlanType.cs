namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// The kind of a Lync / Skype for Business user plan (LyncUserPlan.LyncUserPlanType, SkypeOnlineUserPlan.PlanType),
    /// as the portal's plan grids name it.
    /// </summary>
    public enum LyncUserPlanType
    {
        LyncServer = 0, // on-premises Lync server plan (LyncUserPlansDataTable)
        LyncOnline = 1, // hosted Lync plan (LyncUserPlansDataTable)
        Online = 2, // Skype for Business Online plan (SkypeOnlineUserPlansDataTable)
        DedicatedLync = 3 // dedicated Lync plan (SkypeOnlineUserPlansDataTable)
    }
}
