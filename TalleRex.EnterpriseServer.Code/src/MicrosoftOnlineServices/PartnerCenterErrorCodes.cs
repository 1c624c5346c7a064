using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Partner Center business error codes as Office365LicensesController reads them (the codes
    /// Office365LicensesController.DescribeSubscriptionFailure names).
    /// </summary>
    public static class PartnerCenterErrorCodes
    {
        /// <summary>800082: the subscription is not ready to be updated; try again later.</summary>
        public const int SubscriptionNotReady = 800082;

        /// <summary>900278: there is a pending operation on this subscription.</summary>
        public const int PendingOperation = 900278;

        /// <summary>The numeric Partner Center code of a BusinessError.Code string; null when it is empty or not a number.</summary>
        public static int? FromBusinessErrorCode(string code)
        {
            return int.TryParse(code?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : null;
        }

        /// <summary>True for the transient codes (not ready, pending operation) that a later retry can get past.</summary>
        public static bool IsRetryable(int? code)
        {
            return code == SubscriptionNotReady || code == PendingOperation;
        }
    }
}
