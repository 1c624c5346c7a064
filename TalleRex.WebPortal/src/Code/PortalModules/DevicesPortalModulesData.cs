/*
 * Gives a typed entry point to a method on a class that is only loaded at run time. The
 * constructor names the assembly and class, and the base class resolves them. GetMethod and
 * ClassObject each cache their result in a field on first read. GetDevicesPage passes its filter
 * through reflection and casts the returned object back to PageDataTableModel.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class DevicesPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;
        private readonly string _getMethodName = "GetDevicesPage";

        public DevicesPortalModulesData() :
            base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.DevicesDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get
            {
                if (_getMethod == null)
                {
                    // Type.GetMethod finds only a public method with exactly this name. It throws
                    // AmbiguousMatchException if the name is overloaded. It returns null if the
                    // name is absent, which makes the Invoke in GetDevicesPage throw.
                    _getMethod = Type.GetMethod(_getMethodName);
                }

                return _getMethod;
            }
        }

        protected object ClassObject
        {
            get
            {
                if (_classObject == null)
                {
                    _classObject =  Activator.CreateInstance(Type);
                }

                return _classObject;
            }
        }




        public PageDataTableModel GetDevicesPage(DevicesFilter filter)
        {
            object[] methodParams = new object[] { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
        }
    }
}
