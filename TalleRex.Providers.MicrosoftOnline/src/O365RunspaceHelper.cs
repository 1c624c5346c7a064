/*
 * Builds PowerShell runspaces for Microsoft 365 administration and connects them to MSOnline,
 * Azure AD, SharePoint Online or Exchange Online. Each Connect or Open method takes an open
 * runspace and runs one or more cmdlets on it through the base ExecuteShellCommand. It returns
 * that same runspace and leaves failures in errors for the caller to check. Where a method runs
 * several cmdlets, errors holds the result of the last one it ran.
 */
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.MicrosoftOnline
{
    public class O365RunspaceHelper : RunspaceHelper
    {
        public Runspace OpenRunspace()
        {
            return base.OpenRunspace(new[] { "MSOnline", "PartnerCenter" });
        }

        /// <summary>
        /// Loads the same modules as the parameterless overload, plus one extra module as the third
        /// entry.
        /// </summary>
        public Runspace OpenRunspace(string additionalModule)
        {
            return base.OpenRunspace(new[] { "MSOnline", "PartnerCenter", additionalModule });
        }

        /// <summary>
        /// Has two sign-in paths. With usingRefreshToken false, only username and password are
        /// used. Otherwise the app client id, client secret and refresh token obtain access tokens,
        /// and username and password are ignored.
        /// </summary>
        public Runspace ConnectToMsol(Runspace runspace, string username, string password, out object[] errors, string appClientId, string appClientSecret, string refreshToken, bool usingRefreshToken)
        {
            //Connecting to MS Online Service
            if (!usingRefreshToken)
            {
                var securedPassword = GetSecureString(password);
                var credential = new PSCredential(username, securedPassword);

                var command = new Command("Connect-MsolService");
                command.Parameters.Add("Credential", credential);
                ExecuteShellCommand(runspace, command, false, out errors);

                return runspace;
            }

            // The app client id and secret form the credential passed to New-PartnerAccessToken.
            var securedClientSecret = GetSecureString(appClientSecret);
            var credentialPartner = new PSCredential(appClientId, securedClientSecret);

            var partnerTokenCommand = new Command("New-PartnerAccessToken");
            partnerTokenCommand.Parameters.Add("Credential", credentialPartner);
            partnerTokenCommand.Parameters.Add("RefreshToken", refreshToken);
            partnerTokenCommand.Parameters.Add("Resource", "https://graph.windows.net");
            partnerTokenCommand.Parameters.Add("ServicePrincipal");


            // FirstOrDefault yields null when the cmdlet returns nothing, and the ?. below then
            // passes a null token instead of throwing.
            var partnerToken = ExecuteShellCommand(runspace, partnerTokenCommand, false, out errors).FirstOrDefault();


            // Requests a second token from the same refresh token, this time for Microsoft Graph;
            // this call replaces the errors from the Azure AD Graph request.
            partnerTokenCommand = new Command("New-PartnerAccessToken");
            partnerTokenCommand.Parameters.Add("Credential", credentialPartner);
            partnerTokenCommand.Parameters.Add("RefreshToken", refreshToken);
            partnerTokenCommand.Parameters.Add("Resource", "https://graph.microsoft.com");
            partnerTokenCommand.Parameters.Add("ServicePrincipal");


            var partnerTokenRes = ExecuteShellCommand(runspace, partnerTokenCommand, false, out errors).FirstOrDefault();

            var connectToMsolCommand = new Command("Connect-MsolService");
            // The Azure AD Graph token fills AdGraphAccessToken and the Microsoft Graph token
            // fills MsGraphAccessToken.
            connectToMsolCommand.Parameters.Add("AdGraphAccessToken", partnerToken?.Properties["AccessToken"].Value);
            connectToMsolCommand.Parameters.Add("MsGraphAccessToken", partnerTokenRes?.Properties["AccessToken"].Value);


            ExecuteShellCommand(runspace, connectToMsolCommand, false, out errors);

            return runspace;
        }

        public Runspace ConnectToAzureAD(Runspace runspace, string tenantId, string tenantAdminName, string tenantAdminPassword, out object[] errors)
        {
            var securedPassword = GetSecureString(tenantAdminPassword);
            var credential = new PSCredential(tenantAdminName, securedPassword);

            var command = new Command("Connect-AzureAD");
            command.Parameters.Add("TenantId", tenantId);
            command.Parameters.Add("Credential", credential);
            ExecuteShellCommand(runspace, command, false, out errors);

            return runspace;
        }

        [System.Obsolete]
        public Runspace ConnectToSPOService(Runspace runspace, string username, string password, out object[] errors)
        {
            //Importing SPO Module
            var command = new Command("Import-Module");
            // Loads the SharePoint module by name; the block below retries with the install path
            // under Program Files only if this import reports errors.
            command.Parameters.Add("Name", "Microsoft.Online.Sharepoint.PowerShell");
            ExecuteShellCommand(runspace, command, out errors);

            if (errors.Length != 0)
            {
                command = new Command("Import-Module");
                command.Parameters.Add("Name", System.Environment.ExpandEnvironmentVariables("%ProgramFiles%") + "\\SharePoint Online Management Shell\\Microsoft.Online.Sharepoint.PowerShell");
                ExecuteShellCommand(runspace, command, out errors);

                if (errors.Length != 0)
                {
                    // Both imports failed, so the method returns without connecting, and errors
                    // holds the failures from the path import.
                    return runspace;
                }

                TalleRex.Core.Log.WriteInfo("Module Microsoft.Online.Sharepoint.PowerShell loaded by path");
            }

            //Connecting to Sharepoint
            var securedPassword = GetSecureString(password);
            var credential = new PSCredential(username, securedPassword);

            var st = username.Split('@');
            var tenantName = st[1].Split('.')[0];

            command = new Command("Connect-SPOService");
            command.Parameters.Add("url", "https://" + tenantName + "-admin.sharepoint.com");
            command.Parameters.Add("Credential", credential);
            ExecuteShellCommand(runspace, command, false, out errors);

            return runspace;
        }

        public Runspace OpenExchangeOnlineSession(Runspace runspace, string username, string password, string tenantDomain, out object[] errors)
        {
            var securedPassword = GetSecureString(password);
            var credential = new PSCredential(username, securedPassword);

            var command = new Command("New-PSSession");
            command.Parameters.Add("ConfigurationName", "Microsoft.Exchange");
            // With a tenant domain, the session targets that organization through DelegatedOrg; a
            // null or empty domain uses the plain endpoint.
            command.Parameters.Add(
                "ConnectionUri",
                !string.IsNullOrEmpty(tenantDomain) ? "https://outlook.office365.com/powershell-liveid?DelegatedOrg=" + tenantDomain : "https://outlook.office365.com/powershell-liveid/");
            command.Parameters.Add("Credential", credential);
            command.Parameters.Add("Authentication", "Basic");
            command.Parameters.Add("AllowRedirection");

            var results = ExecuteShellCommand(runspace, command, false, out errors);
            // Without a session there is nothing to import, so errors from New-PSSession end the
            // method here.
            if (errors.Length != 0)
            {
                return runspace;
            }

            var importCommand = new Command("Import-PSSession");
            // The first object New-PSSession returned is taken as the session.
            importCommand.Parameters.Add("Session", results.FirstOrDefault());
            // AllowClobber lets imported commands replace commands of the same name already in the
            // runspace.
            importCommand.Parameters.Add("AllowClobber");

            ExecuteShellCommand(runspace, importCommand, false, out errors);
            return runspace;
        }

        /// <summary>
        /// Opens a runspace with MSOnline and PartnerCenter and imports the given names in one
        /// Import-Module call. Returns true only when that import reports no errors, and false on
        /// errors or any exception.
        /// </summary>
        public bool AreModulesInstalled(string[] modules)
        {
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                var command = new Command("Import-Module");
                command.Parameters.Add("Name", modules);
                ExecuteShellCommand(runspace, command, out var errors);

                return !errors.Any();
            }
            catch (System.Exception) { }
            finally
            {
                // Runs on every path, including the return from inside try.
                CloseRunspace(runspace);
            }

            return false;
        }
    }
}
