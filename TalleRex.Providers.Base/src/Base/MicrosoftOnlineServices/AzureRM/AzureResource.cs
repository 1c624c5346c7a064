/*
 * Describes an Azure resource with id, type, group, location, subscription and tags; several
 * properties carry PsObjectProperty with a different Name.
 */
#region

using System;
using TalleRex.Providers.Base.Common.Attributes;

#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

[Serializable]
public class AzureResource
{
    [PsObjectProperty(Name = "ResourceName")]
    public string Name { get; set; }

    /// <summary>
    /// Replaces every '/' with '-', so "a/b" gives "a-b"; Name must be non-null when this is read.
    /// </summary>
    public string NameNormalized
    {
        get { return Name.Replace("/", "-"); }
    }

    [PsObjectProperty(Name = "ResourceId")]
    public string Id { get; set; }

    [PsObjectProperty(Name = "ResourceType")]
    public string Type { get; set; }

    [PsObjectProperty(Name = "ResourceGroupName")]
    public string GroupName { get; set; }

    [PsObjectProperty]
    public string Location { get; set; }

    public string LocationDisplayname { get; set; }

    [PsObjectProperty]
    public string SubscriptionId { get; set; }

    public AzureResourceTag[] Tags { get; set; }
}
