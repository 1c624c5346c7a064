/*
 * Holds three progress figures for a ticket import: a ConnectWise count, an Azure index count and
 * the index's last update time.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using System;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport
{
    public class ImportTicketProgress
    {
        public int ConnectWiseCount { get; set; }
        public long AzureIndexCount { get; set; }
        public DateTime AzureIndexLastUpdateDate { get; set; }
    }
}
