/*
 * Passes a filter to a method, found by its string name, on a class loaded from another assembly
 * at run time, and returns the result cast to PageDataTableModel. The first call resolves the type
 * through the base class, then caches the MethodInfo and one instance that every later call
 * reuses.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class SettingsRDSUsersPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetRDSUsersPaged";

		public SettingsRDSUsersPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.SettingsRDSUsersDataTable")
		{
		}

		protected MethodInfo GetMethod
		{
			get
			{
				if (_getMethod == null)
				{
					// Matches public methods with exactly this name. A missing name gives null and
					// overloads throw AmbiguousMatchException.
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




		public PageDataTableModel GetRDSUsersPaged(SettingsRDSUsersFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// A null filter is passed as null. Any return type other than PageDataTableModel makes
			// the cast throw.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
