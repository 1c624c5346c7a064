namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    /// <summary>
    /// The result of IWellsFargoGateway.CheckACHPaymentStatus: the gateway call's result with the payment's status
    /// (Undefined when the call failed before the status was read).
    /// </summary>
    public class ACHPaymentStatusResult : WellsFargoResultObject
    {
        public ACHPaymentStatusResult()
        {
        }

        public ACHPaymentStatusResult(WellsFargoResultObject result)
        {
            IsSuccess = result.IsSuccess;
            ErrorCodes = result.ErrorCodes;
            InfoMessages = result.InfoMessages;
            WellsFargoErrors = result.WellsFargoErrors;
            AdditionalInfo = result.AdditionalInfo;
        }

        public PaymentStatus PaymentStatus { get; set; } = PaymentStatus.Undefined;
    }
}
