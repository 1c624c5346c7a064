/*
 * Plain data holder for an administrative unit's identifier, display name and description, all
 * strings.
 */
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AadAdministrativeUnit
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }
}
