/*
 * Declares writing a dated comment to a certificate's log and reading that log filtered, sorted
 * and paged by start row and row count.
 */
using TalleRex.CoreEnterpriseServer.Base.Documentation.Certificates;

namespace TalleRex.CoreEnterpriseServer.Code.Documentation.Certificate
{
    public interface ICertificatesLogController
    {
        void AddCertificateLog(int userId, int certificateId, System.DateTime createdDate, string comment);

        CertificatesLogPaged GetCertificatesLogPaged(int certificateId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);
    }
}
