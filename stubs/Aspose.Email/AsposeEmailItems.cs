// Stand-in for Aspose.Email (not to be used in this build): the mail, calendar, task and contact
// items that TalleRex.EnterpriseServer.Code's Graph and EWS mailbox archives (MailboxArchiveServiceGraph and its
// Calendars/Contacts parts, MailboxArchiveServiceEws) fill before saving each as an Outlook
// message file. Reading MIME, iCalendar or message files (MailMessage.Load, Appointment.Load,
// MapiMessage.FromMailMessage) is the library's engine too and refuses. The items hold what their caller
// sets; writing the Outlook message format is the library's engine and is not rebuilt: each Save
// and Load refuses, as MapiMessage.Save does. Enum values are those of the MAPI calendar and
// recipient properties (MS-OXOCAL, MS-OXOMSG).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Aspose.Email.Calendar;
using Aspose.Email.Calendar.Recurrences;

namespace Aspose.Email
{
    public class MailAddress
    {
        public MailAddress(string address, string displayName, Encoding displayNameEncoding, bool ignoreSmtpCheck)
        {
            Address = address;
            DisplayName = displayName;
        }

        public string Address { get; private set; }

        public string DisplayName { get; private set; }
    }

    public class MailAddressCollection : List<MailAddress>
    {
    }

    public class Attachment
    {
        public Attachment(Stream contentStream, string contentType)
            : this(contentStream, null, contentType)
        {
        }

        public Attachment(Stream contentStream, string name, string contentType)
        {
            ContentStream = contentStream;
            Name = name;
            ContentType = contentType;
            ContentDisposition = new System.Net.Mime.ContentDisposition();
        }

        public Stream ContentStream { get; private set; }

        public string Name { get; private set; }

        public string ContentType { get; private set; }

        public string ContentId { get; set; }

        public System.Net.Mime.ContentDisposition ContentDisposition { get; private set; }
    }

    public class AttachmentCollection : List<Attachment>
    {
    }

    /// <summary>The file format a message is saved in.</summary>
    public class SaveOptions
    {
        private SaveOptions(string format)
        {
            Format = format;
        }

        public string Format { get; private set; }

        /// <summary>An Outlook message file with Unicode strings.</summary>
        public static SaveOptions DefaultMsgUnicode
        {
            get { return new SaveOptions("MsgUnicode"); }
        }
    }

    /// <summary>An alternative body of a message (such as a calendar request) in its own content type.</summary>
    public class AlternateView
    {
        public AlternateView(Stream contentStream, string mediaType)
        {
            ContentStream = contentStream;
            MediaType = mediaType;
        }

        public Stream ContentStream { get; private set; }

        public string MediaType { get; private set; }
    }

    public class EmlLoadOptions
    {
    }

    public class MailMessage : IDisposable
    {
        public MailMessage()
        {
            To = new MailAddressCollection();
            CC = new MailAddressCollection();
            Bcc = new MailAddressCollection();
            Attachments = new AttachmentCollection();
        }

        public MailAddress From { get; set; }

        public MailAddressCollection To { get; private set; }

        public MailAddressCollection CC { get; private set; }

        public MailAddressCollection Bcc { get; private set; }

        public string Subject { get; set; }

        public DateTime Date { get; set; }

        public bool IsDraft { get; set; }

        public string Body { get; set; }

        public string HtmlBody { get; set; }

        public bool IsBodyHtml { get; set; }

        public AttachmentCollection Attachments { get; private set; }

        public void AddAttachment(Attachment attachment)
        {
            Attachments.Add(attachment);
        }

        public List<AlternateView> AlternateViews { get; } = new List<AlternateView>();

        public void AddAlternateView(AlternateView view)
        {
            AlternateViews.Add(view);
        }

        /// <summary>The HTML body as plain text (tags dropped, entities decoded); the plain body when there is no HTML one.</summary>
        public string GetHtmlBodyText(bool shouldAddLineBreaks)
        {
            if (!IsBodyHtml || HtmlBody == null)
            {
                return Body;
            }
            var text = shouldAddLineBreaks
                ? System.Text.RegularExpressions.Regex.Replace(HtmlBody, @"<\s*(br|/p|/div|/li|/tr)\b[^>]*>", Environment.NewLine, System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                : HtmlBody;
            text = System.Text.RegularExpressions.Regex.Replace(text, @"<[^>]*>", string.Empty);
            return System.Net.WebUtility.HtmlDecode(text).Trim();
        }

        /// <summary>Refuses: parsing a MIME message is the library's engine.</summary>
        public static MailMessage Load(Stream stream, EmlLoadOptions options)
        {
            throw StandIn.Refuse("MailMessage.Load");
        }

        /// <summary>Refuses: writing the Outlook message file format is the library's engine.</summary>
        public void Save(Stream stream, SaveOptions options)
        {
            throw StandIn.Refuse("MailMessage.Save");
        }

        public void Dispose()
        {
        }
    }
}

namespace Aspose.Email.Calendar
{
    public class AppointmentLoadOptions
    {
        /// <summary>Whether the loaded times are moved to the local time zone.</summary>
        public bool ApplyLocalTZ { get; set; }
    }

