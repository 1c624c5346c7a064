/*
 * Checks that every controller action in the EnterpriseServer controllers namespace carries an
 * access attribute. Route endpoints from all data sources become EndpointInformation records,
 * skipping non-controller endpoints, other namespaces and ServerInfoController. The records are
 * grouped by controller and reported to trace output and the event log. A SecurityException is
 * thrown at the first controller with an action lacking any AccessBaseAttribute, or afterwards if
 * any UnrestrictedAccess action has no justification.
 */
using System.Reflection;
using System.Security;
using System.Text;
using TalleRex.Base.Utilities;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace TalleRex.EnterpriseServer.Infrastructure.Security;

public static class AccessAttributeMonitor
{
    /// <summary>
    /// Used only in the exception text; the check at the end compares the warning count with a
    /// literal 0.
    /// </summary>
    private const int AllowedUnsecuredEndpoints = 0;
    /// <summary>
    /// Controller names, without the namespace prefix, whose unsecured actions are logged without
    /// throwing; it is empty, so no controller is exempt.
    /// </summary>
    private static readonly string[] NotSecuredServices = [];
    private const string NamespaceStart = "TalleRex.EnterpriseServer.Controllers.";

    public static void CheckAccessAttributeAssignment(IServiceProvider serviceProvider)
    {
        // The scope lets scoped services be resolved and is disposed when the method returns.
        using var scope = serviceProvider.CreateScope();
        var provider = scope.ServiceProvider;

        var dataSources = provider.GetRequiredService<IEnumerable<EndpointDataSource>>();
        var endpoints = dataSources.SelectMany(x => x.Endpoints)
            .OfType<RouteEndpoint>()
            .Select(ToEndpointInformation)
            .Where(e => e != null)
            .ToList();

        LogUnsecuredEndpoints(endpoints!);
    }

    private static EndpointInformation? ToEndpointInformation(RouteEndpoint endpoint)
    {
        // Endpoints not backed by a controller action have no descriptor and are dropped by the
        // null check below.
        var actionDescriptor = endpoint.Metadata.GetMetadata<ControllerActionDescriptor>();
        var controllerName = actionDescriptor?.ControllerTypeInfo.FullName;
        if (controllerName == null
            || !controllerName.StartsWith(NamespaceStart, StringComparison.InvariantCulture)
            || controllerName.EndsWith("ServerInfoController", StringComparison.InvariantCulture))
        {
            return null;
        }

        // Attributes inherited through overridden methods count too. An empty list marks the
        // action unsecured, and any UnrestrictedAccess entry marks it public, so a public action
        // is never also unsecured.
        var attributes = actionDescriptor!.MethodInfo.GetCustomAttributes<AccessBaseAttribute>(true).ToList();
        var unrestrictedAttrs = attributes.OfType<UnrestrictedAccessAttribute>().ToList();
        // More than one UnrestrictedAccess attribute on a single action makes SingleOrDefault
        // throw.
        var justification = unrestrictedAttrs.SingleOrDefault()?.Justification;

        // Example: Controllers.Admin.UsersController with route text "api/users" gives Controller
        // "Admin.UsersController" and Route "/api/users"; null route text gives "/".
        return new EndpointInformation
        {
            Controller = controllerName.Replace(NamespaceStart, ""),
            Route = "/" + endpoint.RoutePattern.RawText?.TrimStart('/'),
            Unsecured = !attributes.Any(),
            Public = unrestrictedAttrs.Any(),
            Comment = string.IsNullOrEmpty(justification) ? "" : "Justification: " + justification
        };
    }

    private static void LogUnsecuredEndpoints(List<EndpointInformation> endpoints)
    {
        // With no controller endpoints, nothing is written and nothing throws.
        if (endpoints.Count == 0) return;

        var unsecuredCount = endpoints.Count(e => e.Unsecured);
        var warnings = endpoints.Count(e => e.Public && string.IsNullOrEmpty(e.Comment));

        var groups = endpoints.GroupBy(x => x.Controller).ToList();

        System.Diagnostics.Trace.WriteLine($"{unsecuredCount} unsecured endpoint(s) detected in " +
            $"{groups.Count(g => g.Any(e => e.Unsecured))} controller(s). {warnings} Warnings.");

        EventLoggerHelperGeneral.WriteError($"{unsecuredCount} unsecured endpoint(s) detected in " +
            $"{groups.Count(g => g.Any(e => e.Unsecured))} controller(s). {warnings} Warnings.");

        foreach (var group in groups)
        {
            var unsecured = group.Where(a => a.Unsecured).ToList();
            var publicNoComment = group.Where(a => a.Public && string.IsNullOrEmpty(a.Comment)).ToList();
            var publicWithComment = group.Where(a => a.Public && !string.IsNullOrEmpty(a.Comment)).ToList();

            // Controllers whose actions all have restricting attributes produce no output.
            if (unsecured.Count == 0 && publicNoComment.Count == 0 && publicWithComment.Count == 0) continue;

            var sb = new StringBuilder();
            sb.AppendLine($"-- {group.Key} - {unsecured.Count} unsecured endpoints -- ");
            if (unsecured.Count > 0)
            {
                sb.AppendLine("Unsecured:");
                foreach (var item in unsecured)
                    sb.AppendLine($"  {item.Route} {item.Comment}");
            }
            if (publicNoComment.Count > 0)
            {
                sb.AppendLine("Warnings:");
                foreach (var item in publicNoComment)
                    sb.AppendLine($"  {item.Route} - no justification!");
            }
            if (publicWithComment.Count > 0)
            {
                sb.AppendLine("Information:");
                foreach (var item in publicWithComment)
                    sb.AppendLine($"  {item.Route} - {item.Comment}");
            }
            sb.AppendLine();

            System.Diagnostics.Trace.WriteLine(sb.ToString());

            // The event log copy goes through AutoEllipses with a limit of 32760. The throw ends
            // the loop, so later controllers are not reported.
            if (unsecured.Count > 0)
            {
                EventLoggerHelperGeneral.WriteWarning(Code.Common.EsCodeCommonUtils.AutoEllipses(sb.ToString(), 32760));
                if (!NotSecuredServices.Contains(group.Key))
                    throw new SecurityException($"{group.Key} is fully secured on each endpoint by Access attributes. " +
                        $"Please add Access attribute for new endpoints. Details: {sb}");
            }
        }

        // Reached only if no controller threw above, so this check runs after every group has been
        // reported.
        if (warnings > 0)
        {
            throw new SecurityException($"Detected new UnrestrictedEndpoint. Now we have {warnings} but max allowed amount is " +
                $"{AllowedUnsecuredEndpoints}. Please replace UnrestrictedAccess attribute with Access attribute or any inherited attribute. " +
                $"If your endpoint should be without restrictions justify it in details in UnrestrictedAccess attribute parameter.");
        }
    }
}

/// <summary>
/// Summary of one controller action. Unsecured means it has no access attribute, Public means it
/// has an UnrestrictedAccess attribute, and Comment holds the prefixed justification or empty text.
/// </summary>
internal class EndpointInformation
{
    public string? Route { get; set; }
    public string? Controller { get; set; }
    public bool Unsecured { get; set; }
    public bool Public { get; set; }
    public string? Comment { get; set; }
}
