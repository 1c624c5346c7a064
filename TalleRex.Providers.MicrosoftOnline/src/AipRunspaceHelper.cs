using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;

namespace TalleRex.Providers.MicrosoftOnline
{
  public class AipRunspaceHelper : RunspaceHelper
  {
    /// <summary>
    /// Builds a runspace through the base overload with an empty string array, then imports the
    /// module and fails if that import reports any error.
    /// </summary>
    public Runspace OpenRunspace()
    {
      Runspace runspace = OpenRunspace(new string[0]);

      List<string> localCommands = new List<string>()
      {
        "Import-Module -Name 'C:\\Program Files (x86)\\Microsoft Azure Information Protection\\Powershell\\AzureInformationProtection'",
      };
      object[] errors;
      ExecuteLocalScript(runspace, localCommands, out errors);
      if (errors.Any())
      {
        // Joins the error texts with ';' onto an empty seed, so errors "a" and "b" give ";a;b";
        // TrimEnd only strips a trailing ';'.
        throw new ApplicationException(errors.Select(o => o.ToString()).Aggregate("", (s, s1) => s + ";" + s1).TrimEnd(';'));
      }

      return runspace;
    }

    public Runspace ConnectToO365SecurityAndComplianceCenter(Runspace runspace, string username, string password, out object[] errors)
    {
      SecureString secureString = GetSecureString(password);

      PSCredential cred = new PSCredential(username, secureString);

      Command command = new Command("New-PSSession");

      command.Parameters.Add("ConfigurationName", "Microsoft.Exchange");
      command.Parameters.Add("ConnectionUri", "https://ps.compliance.protection.outlook.com/powershell-liveid/");
      command.Parameters.Add("Credential", cred);
      command.Parameters.Add("Authentication", "Basic");
      command.Parameters.Add("AllowRedirection");

      Collection<PSObject> sessions = ExecuteShellCommand(runspace, command, false, out errors);

      // If creating the session reported errors, the import is skipped and the caller sees those
      // errors through the out parameter.
      if (errors.Length > 0)
        return runspace;

      Command policyCommand = new Command("Import-PSSession");
      // Only the first session returned is imported, or null if the call produced none.
      policyCommand.Parameters.Add("Session", sessions.FirstOrDefault());
      policyCommand.Parameters.Add("DisableNameChecking");

      // Overwrites errors, so on this path the caller sees only the import's errors.
      ExecuteShellCommand(runspace, policyCommand, false, out errors);

      return runspace;
    }

  }
}
