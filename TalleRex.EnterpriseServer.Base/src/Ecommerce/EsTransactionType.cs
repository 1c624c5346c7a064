/*
 * Transaction kinds with explicit values 0 to 13; WireTransfer's Description gives the display
 * text "Wire transfer".
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public enum EsTransactionType
    {
        Payment = 0,
        Refund = 1,
        Charge = 2,
        AdjustmentDebit = 3,
        OfflinePayment = 4,
        Cancellation = 5,
        Reactivation = 6,
        AdjustmentCredit = 7,
        Check = 8,
        [Description("Wire transfer")]
        WireTransfer = 9,
        Removal = 10,
        // Offline-payment choices of TalleRex.Portal.Modules Subscriptions_OfflinePayment.
        ChargeOffline = 11,
        OtherPayment = 12,
        PayPal = 13
    }
}
