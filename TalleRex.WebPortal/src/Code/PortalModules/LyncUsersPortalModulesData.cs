/*
 * Routes a filter through reflection to the method named in _getMethodName on a class loaded by
 * name at run time, and returns the result cast to PageDataTableModel. The first call resolves and
 * caches both the method and one target instance, and later calls reuse both.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class LyncUsersPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetLyncUsersPaged";

		public LyncUsersPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.LyncUsersDataTable")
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
					// Created through the public parameterless constructor of the resolved type.
					// It throws if the base class returned a null Type.
					_classObject = Activator.CreateInstance(Type);
				}

				return _classObject;
			}
		}




		public PageDataTableModel GetLyncUsersPaged(LyncUsersFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// A null filter is passed as a null argument. Failures inside the target come back as
			// TargetInvocationException.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
