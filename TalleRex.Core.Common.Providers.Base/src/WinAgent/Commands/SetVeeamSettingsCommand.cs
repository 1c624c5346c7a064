/*
 * Carries one connection string as its only member.
 */
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public class SetVeeamSettingsCommand
    {
        public string ConnectionString { get; set; }
    }
}
