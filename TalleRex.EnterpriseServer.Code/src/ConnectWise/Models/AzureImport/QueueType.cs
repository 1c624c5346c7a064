/*
 * Identifies one of three queues. The values are implicit: 0, 1 and 2 in declaration order.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;

public enum QueueType
{
    Primary,
    Secondary,
    Security
}
