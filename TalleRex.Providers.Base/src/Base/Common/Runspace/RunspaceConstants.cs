/*
 * Holds the PowerShell null literal for use in generated script text.
 */
namespace TalleRex.Providers.Base.Common.Runspace
{
    public class RunspaceConstants
    {
        public const string Null = "$null";
    }
}
