/*
 * Thrown when a sales rep member identifier does not match; one overload lists the available
 * members in the message.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions
{
    public class NoSalesRepException : Exception
    {
        /// <summary>
        /// The members are joined with ", ", so an empty sequence leaves the list blank, and a null
        /// sequence makes string.Join throw ArgumentNullException.
        /// </summary>
        public NoSalesRepException(string salesRepIdentifier, IEnumerable<string> existingMembers)
            : base($"Member '{salesRepIdentifier}' isn't exist. Available members: {string.Join(", ", existingMembers)}")
        {
        }

        public NoSalesRepException(string salesRepIdentifier)
            : base($"Member '{salesRepIdentifier}' isn't exist.")
        {
        }
    }
}
