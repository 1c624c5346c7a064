/*
 * Serves pages of security group rows by calling a method found by name on a data table class from
 * the modules library. GetMethod and ClassObject fill their fields on first use.
 * GetOrganizationSecurityGroupsPaged reads both, invokes the method with its filter and casts the
 * result to PageDataTableModel.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    /// <summary>
    /// Adapter for security groups. It calls GetOrganizationSecurityGroupsPaged by reflection.
    /// </summary>
    public class OrganizationSecurityGroupsPortalModulesData : BasePortalModulesData
	{
		private MethodInfo _getMethod;
		/// <summary>
		/// Every call through this adapter uses this one instance, so any state the target keeps
		/// carries over between calls.
		/// </summary>
		private object _classObject;
		private readonly string _getMethodName = "GetOrganizationSecurityGroupsPaged";

		public OrganizationSecurityGroupsPortalModulesData() :
			base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.OrganizationSecurityGroupsDataTable")
		{
		}

		protected MethodInfo GetMethod
		{
			get
			{
				if (_getMethod == null)
				{
					// Case-sensitive lookup of public methods only.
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




		public PageDataTableModel GetOrganizationSecurityGroupsPaged(OrganizationSecurityGroupsFilter filter)
		{
			// The argument must match the target's single parameter.
			object[] methodParams = new object[] { filter };
			// A null result passes through the cast as null. Any other type makes it throw
			// InvalidCastException.
			return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
		}
	}
}
