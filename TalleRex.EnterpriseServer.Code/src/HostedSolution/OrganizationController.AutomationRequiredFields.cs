using System;
using System.Reflection;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution.AutomationIntegration;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

public partial class OrganizationController
{
    // The owner's automation integration policy (as GetOrganizationAutomationIntegrationAutoApproveSettings reads it): its
    // RequiredFields setting is read as a comma/semicolon list of the flag names of CreateUserAutomationIntegrationRequiredFields
    // (case-insensitive); unknown names are skipped, empty requires nothing.
    public CreateUserAutomationIntegrationRequiredFields GetCreateUserAutomationIntegrationRequiredFields(int orgId)
    {
        var result = new CreateUserAutomationIntegrationRequiredFields();
        var org = GetOrganization(orgId);
        if (org == null)
            return result;
        var package = _packageController.Value.GetPackage(org.PackageId);
        if (package == null)
            return result;

        var settings = _userController.Value.GetUserSettings(package.UserId, UserSettings.USER_AUTOMATION_INTEGRATION_POLICY);
        var value = settings?[UserSettings.USER_AUTOMATION_INTEGRATION_POLICY_REQUIRED_FIELDS];
        if (string.IsNullOrWhiteSpace(value))
            return result;

        foreach (var name in value.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var flag = typeof(CreateUserAutomationIntegrationRequiredFields).GetProperty(name,
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (flag != null && flag.PropertyType == typeof(bool))
                flag.SetValue(result, true);
        }
        return result;
    }
}
