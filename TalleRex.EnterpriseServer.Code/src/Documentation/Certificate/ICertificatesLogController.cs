using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using System;

namespace TalleRex.EnterpriseServer.Code.Documentation.Certificate
{
    /// <summary>
    /// Controller responsible for audited user and user actions with certificates.
    /// </summary>
    public interface ICertificatesLogController
    {
        /// <summary>
        /// Adds certificate log
        /// </summary>
        /// <param name="userId">User id who changed the certificate</param>
        /// <param name="certificateId">The id of the certificate that has been changed</param>
        /// <param name="createdDate">Created date</param>
        /// <param name="comment">Comment</param>
        void AddCertificateLog(int userId, int certificateId, DateTime createdDate, string comment);

        /// <summary>
        /// Gets certificates log with paging
        /// </summary>
        /// <param name="certificateId">Selected certificate id</param>
        /// <param name="filterColumn">Filter column</param>
        /// <param name="filterValue">Filter value</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">Start row</param>
        /// <param name="maximumRows">Maximum rows</param>
        CertificatesLogPaged GetCertificatesLogPaged(int certificateId, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);
    }
}
