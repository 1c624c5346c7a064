/*
 * Kinds of row in the ConnectWise contact sync report.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public enum ConnectWiseSyncContactsReportDataItemType
{
    Location,
    ActiveUser,
    DeletedUser,
    NotMatchedContact,
    DuplicateContact
}
