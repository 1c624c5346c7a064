/*
 * Serializable trusted site entry with URL, zone, comment and inherited flag. ToString writes all
 * four, for example "Url: x, Zone: y, Comment: z, IsInherited: False".
 */
using System;

#pragma warning disable CA1720

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

#nullable enable

[Serializable]
public class TrustedSite
{
    public string? Url { get; set; }

    public string? Comment { get; set; }

    public bool IsInherited { get; set; }

    public TrustedSiteZone Zone { get; set; }

    public override string ToString()
    {
        return $"Url: {Url}, Zone: {Zone}, Comment: {Comment}, IsInherited: {IsInherited}";
    }
}
