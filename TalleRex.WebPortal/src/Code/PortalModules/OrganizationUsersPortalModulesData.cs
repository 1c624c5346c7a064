/*
 * Sends a user filter by reflection to a method named in _getMethodName on a class resolved at run
 * time, and returns the result cast to PageDataTableModel. The base class provides the Type. The
 * MethodInfo and a single instance are cached on first use, so each later call only builds the
 * argument array.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class OrganizationUsersPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetOrganizationUsersPage";

		public OrganizationUsersPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.OrganizationUsersDataTable")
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
					// One instance per object, built through a public parameterless constructor,
					// serves every call to GetOrganizationUsersPage.
					_classObject = Activator.CreateInstance(Type);
				}

				return _classObject;
			}
		}




		public PageDataTableModel GetOrganizationUsersPage(OrganizationUsersFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// The target must take exactly one parameter that accepts this filter. Exceptions
			// thrown inside it are wrapped in TargetInvocationException.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
