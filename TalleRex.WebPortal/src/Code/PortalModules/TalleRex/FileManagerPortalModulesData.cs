/*
 * Lists files page by page by invoking GetFiles through reflection on a data-table instance that
 * is created once per wrapper and then reused.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    public class FileManagerPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetFiles";

        private MethodInfo _getMethod;
        private object _classObject;


        public FileManagerPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.FileManagerDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // Default binding flags are used, so public static and public instance methods named
            // GetFiles both qualify.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetFiles(FileManagerFilter filter)
        {
            object[] invokeParams = { filter };
            // Because only the filter is passed, the target must take exactly one compatible
            // parameter, or Invoke throws.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
