/*
 * Holds two flags, one per account kind, telling whether that account exists.
 */
namespace TalleRex.Desktop.Agent.Common.Model
{
    public class OutlookAccountExistModel
    {
        public bool IsExchangeOnlineAccountExist { get; set; }
        public bool IsExchangeOnPremiseAccountExist { get; set; }
    }
}
