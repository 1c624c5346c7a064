/*
 * Calls, through reflection, a method named in _getMethodName on a class resolved from its
 * assembly and type name at run time. The caller's filter is passed in and the result is cast to
 * PageDataTableModel. The method and the one target instance are cached on first read and reused
 * afterward.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class RDSServersPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetRDSServersPaged";

		public RDSServersPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.RDSServersDataTable")
		{
		}

		protected MethodInfo GetMethod
		{
			get
			{
				if (_getMethod == null)
				{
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
					// Needs a public parameterless constructor on the resolved type. This instance
					// is shared by every call on this object.
					_classObject = Activator.CreateInstance(Type);
				}

				return _classObject;
			}
		}




		public PageDataTableModel GetRDSServersPaged(RDSServersFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// The target must declare one parameter accepting the filter. Errors inside it surface
			// as TargetInvocationException.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
