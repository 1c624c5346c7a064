/*
 * Role identifier strings keyed by role name, with no instance members. Each value is const, so it
 * is copied into calling code at compile time, and changing one requires rebuilding the callers.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    public class O365UserRolesIds
    {
        /// <summary>
        /// The values are plain strings, not Guid, so any match depends on exact text formatting.
        /// </summary>
        public const string GlobalAdministrator = "62e90394-69f5-4237-9190-012177145e10";
        public const string BillingAdministrator = "b0f54661-2d74-4c50-afa3-1ec803f12efe";
        public const string ExchangeAdministrator = "29232cdf-9323-42fd-ade2-1d097af3e4de";
        public const string PasswordAdministrator = "729827e3-9c14-49f7-bb1b-9608f156bbb8";
        public const string SkypeForBusinessAdministrator = "75941009-915a-4869-abe7-691bff18279e";
        public const string ServiceAdministrator = "f023fd81-a637-4b56-95fd-791ac0226033";
        public const string SharePointAdministrator = "f28a1f50-f6e7-4571-818b-6a12f2af6b6c";
        public const string UserManagementAdministrator = "fe930be7-5e62-47db-91af-98c3a49a38b1";
    }
}
