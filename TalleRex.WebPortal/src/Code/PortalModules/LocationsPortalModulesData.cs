/*
 * Calls a method, named in _getMethodName, on a runtime-loaded class with the caller's locations
 * filter, and casts the result to PageDataTableModel. The method lookup and the target instance
 * are made on first use and held in fields, so later calls skip both steps.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class LocationsPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetOrganizationLocations";

		public LocationsPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.LocationsDataTable")
		{
		}

		protected MethodInfo GetMethod
		{
			get
			{
				if (_getMethod == null)
				{
					// Matches public methods only. If the name is overloaded on the target type,
					// this throws AmbiguousMatchException.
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




		public PageDataTableModel GetOrganizationLocations(LocationsFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// The target must accept exactly one argument of the filter's type. Exceptions inside
			// it arrive wrapped in TargetInvocationException.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
