/*
 * Calls a parameterless method, named in _getMethodName, on a class loaded at run time, and
 * returns the result cast to PageDataTableModel. The method lookup and the one target instance are
 * created on first use and kept for later calls.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class UserSpacesPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetMyPackages";

		public UserSpacesPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.UserSpacesDataTable")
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
					_classObject = Activator.CreateInstance(Type);
				}

				return _classObject;
			}
		}




		public PageDataTableModel GetMyPackages()
		{
			// The empty argument array requires a target with no parameters, or Invoke throws
			// TargetParameterCountException. A null result is returned as null.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, new object[] { });
		}
	}
}
