/*
 * Message for display: a MessageBoxType, a title and a description.
 */
using System;
using System.Web;

namespace TalleRex.WebPortal.Models
{
    public class MessageBox
    {
        public MessageBoxType Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
