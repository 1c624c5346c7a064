/*
 * Pairs a location's name with its display name, both marked with PsObjectProperty.
 */
#region

using System;
using TalleRex.Providers.Base.Common.Attributes;

#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

[Serializable]
public class AzureLocation
{
    [PsObjectProperty]
    public string Location { get; set; }

    [PsObjectProperty]
    public string Displayname { get; set; }
}
