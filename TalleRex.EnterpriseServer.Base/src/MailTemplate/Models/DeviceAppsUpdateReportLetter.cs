/*
 * Mail model that lists updated applications; the Applications list has no initializer, so it
 * stays null until a caller sets it.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class DeviceAppsUpdateReportLetter : StatementModel
    {
        public List<DeviceAppUpdateInfo> Applications { get; set; }
    }
}
#pragma warning restore 1591
