namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// A user's directory card as BotController.GetUserByEmailLite returns it; every value is text,
    /// flags included ("True"/"False").
    /// </summary>
    public class BotUserByEmailLite
    {
        public string AccountID { get; set; }
        public string Email { get; set; }
        public string AzureObjectID { get; set; }
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string JobTitle { get; set; }
        public string Department { get; set; }
        public string Company { get; set; }
        public string Office { get; set; }
        public string PhoneNumber { get; set; }
        public string MobilePhone { get; set; }
        public string Manager { get; set; }
        public string ManagerEmail { get; set; }
        public string DisableUser { get; set; }
        public string AccountIsLockedOutOnPremise { get; set; }
        public string PasswordNeverExpiresOnPremise { get; set; }
        public string PasswordExpirationDate { get; set; }
    }
}
