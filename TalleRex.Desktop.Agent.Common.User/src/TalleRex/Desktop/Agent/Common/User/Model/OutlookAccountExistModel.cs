/*
 * Holds two flags saying whether the user has an Exchange Online account and an on-premises
 * Exchange account.
 */
namespace TalleRex.Desktop.Agent.Common.User.Model
{
    public class OutlookAccountExistModel
    {
        public bool IsExchangeOnlineAccountExist { get; set; }

        public bool IsExchangeOnPremiseAccountExist { get; set; }
    }
}
