/*
 * One version of a certificate; every field except Version is nullable, so absent attributes stay
 * null instead of defaulting.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Certificates;

public class CertificateHistory
{
    public string Version { get; set; }
    public bool? Enabled { get; set; }
    public DateTime? Expires { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? NotBefore { get; set; }
    public string RecoveryLevel { get; set; }
    public DateTime? Updated { get; set; }
}
