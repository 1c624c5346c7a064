/*
 * Records and reads the change log of certificates through an injected data provider, using a task
 * manager to record failures. Adding an entry calls the provider directly and opens a
 * "CertificatesLog" task only if the insert throws, so that its parameters and the error are
 * recorded before the exception is rethrown. The paged read opens its task first, checks access to
 * the certificate, and then builds its result from two result sets of one reader.
 */
using System;
using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Documentation.Certificate
{
	public class CertificatesLogController : ICertificatesLogController
	{
		private readonly Data.IDataProvider _dataProvider;
		private readonly SecurityContext _securityContext;
		private readonly ITaskManager _taskManager;

        public CertificatesLogController(SecurityContext securityContext, ITaskManager taskManager, Data.IDataProvider dataProvider)
        {
            _securityContext = securityContext;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        public void AddCertificateLog(int userId, int certificateId, DateTime createdDate, string comment)
		{
			try
			{
                _dataProvider.AddCertificateLog(userId, certificateId, createdDate, comment);
			}
			catch (Exception ex)
			{
                // The task is opened only on the failure path, so a successful insert leaves no
                // task record.
                using (_taskManager.StartTask("CertificatesLog", "ADD_CERTIFICATE_LOG"))
				{
                    _taskManager.WriteParameter("CERTIFICATE_ID", certificateId);
                    _taskManager.WriteParameter("USER_ID", userId);
                    _taskManager.WriteParameter("CREATED_DATE", createdDate);
                    _taskManager.WriteParameter("COMMENT", comment);
                    _taskManager.WriteError(ex);
					// A bare throw rethrows the provider's exception with its stack trace, and the
					// using block still disposes the task on the way out.
					throw;
				}
			}
		}

        public CertificatesLogPaged GetCertificatesLogPaged(int certificateId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
            using (_taskManager.StartTask("CertificatesLog", "GET_CERTIFICATES_LOG_PAGED"))
			{
                // Only the certificate id is recorded; the filter, sort and paging arguments are
                // not.
                _taskManager.WriteParameter("CERTIFICATE_ID", certificateId);

				try
				{
					// check access
					DocumentationAccessHelper.EnsureAccessToExistingItem(_securityContext, LinkedItemType.Certificate, certificateId);
					
                    var ret = new CertificatesLogPaged();
                    using (IDataReader reader = _dataProvider.GetCertificatesLogPaged(certificateId, filterColumn, filterValue, sortColumn, startRow,  maximumRows))
                    {
                        // The first result set holds the count in its first column. NextResult
                        // then moves to the second set, whose rows are mapped to CertificatesLog
                        // items.
                        reader.Read();
                        ret.Count = (int)reader[0];
                        reader.NextResult();
                        ret.Items = ObjectUtils.CreateListFromDataReader<CertificatesLog>(reader).ToArray();
                        return ret;
                    }
				}
				catch (Exception ex)
				{
					// Any failure, including a rejected access check, goes to WriteError while the
					// task is still open. The exception it returns is what the caller receives.
					throw _taskManager.WriteError(ex);
				}
			}
		}
	}
}
