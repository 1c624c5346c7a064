/*
 * Builds an Excel report of unprotected domains for one package and organization and returns the
 * file as a byte array.
 */
using Microsoft.Graph.Models;

namespace TalleRex.EnterpriseServer.Code.DomainsReport;

public interface IUnprotectedDomainsReportLogic
{
    /// <summary>
    /// Each bool switches one automatic action on or off. testMode defaults to false.
    /// </summary>
    public byte[] GenerateReportExcel(
        bool enableDmarcRecordAutoCorrection,
        bool enableMxRecordsMismatchTicketCreation,
        bool enableRejectListMisconfigurationTicketCreation,
        bool enableEnhancedFilterMisconfigurationTicketCreation,
        bool enableNoConnectorExistsTicketCreation,
        int packageId,
        int organizationId, bool testMode = false);
}
