/*
 * Names the two credential fields: Username (0) and Password (1).
 */
namespace TalleRex.Desktop.Agent.Common.Settings.Local
{
    public enum CredentialServiceField
    {
        Username,
        Password
    }
}
