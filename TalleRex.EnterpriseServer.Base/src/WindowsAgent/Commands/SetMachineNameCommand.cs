/*
 * Carries the new machine name as one unchecked string.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class SetMachineNameCommand
    {
        public string Name { get; set; }
    }
}
