/*
 * Registrar environment, Test (0) or Prod (1); the default is Test.
 */
namespace TalleRex.Providers.Base.DomainRegistrar
{
    public enum DomainRegistrarEnv
    {
        Test,
        Prod
    }
}
