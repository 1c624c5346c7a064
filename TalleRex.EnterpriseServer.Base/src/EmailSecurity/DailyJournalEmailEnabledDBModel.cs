/*
 * Four-property record linking an item ID and an account ID to an optional primary email address.
 */
namespace TalleRex.EnterpriseServer.Base.EmailSecurity;

public class DailyJournalEmailEnabledDBModel
{
    public int Id { get; set; }
    public int ItemID { get; set; }
    public int AccountID { get; set; }
    public string? PrimaryEmailAddress { get; set; }
}
