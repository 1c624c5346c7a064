/*
 * Records note log entries and returns a note's log one page at a time, running each operation as
 * a named task. Both methods start a task, write their inputs as task parameters and call the data
 * provider. Any exception is passed to the task manager's WriteError, and the exception it returns
 * is thrown. Reading a page first checks that the caller may access the existing note, then reads
 * a reader holding two result sets: a total count, then the rows.
 */
using System;
using System.Data;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;

namespace TalleRex.EnterpriseServer.Code.Documentation.Notes
{
    /// <summary>
    /// The dependencies come in through the constructor and are held read-only.
    /// </summary>
    public class NotesLogController : INotesLogController
    {
        private readonly IDataProvider _dataProvider;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;

        public NotesLogController(
            ITaskManager taskManager,
            IDataProvider dataProvider,
            SecurityContext securityContext)
        {
            _taskManager = taskManager;
            _dataProvider = dataProvider;
            _securityContext = securityContext;
        }

        #region INotesLogController Members

        public void AddNoteLog(int userId, int noteId, DateTime createdDate, string comment)
        {
            // The using block disposes the task when the method exits, whether it returns normally
            // or throws the rethrown error.
            using (_taskManager.StartTask("NotesLog", "ADD_NOTE_LOG"))
            {
                _taskManager.WriteParameter("NOTE_ID", noteId);
                _taskManager.WriteParameter("USER_ID", userId);
                _taskManager.WriteParameter("CREATED_DATE", createdDate);
                _taskManager.WriteParameter("COMMENT", comment);

                try
                {
                    _dataProvider.AddNoteLog(
                        userId,
                        noteId,
                        createdDate,
                        comment);
                }
                catch (Exception ex)
                {
                    // The caller receives the exception WriteError returns, not ex itself.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// The filter, sort and paging arguments go unchanged to the data provider, and only noteId
        /// is logged as a task parameter.
        /// </summary>
        public NotesLogPaged GetNotesLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            using (_taskManager.StartTask("NotesLog", "GET_NOTES_LOG_PAGED"))
            {
                _taskManager.WriteParameter("NOTE_ID", noteId);

                try
                {
                    // Access is checked before any data is read, so a denied caller gets an error
                    // and no log query is run.
                    DocumentationAccessHelper.EnsureAccessToExistingItem(_securityContext,
                                                                         Base.Documentation.TaggedItems.LinkedItemType.Note,
                                                                         noteId);

                    NotesLogPaged result = new NotesLogPaged();
                    using (IDataReader reader = _dataProvider.GetNotesLogPaged(noteId, filterColumn, filterValue, sortColumn, startRow, maximumRows))
                    {
                        // read total count
                        reader.Read();
                        // The cast requires the first column to be an int. Any other type throws,
                        // and the catch below routes that through WriteError.
                        result.Count = (int)reader[0];

                        // move to the next result and read items
                        reader.NextResult();
                        // The second result set's rows are mapped to NotesLog objects and stored
                        // as an array.
                        result.Items = ObjectUtils.CreateListFromDataReader<NotesLog>(reader).ToArray();
                        
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        #endregion
    }
}
