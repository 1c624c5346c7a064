/*
 * Turns an assembly name and a full type name into a loaded Assembly and Type the first time each
 * is read. Each result is kept in a field, so later reads skip the lookup. Derived classes build
 * their reflection calls on the Type property.
 */
using System;
using System.Reflection;
using System.Web;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public abstract class BasePortalModulesData
	{
		private readonly string _assemblyName;
		private readonly string _className;
		private Assembly _assembly;
		private Type _type;

		public BasePortalModulesData(string assemblyName, string className)
		{
			this._assemblyName = assemblyName;
			this._className = className;
		}

		protected Assembly Assembly
		{
			get
			{
				if (_assembly == null)
				{
					_assembly = Assembly.Load(_assemblyName);
				}

				return _assembly;
			}
		}

		protected Type Type
		{
			get
			{
				if (_type == null)
				{
					// Assembly.GetType returns null when the assembly has no type with this full
					// name. Because null is not stored, that lookup runs again on every read.
					_type = Assembly.GetType(_className);
				}

				return _type;
			}
		}
	}
}
