using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// An Exchange account row with its sign-in and Microsoft 365 facts, as the exchange server
    /// controller returns it by name, id or external identity; SimpleExchangeAccount copies its
    /// summary from it.
    /// </summary>
    [Serializable]
    public class FullExchangeAccount
    {
        public int AccountID { get; set; }
        public int ItemID { get; set; }
        public int AccountType { get; set; }
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public string TwoFactorProvider { get; set; }
        public int? DeviceProfileOverride { get; set; }
        public bool IsO365Account { get; set; }
        public bool IsO365PasswordSynced { get; set; }
        public bool? O365WrongAccount { get; set; }
        // The account's primary e-mail (ExchangeAccounts.PrimaryEmailAddress; MicrosoftOnlineServicesController.Microsoft365GroupsAndOneDrive mails the new OneDrive owner).
        public string PrimaryEmailAddress { get; set; }
    }
}
