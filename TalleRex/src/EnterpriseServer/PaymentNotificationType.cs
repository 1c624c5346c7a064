/*
 * Lists the outcomes a payment notification can carry. The members take the default values 0 to 3
 * in declaration order, so reordering them changes their numbers.
 */
using TalleRex.Server.Data;
using TalleRex.EnterpriseServer.Data.Entities;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.SharePoint;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer
{
    public enum PaymentNotificationType
    {
        Success,
        Falure,
        PackageSuspended,
        InvoicesOnly
    }
}
