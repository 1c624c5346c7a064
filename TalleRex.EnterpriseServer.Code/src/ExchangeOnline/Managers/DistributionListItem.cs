/*
 * Plain data holder for one distribution list member's recipient type, names, primary email
 * address, service level and VIP flag, with no behavior of its own.
 */
namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;

public class DistributionListItem
{
    public string? RecipientType { get; set; }
    public string? DisplayName { get; set; }
    public string? AccountName { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? PrimaryEmailAddress { get; set; }
    public string? ServiceLevel { get; set; }
    public bool IsVip { get; set; }
}
