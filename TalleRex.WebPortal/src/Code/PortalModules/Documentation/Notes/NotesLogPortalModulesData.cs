/*
 * Gets pages of the notes log by handing the filter, unchanged, to a reflected GetNotesLogPage on
 * the inherited Type. Its return value is then cast to PageDataTableModel.
 */
using System;
using System.Reflection;
using System.Web;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Notes;

namespace TalleRex.WebPortal.Code.PortalModules.Documentation.Notes
{
    public class NotesLogPortalModulesData : BasePortalModulesData
    {
        public NotesLogPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.Documentation.Notes.NotesLogDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetNotesLogPage";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on Type. The one
        /// instance made here serves every call on this object.
        /// </summary>
        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Gets Notes Log paged
        /// </summary>
        /// <param name="filter">Filter</param>
        public PageDataTableModel GetNotesLogPage(NotesLogFilter filter)
        {
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
