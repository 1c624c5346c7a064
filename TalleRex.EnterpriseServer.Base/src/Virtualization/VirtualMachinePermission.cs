/*
 * Declares a class with no members beyond an empty parameterless constructor.
 */
using System.Security.AccessControl;

namespace TalleRex.EnterpriseServer.Base.Virtualization
{
    public class VirtualMachinePermission
    {
        public VirtualMachinePermission()
        {
        }
    }
}
