/*
 * Holds a reduced set of Exchange account fields. It can be built empty and filled property by
 * property, or copied from a FullExchangeAccount through the second constructor. The two Office
 * 365 flags are plain booleans, while the wrong-account flag and device profile override are
 * nullable.
 */
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class SimpleExchangeAccount
    {
        public SimpleExchangeAccount()
        {
        }

        /// <summary>
        /// Copies ten fields one by one from fullExchange, so fullExchange must not be null. Any
        /// field added to this class stays at its default here until a copy line is added for it.
        /// </summary>
        public SimpleExchangeAccount(FullExchangeAccount fullExchange)
        {
            AccountID = fullExchange.AccountID;
            ItemID = fullExchange.ItemID;
            AccountType = fullExchange.AccountType;
            AccountName = fullExchange.AccountName;
            DisplayName = fullExchange.DisplayName;
            TwoFactorProvider = fullExchange.TwoFactorProvider;
            DeviceProfileOverride = fullExchange.DeviceProfileOverride;
            IsO365Account = fullExchange.IsO365Account;
            IsO365PasswordSynced = fullExchange.IsO365PasswordSynced;
            O365WrongAccount = fullExchange.O365WrongAccount;
        }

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
    }
}
