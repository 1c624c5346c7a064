/*
 * A page of certificates plus a separate Count that need not equal Items.Length.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Certificates;

public class CertificatesPaged
{
    public Certificate[] Items { get; set; }
    public int Count { get; set; }
}
