using System.ComponentModel;

namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// Transaction types.
    /// </summary>
    public enum EsTransactionType
    {
        /// <summary>
        /// Payment transaction type.
        /// </summary>
        Payment = 0,

        /// <summary>
        /// Refund transaction type.
        /// </summary>
        Refund = 1,

        /// <summary>
        /// Charge transaction type.
        /// </summary>
        Charge = 2,

        /// <summary>
        /// Adjustment transaction type.
        /// </summary>
        AdjustmentDebit = 3,
        /// <summary>
        /// Offine payment transaction type.
        /// </summary>
        OfflinePayment = 4,

        /// <summary>
        /// Cancellation transaction type.
        /// </summary>
        Cancellation = 5,

        /// <summary>
        /// Reactivation transaction type.
        /// </summary>
        Reactivation = 6,

        /// <summary>
        /// Adjustment transaction type.
        /// </summary>
        AdjustmentCredit = 7,

        /// <summary>
        /// Check transaction type.
        /// </summary>
        Check = 8,

        /// <summary>
        /// Wire transfer transaction type.
        /// </summary>
        [Description("Wire transfer")]
        WireTransfer = 9,
    }

}
