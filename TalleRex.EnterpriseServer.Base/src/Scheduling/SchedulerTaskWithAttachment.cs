using System.Collections.Generic;
using System.IO;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    /// <summary>
    /// A scheduler task that mails its report as an .xlsx attachment
    /// (TalleRex.EnterpriseServer.Code's DevicesMissingUpdatesTask, DevicesUnsignedDriversTask, RDSLocalAdminsReportTask).
    /// </summary>
    public abstract class SchedulerTaskWithAttachment : SchedulerTask
    {
        protected void PrepareAttachment(string name, byte[] fileData, List<Attachment> attachments)
        {
            // The MIME type marks the attachment as an .xlsx workbook.
            attachments.Add(new Attachment(new MemoryStream(fileData), name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"));
        }
    }
}
