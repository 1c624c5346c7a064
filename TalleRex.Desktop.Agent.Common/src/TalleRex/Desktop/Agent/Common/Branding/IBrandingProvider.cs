/*
 * Contract for per-brand service name, display text, description, package name and powered-by
 * label.
 */
namespace TalleRex.Desktop.Agent.Common.Branding
{
    public interface IBrandingProvider
    {
        string ServiceName { get; }
        string DisplayName { get; }
        string Description { get; }
        string PackageName { get; }
        string PoweredByText { get; }
    }
}
