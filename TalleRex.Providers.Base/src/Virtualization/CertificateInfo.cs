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
