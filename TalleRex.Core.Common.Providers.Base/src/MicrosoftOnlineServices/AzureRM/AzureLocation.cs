/*
 * Holds an Azure location's name and display name; both carry PsObjectProperty with no Name given.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureLocation
    {
        [PsObjectProperty]
        public string Location { get; set; }

        [PsObjectProperty]
        public string Displayname { get; set; }
    }
}
