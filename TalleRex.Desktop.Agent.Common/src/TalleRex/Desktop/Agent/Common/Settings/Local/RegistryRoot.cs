/*
 * Picks a registry hive; LocalMachine is 0, the enum's default value.
 */
namespace TalleRex.Desktop.Agent.Common.Settings.Local
{
    public enum RegistryRoot
    {
        LocalMachine,
        CurrentUser
    }
}
