/*
 * Holds an Azure role definition's name and description text.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureRoleDefinition
    {
        public string RoleName { get; set; }
        public string Decription { get; set; }
    }
}
