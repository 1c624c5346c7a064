// Stand-in for more models of ConnectWiseProxy.GeneratedProxy (the ConnectWise Manage REST API's schedule and
// ticket-note objects), which no registry serves: plain data classes with the properties EsMapper maps, named as
// the API's JSON names them.
using System.Collections.Generic;

namespace ConnectWiseProxy.GeneratedProxy
{
    public partial class ScheduleEntry
    {
        public IDictionary<string, string> _info { get; set; }
        public ReminderReference Reminder { get; set; }
        public ScheduleStatusReference Status { get; set; }
        public ScheduleTypeReference Type { get; set; }
        public ScheduleSpanReference Span { get; set; }
    }

    public partial class ServiceTask
    {
        public IDictionary<string, string> _info { get; set; }
    }

    public partial class ServiceTicketNote
    {
        public int Id { get; set; }
        public string NoteType { get; set; }
        public TicketReference Ticket { get; set; }
        public string Text { get; set; }
        public bool? IsMarkdownFlag { get; set; }
        public bool? DetailDescriptionFlag { get; set; }
        public bool? InternalAnalysisFlag { get; set; }
        public bool? ResolutionFlag { get; set; }
        public string TimeStart { get; set; }
        public string TimeEnd { get; set; }
        public bool? BundledFlag { get; set; }
        public bool? MergedFlag { get; set; }
        public bool? IssueFlag { get; set; }
        public string OriginalAuthor { get; set; }
        public MemberReference Member { get; set; }
        public ContactReference Contact { get; set; }
        public IDictionary<string, string> _info { get; set; }
    }

    public partial class ServiceCodeReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }

    public partial class TimeSheetReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }

    public partial class ProjectPhaseReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }

    public partial class ReminderReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }

    public partial class ScheduleStatusReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }

    public partial class ScheduleTypeReference
    {
        public int? Id { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }

    public partial class ScheduleSpanReference
    {
        public int? Id { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }
}
