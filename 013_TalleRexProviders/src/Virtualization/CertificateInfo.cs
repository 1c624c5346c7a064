// Copied from 026_TalleRexCoreCommonProvidersBase/src/Virtualization/CertificateInfo.cs under the namespace of the server agent's
// VirtualizationServer2016 service and controller (011, 044).
namespace TalleRex.Providers.Virtualization
{
    /// <summary>
    /// Represents a certificate.
    /// </summary>
    [AutoDataContract]
    public class CertificateInfo
    {
        /// <summary>
        /// Thumbprint of certificate.
        /// </summary>
        public string Thumbprint { get; set; }

        /// <summary>
        /// Subject name of certificate.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Title of certificate.
        /// </summary>
        public string Title { get; set; }
    }
}
