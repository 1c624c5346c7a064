/*
 * One log entry for a certificate: the acting user, the time, a comment and the user's name.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Certificates;

public class CertificatesLog
{
    public long Id { get; set; }
    public int UserId { get; set; }
    public int CertificateId { get; set; }
    public DateTime CreatedDate { get; set; }
    public string Comment { get; set; }

    public string UserName { get; set; }
}
