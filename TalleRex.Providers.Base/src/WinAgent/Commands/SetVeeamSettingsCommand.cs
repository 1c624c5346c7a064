/*
 * A plain class carrying a single connection string, with no data-contract attributes.
 */
namespace TalleRex.Providers.WinAgent.Commands
{
    
    public class SetVeeamSettingsCommand
    {
        public string ConnectionString { get; set; }
    }
}
