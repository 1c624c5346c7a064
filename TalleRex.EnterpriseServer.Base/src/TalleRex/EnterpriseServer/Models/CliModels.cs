namespace TalleRex.EnterpriseServer.Models;

/// <summary>
/// Summary information about an MCP tool.
/// </summary>
public class McpToolInfo
{
    /// <summary>
    /// None of these strings is initialized, so each stays null until set.
    /// </summary>
    public string Name { get; set; }
    public string Description { get; set; }
    public string Category { get; set; }
}

/// <summary>
/// Detailed information about an MCP tool, including its parameters.
/// </summary>
public class McpToolDetail : McpToolInfo
{
    /// <summary>
    /// Parameters is null until assigned, not an empty list.
    /// </summary>
    public List<McpToolParameterInfo> Parameters { get; set; }
}

/// <summary>
/// Information about a single parameter of an MCP tool.
/// </summary>
public class McpToolParameterInfo
{
    public string Name { get; set; }
    public string Type { get; set; }
    public string Description { get; set; }
    public bool IsOptional { get; set; }
    public string DefaultValue { get; set; }
}
