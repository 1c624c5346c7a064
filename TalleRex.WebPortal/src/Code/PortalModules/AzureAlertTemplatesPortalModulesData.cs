/*
 * Gets a page of table data without a compile-time reference to the class that produces it. The
 * base class loads that class by assembly and type name. This class then looks up the public
 * method named in _getMethodName and creates one instance of the class. Both are cached on first
 * use, so each later call to GetAzureAlertTemplatesPage only builds the argument array and
 * invokes.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class AzureAlertTemplatesPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetAzureAlertTemplatesPage";

		public AzureAlertTemplatesPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.AzureAlertTemplatesDataTable")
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




		public PageDataTableModel GetAzureAlertTemplatesPage(AzureAlertTemplatesFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// Any exception thrown inside the target method reaches the caller wrapped in a
			// TargetInvocationException. A return value that is not a PageDataTableModel makes the
			// cast throw.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
