/*
 * Carries a machine name string as its only member.
 */
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public class SetMachineNameCommand
    {
        public string Name { get; set; }
    }
}
