/*
 * Describes one label by display name, name and Guid, each property marked with the
 * PsObjectProperty attribute.
 */
#region

using System;
using TalleRex.Providers.Base.Common.Attributes;

#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;

[Serializable]
public class Label
{
    [PsObjectProperty]
    public string DisplayName { get; set; }

    [PsObjectProperty]
    public string Name { get; set; }

    [PsObjectProperty]
    public Guid Guid { get; set; }
}
