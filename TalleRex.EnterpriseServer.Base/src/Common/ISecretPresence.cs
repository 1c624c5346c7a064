/*
 * Tells whether a secret is stored under a flag name, returning only a bool.
 */
namespace TalleRex.EnterpriseServer.Base.Common
{
    public interface ISecretPresence
    {
        bool IsSecretStored(string flagName);
    }
}
