/*
 * A plain class carrying a single Name string, with no data-contract attributes.
 */
namespace TalleRex.Providers.WinAgent.Commands
{
    public class SetMachineNameCommand
    {
        public string Name { get; set; }
    }
}
