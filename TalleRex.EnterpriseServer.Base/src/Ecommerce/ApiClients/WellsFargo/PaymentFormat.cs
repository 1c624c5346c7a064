/*
 * ACH payment format codes as member names, numbered 0 to 7.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    public enum PaymentFormat
    {
        CCD,
        CCP,
        CTX,
        PPD,
        PPP,
        TEL,
        WEB,
        IAT
    }
}
