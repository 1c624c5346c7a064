/*
 * A delegate that takes the comment by ref so it can be rewritten, and returns a bool.
 */
namespace TalleRex.Core.Web.WCF
{
    public delegate bool FormatComment( ref string comment );
}
