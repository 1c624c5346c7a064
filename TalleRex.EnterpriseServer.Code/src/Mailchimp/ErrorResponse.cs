/*
 * Plain data holder for a structured error reply: its type, title, numeric status, detail text and
 * instance.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    public class ErrorResponse
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public int Status { get; set; }
        public string Detail { get; set; }
        public string Instance { get; set; }
    }
}
