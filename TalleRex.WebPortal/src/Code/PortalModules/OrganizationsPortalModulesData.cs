/*
 * Gives typed access to a method on a class loaded by name at run time. The caller's filter is
 * passed through reflection and the result is cast back to PageDataTableModel. Lookup of the
 * method and construction of the target happen once per object, and the results are reused by
 * every later call.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class OrganizationsPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetOrganizationsPaged";

		public OrganizationsPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.OrganizationsDataTable")
		{
		}

		protected MethodInfo GetMethod
		{
			get
			{
				if (_getMethod == null)
				{
					// Null is returned if the class has no public method with this name. The
					// lookup then repeats on each call and the Invoke below throws.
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
					_classObject = Activator.CreateInstance(Type);
				}

				return _classObject;
			}
		}




		public PageDataTableModel GetOrganizationsPaged(OrganizationsFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// The single filter argument may be null. A return value of another type makes the
			// cast throw InvalidCastException.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
