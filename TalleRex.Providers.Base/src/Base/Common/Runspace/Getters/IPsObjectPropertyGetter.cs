/*
 * Contract for reading a named property value from a PSObject.
 */
using System.Management.Automation;

namespace TalleRex.Providers.Base.Common.Runspace.Getters
{
    public interface IPsObjectPropertyGetter
    {
        object Get(PSObject item, string propertyName);
    }
}
