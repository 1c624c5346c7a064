/*
 * Provides paged DNS record data by reflecting into a data-table class and invoking
 * GetRawDnsRecords with the given filter.
 */
using System;
using TalleRex.WebPortal.Models;
using System.Reflection;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    public class DnsRecordsPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetRawDnsRecords";

        private MethodInfo _getMethod;
        private object _classObject;


        public DnsRecordsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.DnsRecordsDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // The method is cached on first success, so later requests skip the reflection lookup.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            // The instance is built with Activator.CreateInstance, which requires a public
            // parameterless constructor on the target.
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetRawDnsRecords(DnsRecordsFilter filter)
        {
            object[] invokeParams = { filter };
            // Errors thrown by the target arrive as TargetInvocationException.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
