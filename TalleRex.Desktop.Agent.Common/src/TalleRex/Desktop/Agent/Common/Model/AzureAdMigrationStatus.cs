/*
 * Azure AD migration states: Disabled is 0, and later members take 1 through 8 in declaration
 * order, so reordering them changes their numbers.
 */
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security.Tokens;

namespace TalleRex.Desktop.Agent.Common.Model
{
    public enum AzureAdMigrationStatus
    {
        Disabled = 0,
        Enabled,
        StartingError,
        Started,
        Completed,
        CopyCompleted,
        MigrationError,
        PreflightPassed,
        DeviceReregistered,
    }
}
