/*
 * Invokes a method named in _getUserDataMethodName, with the caller's filter, on a class loaded by
 * name at run time, and returns the result cast to PageDataTableModel. GetUserDataMethod and
 * ClassObject each fill their field on first read, so repeated calls reuse the same method and
 * instance.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class UserCustomersPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getUserDataMethod;
		private object _classObject;
		private readonly string _getUserDataMethodName = "GetUsersPage";

		public UserCustomersPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.UserCustomersDataTable")
		{
		}

		protected MethodInfo GetUserDataMethod
		{
			get
			{
				if (_getUserDataMethod == null)
				{
					_getUserDataMethod = Type.GetMethod(_getUserDataMethodName);
				}

				return _getUserDataMethod;
			}
		}

		protected object ClassObject
		{
			get
			{
				if (_classObject == null)
				{
					// Built once through the resolved type's public parameterless constructor. It
					// throws if the type was not found.
					_classObject = Activator.CreateInstance(Type);
				}

				return _classObject;
			}
		}




		public PageDataTableModel GetUsersPage(UserCustomersFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// The filter is the single argument and must match the target's one parameter.
			// Failures inside the target arrive as TargetInvocationException.
			return (PageDataTableModel)GetUserDataMethod.Invoke(ClassObject, methodParams);
		}
	}
}
