/*
 * Pages notes by invoking GetNotesPage, through reflection, on an instance of the inherited Type.
 * The lookup and the construction happen on the first call and are then kept, so later calls only
 * pay for Invoke.
 */
using System;
using System.Reflection;
using System.Web;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Notes;

namespace TalleRex.WebPortal.Code.PortalModules.Documentation.Notes
{
    public class NotesPortalModulesData : BasePortalModulesData
    {
        public NotesPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.Documentation.Notes.NotesDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetNotesPage";
        /// <summary>
        /// If no public method of that name exists, GetMethod stays null and the lookup is retried
        /// on each access. Invoke then throws a NullReferenceException.
        /// </summary>
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Gets Notes paged
        /// </summary>
        /// <param name="filter">Filter</param>
        public PageDataTableModel GetNotesPage(NotesFilter filter)
        {
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
