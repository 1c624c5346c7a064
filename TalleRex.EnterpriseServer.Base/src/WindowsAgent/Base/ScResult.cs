/*
 * Result types that carry a text log; subclasses add a client ID, group and client names, or
 * installer bytes.
 */
using System;

#pragma warning disable CA1720
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

public class ScResult
{
    public string TextLog { get; set; }
    [Obsolete]
    public object Log { get; } = new string[] { };
}

public class ScClientGroupNameResult : ScResult
{
    public string GroupName { get; set; }
    public string ClientName { get; set; }
}

public class ScClientIdResult : ScResult
{
    public string ClientId { get; set; }
}

public class ScInstallerResult : ScClientGroupNameResult
{
    /// <summary>
    /// These declarations hide the base members, so a value set through an ScClientGroupNameResult
    /// reference is not seen through an ScInstallerResult reference, and the reverse.
    /// </summary>
    public new string GroupName { get; set; }
    public new string ClientName { get; set; }
    public byte[] Installer { get; set; }
}
