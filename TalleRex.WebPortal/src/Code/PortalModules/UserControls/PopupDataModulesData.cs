using System;
using System.Collections.Generic;
using System.Reflection;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code.PortalModules.UserControls
{
    /// <summary>
    /// Adapter of the popups' drop-down data: calls PopupDataTable.GetServiceLevels in the modules assembly by reflection.
    /// </summary>
    public class PopupDataModulesData : BasePortalModulesData
    {
        private readonly string _getServiceLevelsMethodName = "GetServiceLevels";

        private MethodInfo _getServiceLevelsMethod;
        private object _classObject;

        public PopupDataModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.UserControls.PopupDataTable")
        {
        }

        protected MethodInfo GetServiceLevelsMethod
        {
            get { return _getServiceLevelsMethod ?? (_getServiceLevelsMethod = Type.GetMethod(_getServiceLevelsMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public IEnumerable<KoDropdownModel> GetServiceLevels()
        {
            return (IEnumerable<KoDropdownModel>)GetServiceLevelsMethod.Invoke(ClassObject, new object[0]);
        }
    }
}
