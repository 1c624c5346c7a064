/*
 * Action recorded in package add-on history: Added 1, Updated 2, Removed 3.
 */
namespace TalleRex.EnterpriseServer.Base.Packages
{
    public enum PackageAddonHistoryActionEnum
    {
        Added = 1,
        Updated = 2,
        Removed = 3,
    }
}
