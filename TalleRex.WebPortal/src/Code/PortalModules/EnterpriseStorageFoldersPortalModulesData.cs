/*
 * Calls a method, found by its string name, on one lazily created instance of a class loaded
 * through the base class. The caller's filter is passed in and the reflected result is cast to
 * PageDataTableModel. The MethodInfo and instance are fetched once and reused on every later call
 * from this object.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class EnterpriseStorageFoldersPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetEnterpriseFoldersPaged";

		public EnterpriseStorageFoldersPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.EnterpriseStorageFoldersDataTable")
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




		public PageDataTableModel GetEnterpriseFoldersPaged(EnterpriseStorageFoldersFilter filter)
		{
			// The filter is the only argument. The target must take exactly one parameter that
			// accepts this filter type. A null filter is passed through as a null argument.
			object[] methodParams = new object[] { filter };
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
