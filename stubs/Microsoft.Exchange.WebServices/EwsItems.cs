// Stand-in for Microsoft.Exchange.WebServices (EWS Managed API): the property sets and the mailbox
// items (mail, appointment, task, their bodies, recipients, recurrences and attachments) that TalleRex.EnterpriseServer.Code's
// EWS mailbox export reads from a response. Items hold what a response would fill; loading an
// item or an attachment is a request, and refuses as ExchangeService's requests do.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum BasePropertySet
    {
        IdOnly,
        FirstClassProperties
    }

    public abstract class PropertyDefinitionBase
    {
    }

    /// <summary>A named item or folder property a request asks for.</summary>
    public class PropertyDefinition : PropertyDefinitionBase
    {
        internal PropertyDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The properties a request loads: a base set and the properties added to it.</summary>
    public class PropertySet : IEnumerable<PropertyDefinitionBase>
    {
        private readonly List<PropertyDefinitionBase> _additionalProperties = new List<PropertyDefinitionBase>();

        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinitionBase[] additionalProperties)
        {
            BasePropertySet = basePropertySet;
            _additionalProperties.AddRange(additionalProperties);
        }

        public static PropertySet IdOnly
        {
            get { return new PropertySet(BasePropertySet.IdOnly); }
        }

        public static PropertySet FirstClassProperties
        {
            get { return new PropertySet(BasePropertySet.FirstClassProperties); }
        }

        public BasePropertySet BasePropertySet { get; private set; }

        public void Add(PropertyDefinitionBase property)
        {
            _additionalProperties.Add(property);
        }

        public IEnumerator<PropertyDefinitionBase> GetEnumerator()
        {
            return _additionalProperties.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class FolderSchema
    {
        public static readonly PropertyDefinition WellKnownFolderName = new PropertyDefinition("WellKnownFolderName");
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Subject = new PropertyDefinition("Subject");
        public static readonly PropertyDefinition InReplyTo = new PropertyDefinition("InReplyTo");
        public static readonly PropertyDefinition Body = new PropertyDefinition("Body");
        public static readonly PropertyDefinition DateTimeSent = new PropertyDefinition("DateTimeSent");
        public static readonly PropertyDefinition DisplayTo = new PropertyDefinition("DisplayTo");
        public static readonly PropertyDefinition Importance = new PropertyDefinition("Importance");
        public static readonly PropertyDefinition DateTimeCreated = new PropertyDefinition("DateTimeCreated");
        public static readonly PropertyDefinition UniqueBody = new PropertyDefinition("UniqueBody");
        public static readonly PropertyDefinition HasAttachments = new PropertyDefinition("HasAttachments");
        public static readonly PropertyDefinition Attachments = new PropertyDefinition("Attachments");
        public static readonly PropertyDefinition ItemClass = new PropertyDefinition("ItemClass");
        public static readonly PropertyDefinition Size = new PropertyDefinition("Size");
        public static readonly PropertyDefinition MimeContent = new PropertyDefinition("MimeContent");
        public static readonly PropertyDefinition ReminderDueBy = new PropertyDefinition("ReminderDueBy");
    }

    public static class EmailMessageSchema
    {
        public static readonly PropertyDefinition From = new PropertyDefinition("From");
        public static readonly PropertyDefinition ToRecipients = new PropertyDefinition("ToRecipients");
        public static readonly PropertyDefinition CcRecipients = new PropertyDefinition("CcRecipients");
        public static readonly PropertyDefinition BccRecipients = new PropertyDefinition("BccRecipients");
    }

    public static class AppointmentSchema
    {
        public static readonly PropertyDefinition Organizer = new PropertyDefinition("Organizer");
        public static readonly PropertyDefinition Recurrence = new PropertyDefinition("Recurrence");
        public static readonly PropertyDefinition RequiredAttendees = new PropertyDefinition("RequiredAttendees");
    }

    public enum BodyType
    {
        HTML,
        Text
    }

    public class MessageBody
    {
        public BodyType BodyType { get; set; }

        public string Text { get; set; }
    }

    /// <summary>An item's MIME form.</summary>
    public class MimeContent
    {
        public string CharacterSet { get; set; }

        public byte[] Content { get; set; }
    }

    public class EmailAddress
    {
        public string Name { get; set; }

        public string Address { get; set; }
    }

    public class EmailAddressCollection : List<EmailAddress>
    {
    }

    public class Attendee : EmailAddress
    {
    }

    public class AttendeeCollection : List<Attendee>
    {
    }

    public class Attachment
    {
        public string Name { get; set; }

        public string ContentType { get; set; }

        public string ContentId { get; set; }

        public bool IsInline { get; set; }

        public System.Threading.Tasks.Task Load()
        {
            throw ExchangeService.Refuse("Attachment.Load");
        }
    }

    public class FileAttachment : Attachment
    {
        public byte[] Content { get; set; }
    }

    public class AttachmentCollection : List<Attachment>
    {
    }

    /// <summary>A mailbox item as a response gives it.</summary>
    public class Item
    {
        public Item()
        {
            Attachments = new AttachmentCollection();
        }

        public ItemId Id { get; set; }

        public string ItemClass { get; set; }

        public string Subject { get; set; }

        public int Size { get; set; }

        public MessageBody Body { get; set; }

        public DateTime DateTimeCreated { get; set; }

        public DateTime LastModifiedTime { get; set; }

        public string LastModifiedName { get; set; }

        public bool HasAttachments { get; set; }

        public AttachmentCollection Attachments { get; private set; }

        public MimeContent MimeContent { get; set; }

        public static System.Threading.Tasks.Task<Item> Bind(ExchangeService service, ItemId id, PropertySet propertySet)
        {
            throw ExchangeService.Refuse("Item.Bind");
        }
    }

    public class EmailMessage : Item
    {
        public EmailMessage()
        {
            ToRecipients = new EmailAddressCollection();
            CcRecipients = new EmailAddressCollection();
            BccRecipients = new EmailAddressCollection();
        }

        public EmailAddress From { get; set; }

        public EmailAddressCollection ToRecipients { get; private set; }

        public EmailAddressCollection CcRecipients { get; private set; }

        public EmailAddressCollection BccRecipients { get; private set; }
    }

    public class Appointment : Item
    {
        public Appointment()
        {
            RequiredAttendees = new AttendeeCollection();
        }

        public EmailAddress Organizer { get; set; }

        public AttendeeCollection RequiredAttendees { get; private set; }

        public Recurrence Recurrence { get; set; }
    }

    public class Task : Item
    {
        public bool IsReminderSet { get; set; }

        public DateTime? CompleteDate { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? DueDate { get; set; }

        public double PercentComplete { get; set; }

        public string Owner { get; set; }

        public string Delegator { get; set; }

        public Recurrence Recurrence { get; set; }
    }

    public enum DayOfTheWeek
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Day,
        Weekday,
        WeekendDay
    }

    public enum DayOfTheWeekIndex
    {
        First,
        Second,
        Third,
        Fourth,
        Last
    }

    public enum Month
    {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }

    /// <summary>How an appointment or task repeats, and when the repetition ends.</summary>
    public abstract class Recurrence
    {
        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int? NumberOfOccurrences { get; set; }

        public abstract class IntervalPattern : Recurrence
        {
            public int Interval { get; set; }
        }

        public sealed class DailyPattern : IntervalPattern
        {
        }

        public sealed class WeeklyPattern : IntervalPattern
        {
            public WeeklyPattern()
            {
                DaysOfTheWeek = new List<DayOfTheWeek>();
            }

            public DayOfWeek FirstDayOfWeek { get; set; }

            public List<DayOfTheWeek> DaysOfTheWeek { get; private set; }
        }

        public sealed class MonthlyPattern : IntervalPattern
        {
            public int DayOfMonth { get; set; }
        }

        public sealed class RelativeMonthlyPattern : IntervalPattern
        {
            public DayOfTheWeek DayOfTheWeek { get; set; }

            public DayOfTheWeekIndex DayOfTheWeekIndex { get; set; }
        }

        public sealed class YearlyPattern : Recurrence
        {
            public Month Month { get; set; }

            public int DayOfMonth { get; set; }
        }

        public sealed class RelativeYearlyPattern : Recurrence
        {
            public Month Month { get; set; }

            public DayOfTheWeek DayOfTheWeek { get; set; }

            public DayOfTheWeekIndex DayOfTheWeekIndex { get; set; }
        }
    }
}
