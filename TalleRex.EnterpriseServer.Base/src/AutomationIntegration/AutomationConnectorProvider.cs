/*
 * Automation platform a connector targets, with explicit values 0 and 1.
 */
namespace TalleRex.EnterpriseServer.Base.AutomationIntegration
{
    public enum AutomationConnectorProvider
    {
        PowerAutomate = 0,
        Zapier = 1
    }
}
