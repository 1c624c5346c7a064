namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// The few fields the chat assistant needs to reach a user in Teams: the Microsoft 365 tenant and
    /// the user's Azure AD object id (BotController.GetUserDataLiteByEmail / ByAadId).
    /// </summary>
    public class BotUserLite
    {
        public string TenantId { get; set; }
        public string AadUserId { get; set; }
        public string ManagerEmail { get; set; }
        public string ManagerAzureObjectId { get; set; }
        public string Email { get; set; }
    }
}
