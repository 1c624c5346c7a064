/*
 * Writes and reads history log entries for passwords through the data provider, following the same
 * pattern as the notes log controller. Each method opens a task and records its parameters, then
 * calls the provider. Any exception is routed through WriteError and rethrown, and the task is
 * completed in finally whether or not the call succeeded.
 */
using System;
using System.Data.SqlClient;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Passwords;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords
{
    public class PasswordsLogController : IPasswordsLogController
    {
        /// <summary>
        /// Both services are Lazy and are resolved on their first .Value access.
        /// </summary>
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;

        public PasswordsLogController(Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider)
        {
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Add password log
        /// </summary>
        /// <param name="userId">Inner uid</param>
        /// <param name="passwordId">Id password</param>
        /// <param name="createdDate">Created date</param>
        /// <param name="comment">Comment</param>
        public void AddPasswordLog(int userId, int passwordId, DateTime createdDate, string comment)
        {
            // The entry is stored with the caller-supplied createdDate; no time is taken here. The
            // comment is also written as a task parameter, so the same text appears in both
            // places.
            _taskManager.Value.StartTask("PasswordsLog", "ADD_PASSWORD_LOG");
            _taskManager.Value.WriteParameter("PASSWORD_ID", passwordId);
            _taskManager.Value.WriteParameter("USER_ID", userId);
            _taskManager.Value.WriteParameter("CREATED_DATE", createdDate);
            _taskManager.Value.WriteParameter("COMMENT", comment);

            try
            {
                _dataProvider.Value.AddPasswordLog(userId, passwordId, createdDate, comment);
            }
            catch (Exception e)
            {
                throw _taskManager.Value.WriteError(e);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }


        /// <summary>
        /// Get paged password logs
        /// </summary>
        /// <param name="passwordId">Id password</param>
        /// <param name="filterColumn">Filter column</param>
        /// <param name="filterValue">Filter value</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">Start row</param>
        /// <param name="maximumRows">Maximum row</param>
        /// <returns>Paged list password logs</returns>
        public PasswordsLogPaged GetPasswordsLogPaged(int passwordId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // The reader returns the total count in column 0 of the first result set, then the
            // page of rows mapped to PasswordsLog, and NextResult must be called between them. The
            // count can be larger than the number of items.
            _taskManager.Value.StartTask("PasswordsLog", "GET_PASSWORDS_LOG_PAGED");
            _taskManager.Value.WriteParameter("PASSWORD_ID", passwordId);
            try
            {
                PasswordsLogPaged results = new PasswordsLogPaged();
                using (var reader = _dataProvider.Value.GetPasswordsLogPaged(passwordId, filterColumn, filterValue, sortColumn, startRow, maximumRows))
                {
                    reader.Read();
                    // If the first result set is empty, this read throws, and the error goes
                    // through WriteError.
                    results.Count = (int)reader[0];
                    reader.NextResult();
                    results.Items = ObjectUtils.CreateListFromDataReader<PasswordsLog>(reader).ToArray();
                    // Returning inside the using disposes the reader before the finally runs
                    // CompleteTask.
                    return results;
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
