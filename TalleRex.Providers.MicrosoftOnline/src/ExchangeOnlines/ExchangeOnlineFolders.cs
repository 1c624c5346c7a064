/*
 * Fixed Exchange Online folder names for the calendar and contacts folders.
 */
namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public class ExchangeOnlineFolders
    {
        public const string Calendar = "Calendar";
        public const string Contacts = "Contacts";
    }
}
