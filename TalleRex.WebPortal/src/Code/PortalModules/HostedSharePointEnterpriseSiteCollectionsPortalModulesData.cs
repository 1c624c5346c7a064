/*
 * Passes a site-collection filter by reflection to a method named in _getMethodName on a class
 * loaded at run time. The reflected result is cast to PageDataTableModel. The MethodInfo and a
 * single target instance are cached on first read, so repeated calls reuse them and only build a
 * new argument array.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class HostedSharePointEnterpriseSiteCollectionsPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		private object _classObject;
		private readonly string _getMethodName = "GetSharePointEnterpriseSiteCollectionPaged";

		public HostedSharePointEnterpriseSiteCollectionsPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.HostedSharePointEnterpriseSiteCollectionsDataTable")
		{
		}

		protected MethodInfo GetMethod
		{
			get
			{
				if (_getMethod == null)
				{
					// Null is returned if the resolved class has no public method with this name.
					// Because null is not cached, the lookup repeats and the Invoke below throws.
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




		public PageDataTableModel GetSharePointEnterpriseSiteCollectionPaged(HostedSharePointEnterpriseSiteCollectionsFilter filter)
		{
			object[] methodParams = new object[] { filter };
			// The filter must be assignable to the target's single parameter. Errors from inside
			// the target surface as TargetInvocationException.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
