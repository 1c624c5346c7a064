/*
 * A page of certificate log entries; Count is a separate value and need not equal Items.Length.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Certificates;

public class CertificatesLogPaged
{
    public CertificatesLog[] Items { get; set; }
    public int Count { get; set; }
}