    /// <summary>An iCalendar appointment.</summary>
    public class Appointment
    {
        private Appointment()
        {
        }

        /// <summary>Refuses: parsing iCalendar is the library's engine.</summary>
        public static Appointment Load(Stream stream, AppointmentLoadOptions options)
        {
            throw StandIn.Refuse("Appointment.Load");
        }

        /// <summary>Refuses: writing iCalendar is the library's engine.</summary>
        public AlternateView RequestApointment()
        {
            throw StandIn.Refuse("Appointment.RequestApointment");
        }
    }

    public enum AppointmentSaveFormat
    {
        Ics,
        Msg
    }
}

namespace Aspose.Email.Calendar.Recurrences
{
    /// <summary>Which occurrence of a weekday in the month (first to fourth, or the last).</summary>
    public enum DayPosition
    {
        None = 0,
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Last = 5
    }
}

namespace Aspose.Email.Mapi
{
    public enum BodyContentType
    {
        PlainText,
        Html,
        Rtf
    }

    public enum TaskSaveFormat
    {
        Msg
    }

    /// <summary>How a MIME message is converted to an Outlook message.</summary>
    public class MapiConversionOptions
    {
        private MapiConversionOptions(bool unicode)
        {
            UseUnicode = unicode;
        }

        public bool UseUnicode { get; private set; }

        public static MapiConversionOptions UnicodeFormat
        {
            get { return new MapiConversionOptions(true); }
        }
    }

    /// <summary>Who owns, last assigned and delegated a task.</summary>
    public class MapiTaskUsers
    {
        public string Owner { get; set; }

        public string LastAssigner { get; set; }

        public string LastDelegate { get; set; }
    }

    public enum ContactSaveFormat
    {
        Msg,
        VCard
    }

    /// <summary>Property tags (id in the high 16 bits, PT_UNICODE 0x001F in the low) the archive sets on an appointment.</summary>
    public static class MapiPropertyTag
    {
        public const long PR_SENT_REPRESENTING_NAME_W = 0x0042001F;
        public const long PR_SENT_REPRESENTING_EMAIL_ADDRESS_W = 0x0065001F;
        public const long PR_SENDER_NAME_W = 0x0C1A001F;
        public const long PR_SENDER_EMAIL_ADDRESS_W = 0x0C1F001F;
        public const long PR_CREATOR_NAME_W = 0x3FF8001F;
    }

    /// <summary>An attendee's response (PidTagRecipientTrackStatus).</summary>
    public enum MapiRecipientTrackStatus
    {
        None = 0,
        Organized = 1,
        Tentative = 2,
        Accepted = 3,
        Declined = 4,
        NotResponded = 5
    }

    public class MapiCalendarAttendees
    {
        public MapiRecipientCollection AppointmentRecipients { get; set; }
    }

    [Flags]
    public enum MapiCalendarDayOfWeek
    {
        Sunday = 0x01,
        Monday = 0x02,
        Tuesday = 0x04,
        Wednesday = 0x08,
        Thursday = 0x10,
        Friday = 0x20,
        Saturday = 0x40
    }

    public enum MapiCalendarRecurrencePatternType
    {
        Day = 0x0000,
        Week = 0x0001,
        Month = 0x0002,
        MonthNth = 0x0003,
        MonthEnd = 0x0004
    }

    public enum MapiCalendarRecurrenceEndType
    {
        EndAfterDate = 0x2021,
        EndAfterNOccurrences = 0x2022,
        NeverEnd = 0x2023
    }

    public abstract class MapiCalendarRecurrencePattern
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public uint Period { get; set; }

        public MapiCalendarRecurrencePatternType PatternType { get; set; }

        public MapiCalendarRecurrenceEndType EndType { get; set; }

        public uint OccurrenceCount { get; set; }
    }

    public class MapiCalendarDailyRecurrencePattern : MapiCalendarRecurrencePattern
    {
    }

    public class MapiCalendarWeeklyRecurrencePattern : MapiCalendarRecurrencePattern
    {
        public DayOfWeek WeekStartDay { get; set; }

