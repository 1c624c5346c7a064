/*
 * Opens a PowerShell runspace with the AzureAD and AzureRM modules and signs a partner account
 * into one tenant. ConnectToAzure first connects to Azure Resource Manager. It tries
 * Connect-AzureRmAccount and falls back to Add-AzureRmAccount if that call throws. It then runs
 * Connect-AzureAD on the same runspace, with a new credential built from the same password.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;

using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.MicrosoftOnline
{
    [System.Obsolete]
    public class AzureRunspaceHelper : RunspaceHelper
    {
        public Runspace OpenRunspace()
        {
            return base.OpenRunspace(new string[] { "AzureAD", "AzureRM.Profile", "AzureRM.Resources" });
        }

        public Runspace ConnectToAzure(Runspace runspace, OrganizationO365Settings o365Settings, string partnerUserName, string partnerPassword, out object[] errors)
        {
            var securedPassword = GetSecureString(partnerPassword);
            var credential = new PSCredential(partnerUserName, securedPassword);

            try
            {
                var command = new Command("Connect-AzureRmAccount");
                command.Parameters.Add("Credential", credential);
                command.Parameters.Add("TenantId", o365Settings.TenantId);

                ExecuteShellCommand(runspace, command, false, out errors);
            }
            catch (System.Exception)
            {
                // Reached only when the Connect-AzureRmAccount attempt throws; the retry uses the
                // same user, password and tenant.
                credential = new PSCredential(partnerUserName, securedPassword);

                var command = new Command("Add-AzureRmAccount");
                command.Parameters.Add("Credential", credential);
                command.Parameters.Add("TenantId", o365Settings.TenantId);

                ExecuteShellCommand(runspace, command, false, out errors);
            }


            credential = new PSCredential(partnerUserName, securedPassword);

            var commandAzure = new Command("Connect-AzureAD");
            commandAzure.Parameters.Add("Credential", credential);
            commandAzure.Parameters.Add("TenantId", o365Settings.TenantId);


            // Each call overwrites errors, so the caller sees only what Connect-AzureAD reported.
            ExecuteShellCommand(runspace, commandAzure, false, out errors);

            return runspace;
        }
    }
}
