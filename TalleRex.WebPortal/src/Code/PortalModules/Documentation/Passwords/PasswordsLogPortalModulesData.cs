/*
 * Reads pages of the passwords log through reflection. The filter is passed to GetPasswordsLogPage
 * on an instance of the inherited Type, which is made once and reused.
 */
using System;
using System.Reflection;
using System.Web;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Passwords;

namespace TalleRex.WebPortal.Code.PortalModules.Documentation.Passwords
{
    public class PasswordsLogPortalModulesData : BasePortalModulesData
    {
        public PasswordsLogPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.Documentation.Passwords.PasswordsLogDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        /// <summary>
        /// Type.GetMethod throws AmbiguousMatchException if the target has more than one public
        /// overload with this name.
        /// </summary>
        readonly string _getMethodName = "GetPasswordsLogPage";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Gets Passwords Log paged
        /// </summary>
        /// <param name="filter">Filter</param>
        public PageDataTableModel GetPasswordsLogPage(PasswordsLogFilter filter)
        {
            // If the result is not a PageDataTableModel, the cast throws InvalidCastException.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
