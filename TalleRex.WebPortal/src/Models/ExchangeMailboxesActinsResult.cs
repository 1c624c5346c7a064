/*
 * Response model that carries a single MessageBox for the page to display.
 */
namespace TalleRex.WebPortal.Models
{
	public class ExchangeMailboxesActinsResult
	{
        public MessageBox MessageBox { get; set; }
    }
}
