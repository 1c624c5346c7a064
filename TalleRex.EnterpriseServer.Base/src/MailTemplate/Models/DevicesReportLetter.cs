/*
 * Mail model for a device report that holds the period, extra text, and the device and autopatch
 * summaries, all as prebuilt strings.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class DevicesReportLetter : StatementModel
    {
        public string Period { get; set; }

        public string AdditionalText { get; set; }

        public string DevicesInfo { get; set; }

        public string AutopatchInfo { get; set; }
    }
}
#pragma warning restore 1591
