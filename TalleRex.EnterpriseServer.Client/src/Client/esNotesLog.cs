/*
 * Proxy for the notes log service. GetNotesLogPaged and its Async twin both post a note id with
 * filter, sort and paging arguments to the "esNotesLog/GetNotesLogPaged" route and return the
 * page. Both throw the response's exception when IsSuccess is false.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;

namespace TalleRex.EnterpriseServer.Client
{
    public class esNotesLog : ServiceProxy
    {
        #region Methods

        /// <summary>
        /// The six parameters become one anonymous object named after them. None is validated here,
        /// so a zero noteId or null filter strings reach the server as given.
        /// </summary>
        public NotesLogPaged GetNotesLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<NotesLogPaged, object>(EnviromentHelper.GetUri("esNotesLog/GetNotesLogPaged"), new
            {
                noteId,
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows
            }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<NotesLogPaged> GetNotesLogPagedAsync(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = await SendPostRequestAsync<NotesLogPaged, object>(EnviromentHelper.GetUri("esNotesLog/GetNotesLogPaged"), new
            {
                noteId,
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        #endregion
    }
}
