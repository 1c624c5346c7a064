/*
 * Describes a group by id, name, description, risk level, app count and update time, plus its app
 * names.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Application group with optional app names.
/// </summary>
public class DeviceAppGroupInfo
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int RiskLevel { get; set; }
    public int AppCount { get; set; }
    public DateTimeOffset LastUpdated { get; set; }
    /// <summary>
    /// Starts as an empty list, so it is null only if a caller sets it.
    /// </summary>
    public List<string> AppNames { get; set; } = new List<string>();
}
