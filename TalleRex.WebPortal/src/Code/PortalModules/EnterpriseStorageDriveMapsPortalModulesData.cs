/*
 * Forwards a drive-map filter to a method on a class resolved by name at run time and returns the
 * result as a PageDataTableModel. The method lookup and the target instance are created once per
 * object and then reused, so repeated calls share the same instance.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class EnterpriseStorageDriveMapsPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetEnterpriseDriveMapsPaged";

		public EnterpriseStorageDriveMapsPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.EnterpriseStorageDriveMapsDataTable")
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
					// Activator.CreateInstance needs the resolved type to have a public
					// parameterless constructor. It throws if Type is null.
					_classObject = Activator.CreateInstance(Type);
				}

				return _classObject;
			}
		}




		public PageDataTableModel GetEnterpriseDriveMapsPaged(EnterpriseStorageDriveMapsFilter filter)
		{
			object[] methodParams = new object[] { filter };
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
