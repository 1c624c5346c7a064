/*
 * Forwards a storage-usage filter to a method, found by name, on a class loaded by name at run
 * time, and returns the result as a PageDataTableModel. The base class resolves the type. This
 * class caches the method and one instance the first time each is read, and every later call
 * reuses them.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class HostedSharePointEnterpriseStorageUsagePortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetSharePointEnterpriseDataUsage";

		public HostedSharePointEnterpriseStorageUsagePortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.HostedSharePointEnterpriseStorageUsageDataTable")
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
					// Needs a public parameterless constructor on the resolved type. The instance
					// then lives as long as this object and serves every call.
					_classObject = Activator.CreateInstance(Type);
				}

				return _classObject;
			}
		}




		public PageDataTableModel GetSharePointEnterpriseDataUsage(HostedSharePointEnterpriseStorageUsageFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// The one-element array carries the filter, which may be null. The cast throws if the
			// target returns something other than a PageDataTableModel.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