        public MapiCalendarDayOfWeek DayOfWeek { get; set; }
    }

    public class MapiCalendarMonthlyRecurrencePattern : MapiCalendarRecurrencePattern
    {
        public uint Day { get; set; }
    }

    public class MapiCalendarMonthlyNthRecurrencePattern : MapiCalendarRecurrencePattern
    {
        public DayPosition Position { get; set; }

        public MapiCalendarDayOfWeek DayOfWeek { get; set; }
    }

    public class MapiCalendarEventRecurrence
    {
        public MapiCalendarRecurrencePattern RecurrencePattern { get; set; }
    }

    public class MapiCalendar : MapiMessageItemBase, IMapiMessageItem, IDisposable
    {
        public MapiCalendar()
        {
            Attachments = new MapiAttachmentCollection();
        }

        public string Subject { get; set; }

        public string Location { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public bool IsAllDay { get; set; }

        public bool ReminderSet { get; set; }

        /// <summary>Minutes before the start.</summary>
        public int ReminderDelta { get; set; }

        public string Body { get; private set; }

        public BodyContentType BodyType { get; private set; }

        public MapiCalendarAttendees Attendees { get; set; }

        public MapiCalendarEventRecurrence Recurrence { get; set; }

        public MapiAttachmentCollection Attachments { get; private set; }

        public void SetBodyContent(string content, BodyContentType contentType)
        {
            Body = content;
            BodyType = contentType;
        }

        /// <summary>Refuses: writing the Outlook message file format is the library's engine.</summary>
        public void Save(Stream stream, AppointmentSaveFormat format)
        {
            throw StandIn.Refuse("MapiCalendar.Save");
        }

        public void Dispose()
        {
        }
    }

    public class MapiTask : MapiMessageItemBase, IMapiMessageItem, IDisposable
    {
        public MapiTask()
        {
            Attachments = new MapiAttachmentCollection();
        }

        public string Subject { get; set; }

        public string Body { get; set; }

        public bool ReminderSet { get; set; }

        public DateTime ReminderTime { get; set; }

        public DateTime DateCompleted { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime DueDate { get; set; }

        public int PercentComplete { get; set; }

        public DateTime LastUpdate { get; set; }

        public MapiCalendarRecurrencePattern Recurrence { get; set; }

        public MapiTaskUsers Users { get; set; }

        public MapiAttachmentCollection Attachments { get; private set; }

        /// <summary>Refuses: writing the Outlook message file format is the library's engine.</summary>
        public void Save(Stream stream, TaskSaveFormat format)
        {
            throw StandIn.Refuse("MapiTask.Save");
        }

        public void Dispose()
        {
        }
    }

    public class MapiContactPhysicalAddress
    {
        public string City { get; set; }

        public string Country { get; set; }

        public string PostalCode { get; set; }

        public string StateOrProvince { get; set; }

        public string Street { get; set; }
    }

    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactPhysicalAddress WorkAddress { get; } = new MapiContactPhysicalAddress();

        public MapiContactPhysicalAddress HomeAddress { get; } = new MapiContactPhysicalAddress();

        public MapiContactPhysicalAddress OtherAddress { get; } = new MapiContactPhysicalAddress();
    }

    public class MapiContactProfessionalPropertySet
    {
        public string CompanyName { get; set; }

        public string DepartmentName { get; set; }

        public string Title { get; set; }

        public string OfficeLocation { get; set; }

        public string ManagerName { get; set; }

        public string Profession { get; set; }
    }

    public class MapiContactTelephonePropertySet
    {
        public string BusinessTelephoneNumber { get; set; }

        public string Business2TelephoneNumber { get; set; }

        public string HomeTelephoneNumber { get; set; }

        public string Home2TelephoneNumber { get; set; }

        public string MobileTelephoneNumber { get; set; }

        public string PrimaryTelephoneNumber { get; set; }
    }

    public class MapiContactNamePropertySet
    {
        public string DisplayName { get; set; }

        public string GivenName { get; set; }

        public string MiddleName { get; set; }

        public string Surname { get; set; }

        public string Generation { get; set; }

        public string Initials { get; set; }
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; set; }

        public string DisplayName { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress Email1 { get; } = new MapiContactElectronicAddress();

        public MapiContactElectronicAddress Email2 { get; } = new MapiContactElectronicAddress();

        public MapiContactElectronicAddress Email3 { get; } = new MapiContactElectronicAddress();
    }

    public class MapiContactPersonalInfoPropertySet
    {
        public string Notes { get; set; }

        public string[] Children { get; set; }

        public string SpouseName { get; set; }
    }
}
