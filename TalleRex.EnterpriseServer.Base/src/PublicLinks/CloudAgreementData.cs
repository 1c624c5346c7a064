/*
 * Public-link data holding an acceptance id, which defaults to an empty string rather than null.
 */
namespace TalleRex.EnterpriseServer.Base.PublicLinks
{
    public class CloudAgreementData
    {
        public string AcceptanceId { get; set; } = string.Empty;
    }
}
