/*
 * Writes and reads the history log entries attached to notes through the data provider. Both
 * methods open a task and record their parameters. They call the provider inside try, pass any
 * exception through the task manager's WriteError and rethrow it, and complete the task in
 * finally. NotesController calls AddNoteLog after creating a note or updating one with tags.
 */
using TalleRex.CoreEnterpriseServer.Base.Documentation.Notes;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Documentation.Notes
{
    public class NotesLogController : INotesLogController
    {
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;

        public NotesLogController(Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider)
        {
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Add note log
        /// </summary>
        /// <param name="userId">Inner uid</param>
        /// <param name="noteId">Note id</param>
        /// <param name="createdDate">Created date</param>
        /// <param name="comment">Comment</param>
        public void AddNoteLog(int userId, int noteId, DateTime createdDate, string comment)
        {
            // The full comment text is recorded as a task parameter as well as being stored. The
            // entry's time is the createdDate passed in; no clock is read here.
            _taskManager.Value.StartTask("NotesLog", "ADD_NOTE_LOG");
            _taskManager.Value.WriteParameter("NOTE_ID", noteId);
            _taskManager.Value.WriteParameter("USER_ID", userId);
            _taskManager.Value.WriteParameter("CREATED_DATE", createdDate);
            _taskManager.Value.WriteParameter("COMMENT", comment);

            try
            {
                _dataProvider.Value.AddNoteLog(userId, noteId, createdDate, comment);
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
        /// Get paged note logs
        /// </summary>
        /// <param name="noteId">Id note</param>
        /// <param name="filterColumn">Filter column</param>
        /// <param name="filterValue">Filter value</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">Start row</param>
        /// <param name="maximumRows">Maximum row</param>
        /// <returns>Paged list of notes logs</returns>
        public NotesLogPaged GetNotesLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Uses the same two-result-set shape as the notes page: a row with the total count in
            // column 0, then the page of log rows mapped to NotesLog. The count can exceed the
            // number of items returned.
            _taskManager.Value.StartTask("NotesLog", "GET_NOTES_LOG_PAGED");
            _taskManager.Value.WriteParameter("NOTE_ID", noteId);
            try
            {
                NotesLogPaged results = new NotesLogPaged();
                using (var reader = _dataProvider.Value.GetNotesLogPaged(noteId, filterColumn, filterValue, sortColumn, startRow, maximumRows))
                {
                    // If the first result set has no row, reader[0] throws, and the error goes
                    // through WriteError before the task completes.
                    reader.Read();
                    results.Count = (int)reader[0];
                    reader.NextResult();
                    results.Items = ObjectUtils.CreateListFromDataReader<NotesLog>(reader).ToArray();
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
