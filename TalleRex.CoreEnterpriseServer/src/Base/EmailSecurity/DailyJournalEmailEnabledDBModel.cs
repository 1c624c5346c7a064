/*
 * Row shape pairing an item and account with the primary email address on record.
 */
namespace TalleRex.CoreEnterpriseServer.Base.EmailSecurity
{
    public class DailyJournalEmailEnabledDBModel
    {
        public int Id { get; set; }
        public int ItemID { get; set; }
        public int AccountID { get; set; }
        public string PrimaryEmailAddress { get; set; }
    }
}
