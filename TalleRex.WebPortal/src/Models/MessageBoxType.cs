/*
 * Severity levels a portal message box can show.
 */
using System.Web;

namespace TalleRex.WebPortal.Models
{
    public enum MessageBoxType
    {
        Success,
        Warning,
        Error
    }
}
