/*
 * Returns pages of passwords by invoking the reflected GetPasswordsPage of the inherited Type with
 * the filter. The MethodInfo and the target object are cached on first access and shared by all
 * later calls on this instance.
 */
using System;
using System.Reflection;
using System.Web;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Passwords;

namespace TalleRex.WebPortal.Code.PortalModules.Documentation.Passwords
{
    public class PasswordsPortalModulesData : BasePortalModulesData
    {
        public PasswordsPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.Documentation.Passwords.PasswordsDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetPasswordsPage";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Gets Passwords paged
        /// </summary>
        /// <param name="filter">Filter</param>
        public PageDataTableModel GetPasswordsPage(PasswordsFilter filter)
        {
            // A null filter is still passed as the single argument. Any exception inside the
            // target arrives wrapped in a TargetInvocationException.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
