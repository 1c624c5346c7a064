/*
 * Returns one log record by invoking, through reflection, a public method named GetLogRecords on a
 * lazily created instance of the data-table class named in the base constructor call.
 */
using System;
using TalleRex.WebPortal.Models;
using System.Reflection;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class ESPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetLogRecords";

        private MethodInfo _getMethod;
        private object _classObject;

        public ESPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ESDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public AuditModalLogRecord GetLogRecord(string recordId)
        {
            object[] invokeParams = { recordId };
            // The record id is wrapped in a one-element array for Invoke; the result must be an
            // AuditModalLogRecord or null, otherwise the cast throws InvalidCastException.
            return (AuditModalLogRecord)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
