/*
 * One tag of a resource as a name and value pair.
 */
#region

using System;

#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

[Serializable]
public class AzureResourceTag
{
    public string Name { get; set; }

    public string Value { get; set; }
}
