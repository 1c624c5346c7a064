/*
 * Fetches settings pages through reflection, looking up the target method by a name supplied at
 * each call instead of caching one MethodInfo.
 */
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System;
using System.Reflection;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class SettingsModulesData: BasePortalModulesData
    {
        private object _classObject;

        public SettingsModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.SettingsModulesDataTable")
        {
        }

        protected MethodInfo GetMethod(string methodName)
        {
            // The result is not cached, so every call repeats the reflection lookup; an unknown
            // name yields null.
            return Type.GetMethod(methodName);
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetO365Settings(O365SettingsFilter filter)
        {
            object[] invokeParams = { filter };
            // The string literal must match the target's public method name exactly.
            return (PageDataTableModel)GetMethod("GetO365Settings").Invoke(ClassObject, invokeParams);
        }
    }
}
