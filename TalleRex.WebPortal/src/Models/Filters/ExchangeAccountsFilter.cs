/*
 * Table filter for Exchange accounts that turns three posted check-box strings into a
 * comma-separated account type list, alongside archiving and DdlLocation fields.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.WebPortal.Models.Filters
{
	public class ExchangeAccountsFilter : SortedPageDataTableFilter
    {
        public string Mailboxes { get; set; }

        public string ResourceMailboxes { get; set; }

        public string SharedMailboxes { get; set; }

		/// <summary>
		/// Only the exact text "true" counts as checked; e.g. Mailboxes and SharedMailboxes set
		/// gives "1,10", all three give "1,5,6,10", and none gives "1".
		/// </summary>
		public string AccountType
        {
            get
            {
                var types = new List<string>();

                if (Mailboxes == "true")
                {
                    types.Add("1");
                }
                if (ResourceMailboxes == "true")
                {
                    types.Add("5,6");
                }
                if (SharedMailboxes == "true")
                {
                    types.Add("10");
                }

                if (types != null && types.Any())
                {
                    return string.Join(",", types);
                }

                return "1";
            }
        }
        
        public bool Archiving { get; set; }

        public int DdlLocation { get; set; }
    }
}
