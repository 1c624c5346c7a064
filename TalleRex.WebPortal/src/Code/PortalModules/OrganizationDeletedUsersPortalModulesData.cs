/*
 * Invokes a method, looked up by its string name, on a class loaded from another assembly at run
 * time, passing a deleted-users filter and returning a PageDataTableModel. Method and instance are
 * each created on first read and kept in fields, so every call on one object reuses them.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class OrganizationDeletedUsersPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetOrganizationDeletedUsersPaged";

		public OrganizationDeletedUsersPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.OrganizationDeletedUsersDataTable")
		{
		}

		protected MethodInfo GetMethod
		{
			get
			{
				if (_getMethod == null)
				{
					// Only a public method with exactly this name is found. Null results are not
					// cached, and several overloads with this name make the lookup throw.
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




		public PageDataTableModel GetOrganizationDeletedUsersPaged(OrganizationDeletedUsersFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// The filter must fit the target's single parameter. If the returned object is not a
			// PageDataTableModel, the cast throws InvalidCastException.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
