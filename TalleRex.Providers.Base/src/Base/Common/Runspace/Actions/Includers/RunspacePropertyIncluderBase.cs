/*
 * Base includer that leaves the lookup of a single item to GetSingle and handles collections
 * itself.
 */
using System;
using System.Collections;
using System.Management.Automation;

namespace TalleRex.Providers.Base.Common.Runspace.Actions.Includers
{
    public abstract class RunspacePropertyIncluderBase : IRunspacePropertyIncluder
    {
        protected abstract object GetSingle(object value);

        public virtual object Get(object values, Type targetType)
        {
            // A PSObject wrapping an enumerable becomes a new targetType instance, which must
            // implement IList and have a parameterless constructor. Each item goes through
            // GetSingle and null results are dropped, so three items with one null result give a
            // two-element list.
            if (values is PSObject && (values as PSObject).BaseObject is IEnumerable)
            {
                IList list = (IList)Activator.CreateInstance(targetType);

                foreach (var item in (values as PSObject).BaseObject as IEnumerable)
                {
                    var include = GetSingle(item);

                    if (include != null)
                    {
                        list.Add(include);
                    }
                }

                return list;
            }

            // Everything else, including null, is passed straight to GetSingle.
            return GetSingle(values);
        }
    }
}
