/*
 * Returns a paged list of virtual machines by invoking GetVirtualMachines with a VdcHomeFilter on
 * a reflected data-table class.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.VPS2016;

namespace TalleRex.WebPortal.Code.PortalModules.VPS2016
{
    public class VdcHomePortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetVirtualMachines";

        private MethodInfo _getMethod;
        private object _classObject;

        public VdcHomePortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.VPS2016.VdcHomeDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // The method is cached after the first lookup.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            // Creation is lazy, so constructing the wrapper does not create the target; the first
            // data call does.
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetVirtualMachines(VdcHomeFilter filter)
        {
            object[] invokeParams = { filter };
            // Target exceptions come back wrapped in TargetInvocationException.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
