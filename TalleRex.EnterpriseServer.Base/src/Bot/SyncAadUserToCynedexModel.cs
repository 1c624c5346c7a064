namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// What BotController.SyncAadUserToCynedex found and did: whether the user exists in Azure AD and
    /// whether it is disabled there and in the panel.
    /// </summary>
    public class SyncAadUserToCynedexModel
    {
        public bool UserFoundInAad { get; set; }
        public bool DisabledInAad { get; set; }
        public bool DisabledInCynedex { get; set; }
        public bool ForceDisabledInCynedex { get; set; }
    }
}
