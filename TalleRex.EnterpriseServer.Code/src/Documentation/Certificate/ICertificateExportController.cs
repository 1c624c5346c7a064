using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.Documentation.Certificate
{
    /// <summary>
    /// Controller responsible for exporting certificates in different formats.
    /// </summary>
    public interface ICertificateExportController
    {
        /// <summary>
        /// Export certificates
        /// </summary>
        /// <param name="ids">Certificates ids</param>
        /// <param name="types">Export file types</param>
        byte[] ExportCertificates(int[] ids, CertificatesExportTypes[] types);
    }

}
