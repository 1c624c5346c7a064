/*
 * Portal security level record: an id plus a caption and a caption identifier.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiCompanyPortalSecurityLevel
    {
        public int Id { get; set; }

        public string Caption { get; set; }

        public string CaptionIdentifier { get; set; }
    }
}
