/*
 * One dropdown option as a display name and a string value.
 */
using System.Web;

namespace TalleRex.WebPortal.Models
{
    public class KoDropdownModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
