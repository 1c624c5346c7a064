/*
 * Holds one boolean flag per Office app for the ExcludedApps setting of
 * IntuneMicrosoft365AppConfig; every flag defaults to false, so the instance that config creates
 * by default excludes nothing.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.Base.Intune.Configs.Microsoft365;

/// <summary>
/// Lists the Office apps that you want to exclude from being
/// installed
/// </summary>
[DataContract]
public class ExcludedAppsConfig
{
    /// <summary>
    /// Because the class is a DataContract, a flag added here is only serialized if it also carries
    /// DataMember.
    /// </summary>
    [DataMember]
    public bool Access { get; set; }

    [DataMember]
    public bool Bing { get; set; }
    
    [DataMember]
    public bool Excel { get; set; }
    
    [DataMember]
    public bool Groove { get; set; }
    
    [DataMember]
    public bool InfoPath { get; set; }
    
    [DataMember]
    public bool Lync { get; set; }
    
    [DataMember]
    public bool OneDrive { get; set; }
    
    [DataMember]
    public bool OneNote { get; set; }
    
    [DataMember]
    public bool Outlook { get; set; }
    
    [DataMember]
    public bool PowerPoint { get; set; }
    
    [DataMember]
    public bool Publisher { get; set; }
    
    [DataMember]
    public bool SharePointDesigner { get; set; }
    
    [DataMember]
    public bool Teams { get; set; }
    
    [DataMember]
    public bool Visio { get; set; }
    
    [DataMember]
    public bool Word { get; set; }
}
