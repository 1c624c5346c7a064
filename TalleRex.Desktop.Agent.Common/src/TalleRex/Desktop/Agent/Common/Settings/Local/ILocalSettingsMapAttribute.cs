/*
 * Reads and writes one setting string, with a flag that selects encrypted handling.
 */
namespace TalleRex.Desktop.Agent.Common.Settings.Local
{
    public interface ILocalSettingsMapAttribute
    {
        string Get(bool encrypted);

        void Set(string value, bool encrypted);
    }
}
