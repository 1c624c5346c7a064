using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.Intune.Base;
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.Intune;

/// <summary>
/// Base class used to find and manage an Intune mobile app
/// </summary>
[DataContract]
public class IntuneAppInfo
{
    /// <summary>
    /// The odata type of the app; can be used to determine
    /// app configuration
    /// </summary>
    [DataMember]
    public string? ODataType { get; set; }

    /// <summary>
    /// OS of the app; can be used to determine app config
    /// </summary>
    [DataMember]
    [JsonIgnore]
    public IntuneAppOs Os { get; set; }

    /// <summary>
    /// Type of app; can be used to determine app config
    /// </summary>
    [DataMember]
    [JsonIgnore]
    public IntuneAppType Type { get; set; }

    /// <summary>
    /// Unique id of the app
    /// </summary>
    [DataMember(Name = "IntuneAppId")]
    public Guid AppId { get; set; }

    /// <summary>
    /// Display name of app
    /// </summary>
    [DataMember]
    public string Name { get; set; } = null!;

    /// <summary>
    /// Description of app
    /// </summary>
    [DataMember]
    public string Description { get; set; } = null!;

    /// <summary>
    /// Publisher text to display (typically platform name)
    /// </summary>
    [DataMember]
    public string Publisher { get; set; } = null!;

    /// <summary>
    /// App logo as binary png data
    /// </summary>
    [DataMember]
    public byte[]? Logo { get; set; }

    /// <summary>
    /// TRUE if this should be added to the Intune client
    /// app carousel
    /// </summary>
    [DataMember]
    public bool IsFeatured { get; set; }

    /// <summary>
    /// URL that will be used when users clicks the information
    /// URL button on the client app detail page
    /// </summary>
    [DataMember]
    public string? InformationUrl { get; set; }

    /// <summary>
    /// URL that will be used when user clicks the privacy URL button
    /// on the client app detail page
    /// </summary>
    [DataMember]
    public string? PrivacyInformationUrl { get; set; }

    /// <summary>
    /// Developer at this org that created the package
    /// </summary>
    [DataMember]
    public string? Developer { get; set; }

    /// <summary>
    /// Person responsible for this app in the org
    /// </summary>
    [DataMember]
    public string? Owner { get; set; }

    /// <summary>
    /// Misc notes on the app
    /// </summary>
    [DataMember]
    public string? Notes { get; set; }
}
