/*
 * Wraps the data provider's certificate-log calls in task-manager tasks. Each method starts a
 * task, writes its parameters and calls the provider. On failure it throws whatever exception
 * WriteError returns, and it completes the task in a finally block, so the task is closed on
 * success and on failure alike. Both dependencies are Lazy and are resolved on first use.
 */
using TalleRex.CoreEnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer;
using System;

namespace TalleRex.CoreEnterpriseServer.Code.Documentation.Certificate
{
    public class CertificatesLogController : ICertificatesLogController
    {
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;

        public CertificatesLogController(
            Lazy<ITaskManager> taskManager,
            Lazy<IDataProvider> dataProvider)
        {
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        public void AddCertificateLog(int userId, int certificateId, DateTime createdDate, string comment)
        {
            // The parameters are written to the task before the provider call, so they are written
            // even when the insert then fails.
            _taskManager.Value.StartTask("CertificatesLog", "ADD_CERTIFICATE_LOG");
            _taskManager.Value.WriteParameter("CERTIFICATE_ID", certificateId);
            _taskManager.Value.WriteParameter("USER_ID", userId);
            _taskManager.Value.WriteParameter("CREATED_DATE", createdDate);
            _taskManager.Value.WriteParameter("COMMENT", comment);
            try
            {
                _dataProvider.Value.AddCertificateLog(userId, certificateId, createdDate, comment);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public CertificatesLogPaged GetCertificatesLogPaged(int certificateId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            _taskManager.Value.StartTask("CertificatesLog", "GET_CERTIFICATES_LOG_PAGED");
            // Only the certificate id is written to the task; the filter, sort and paging values
            // go to the provider alone.
            _taskManager.Value.WriteParameter("CERTIFICATE_ID", certificateId);
            try
            {
                var result = new CertificatesLogPaged();
                using (var reader = _dataProvider.Value.GetCertificatesLogPaged(certificateId, filterColumn, filterValue, sortColumn, startRow, maximumRows))
                {
                    // Expects two result sets. The first has one row whose first column is an int
                    // total count, and the second is the page of rows mapped to CertificatesLog.
                    // The cast throws if the count column is not an int.
                    reader.Read();
                    result.Count = (int)reader[0];
                    reader.NextResult();
                    result.Items = ObjectUtils.CreateListFromDataReader<CertificatesLog>(reader).ToArray();
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
    }
}
