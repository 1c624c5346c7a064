/*
 * Records and pages through the change log of stored passwords by passing calls to the data
 * provider. Both methods handle errors the same way: on any exception they open a task named for
 * the operation, write the inputs and the error to it, and rethrow the original exception. Reading
 * a page first checks access to the password item. It then expects the reader to hold a row with
 * the total count, followed by a second result set with the page's rows.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords
{
    public class PasswordsLogController : IPasswordsLogController
    {
        private readonly IDataProvider _dataProvider;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;


        public PasswordsLogController(ITaskManager taskManager, IDataProvider dataProvider, SecurityContext securityContext)
        {
            _taskManager = taskManager;
            _dataProvider = dataProvider;
            _securityContext = securityContext;
        }


        public void AddPasswordLog(int userId, int passwordId, DateTime createdDate, string comment)
        {
            try
            {
                _dataProvider.AddPasswordLog(userId, passwordId, createdDate, comment);
            }
            catch (Exception ex)
            {
                // The task is started only after a failure, so successful calls leave no task
                // record. The bare throw inside the using keeps the original stack trace, and the
                // task is disposed as the exception leaves the block.
                using (_taskManager.StartTask("PasswordsLog", "ADD_PASSWORD_LOG"))
                {
                    _taskManager.WriteParameter("PASSWORD_ID", passwordId);
                    _taskManager.WriteParameter("USER_ID", userId);
                    _taskManager.WriteParameter("CREATED_DATE", createdDate);
                    _taskManager.WriteParameter("COMMENT", comment);
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public PasswordsLogPaged GetPasswordsLogPaged(int passwordId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            try
            {
                // The access check sits inside the try, so a denied request is also logged against
                // the password id before it propagates.
                DocumentationAccessHelper.EnsureAccessToExistingItem(_securityContext, LinkedItemType.Password, passwordId);

                var result = new PasswordsLogPaged();

                using (var reader = _dataProvider.GetPasswordsLogPaged(passwordId, filterColumn, filterValue, sortColumn, startRow, maximumRows))
                {
                    // The first result set is read as one row whose first column is the total
                    // number of matching entries, cast to int. The return value of Read is not
                    // checked.
                    reader.Read();
                    result.Count = (int)reader[0];
                    // The second result set holds only the rows of the requested page. Count stays
                    // the full total, so Items can be shorter than Count.
                    reader.NextResult();
                    result.Items = reader.CreateListFromDataReader<PasswordsLog>().ToArray();
                    return result;
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("PasswordsLog", "GET_PASSWORDS_LOG_PAGED"))
                {
                    _taskManager.WriteParameter("PASSWORD_ID", passwordId);
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

    }
}
