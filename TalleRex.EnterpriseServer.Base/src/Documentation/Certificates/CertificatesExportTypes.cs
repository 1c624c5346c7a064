/*
 * Certificate export formats: Crt 0, Key 1, Pem 2.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Certificates
{
    public enum CertificatesExportTypes
    {
        Crt,
        Key,
        Pem
    }
}
