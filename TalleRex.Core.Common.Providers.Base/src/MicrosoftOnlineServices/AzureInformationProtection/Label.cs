/*
 * Serializable label record holding a display name, a name and a Guid, each marked with
 * PsObjectProperty.
 */
using TalleRex.Core.Common.Attributes;
using System;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection
{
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
}
