/*
 * Posted request carrying one chosen user action code and the selected user ids.
 */
using System.Collections.Generic;

namespace TalleRex.WebPortal.Models
{
    public class ExchangeMailboxesActins
    {
        public int DdlUserActions { get; set; }

        public IEnumerable<int> SelectedUserId { get; set; }
    }
}
