using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalleRex.EnterpriseServer.Base.Common.Extensions
{
    /// <summary>
    /// UTF-8 size of a list of strings (TalleRex.EnterpriseServer.Code's TicketVersionService keeps each revert-patch chunk of a ticket's
    /// history under a byte limit).
    /// </summary>
    public static class Utf8ByteCountExtensions
    {
        /// <summary>
        /// The UTF-8 bytes of every item plus those of <paramref name="next"/>: the chunk's size once next joins it
        /// ("" gives the chunk's own size).
        /// </summary>
        public static int GetUtf8ByteCount(this IEnumerable<string> items, string next)
        {
            return items.Sum(i => Encoding.UTF8.GetByteCount(i ?? string.Empty)) + Encoding.UTF8.GetByteCount(next ?? string.Empty);
        }
    }
}
