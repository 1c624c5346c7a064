/*
 * Reaches a method on a class loaded at run time by way of its string name, passes the caller's
 * filter, and returns the result as a PageDataTableModel. The MethodInfo and the single target
 * instance are resolved once per object and reused by every later call.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class LyncUserPlansPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetLyncUserPlans";

		public LyncUserPlansPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.LyncUserPlansDataTable")
		{
		}

		protected MethodInfo GetMethod
		{
			get
			{
				if (_getMethod == null)
				{
					// A missing method gives null. Null is not stored, so each call repeats the
					// lookup and then fails at Invoke with NullReferenceException.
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




		public PageDataTableModel GetLyncUserPlans(LyncUserPlansFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// The filter is the sole argument. The target's declared parameter must accept it, and
			// any other return type makes the cast throw.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
