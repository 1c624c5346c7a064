using System.Management.Automation;

namespace TalleRex.Core.Common.Runspace.Getters
{
    /// <summary>
    /// A property getter interface.
    /// </summary>
    public interface IPsObjectPropertyGetter
    {
        /// <summary>
        /// Returns an object, so callers must cast the result and handle a value that may be
        /// absent.
        /// </summary>
        object Get(PSObject item, string propertyName);
    }
}
