/*
 * Retrieves a single execution log record through reflection, invoking GetExecutionLogRecords on
 * an instance of the same data-table type name that ESPortalModulesData uses.
 */
using System;
using TalleRex.WebPortal.Models;
using System.Reflection;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class ExecutionLogRecordPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetExecutionLogRecords";

        private MethodInfo _getMethod;
        private object _classObject;

        public ExecutionLogRecordPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ESDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            // The instance is created once per wrapper with the type's public parameterless
            // constructor and reused for every later call.
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public AuditModalExecutionLogRecord GetExecutionLogRecord(string recordId)
        {
            object[] invokeParams = { recordId };
            // A null result passes through the cast as null.
            return (AuditModalExecutionLogRecord)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
