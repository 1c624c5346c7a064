/*
 * Gives typed access to a paged lookup that lives on a class resolved from its assembly and type
 * name at run time. The first call resolves the method by name and constructs the target. Later
 * calls reuse both and only wrap the filter in an argument array before invoking.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class EnterpriseStoragePersonalFoldersModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetPersonalFoldersPaged";

		public EnterpriseStoragePersonalFoldersModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.EnterpriseStoragePersonalFoldersDataTable")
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




		public PageDataTableModel GetPersonalFoldersPaged(EnterpriseStoragePersonalFoldersFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// Invoke runs the method on the cached instance. Errors raised inside it surface as
			// TargetInvocationException, not as the original exception type.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
