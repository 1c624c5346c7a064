/*
 * Gateway environments 0 to 3; Sandbox is the default 0.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    public enum WellsFargoEnvironment
    {
        Sandbox,
        Validation,
        Production,
        Qwinsndbx
    }
}
