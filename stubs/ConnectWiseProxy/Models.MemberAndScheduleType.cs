// Stand-in for the models of ConnectWiseProxy.GeneratedProxy (ConnectWise Manage REST API objects): the Member and
// ScheduleType properties ConnectWiseController reads, and the two reference objects they name.
namespace ConnectWiseProxy.GeneratedProxy
{
    public partial class Member
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PrimaryEmail { get; set; }
        public string OfficeEmail { get; set; }
        public string MobileEmail { get; set; }
        public string HomeEmail { get; set; }
        public bool? CalendarSyncIntegrationFlag { get; set; }
        public DirectionalSyncReference DirectionalSync { get; set; }
        public Office365Reference Office365 { get; set; }
        public string MapiName { get; set; }
    }

    public partial class ScheduleType
    {
        public string Identifier { get; set; }
    }

    public partial class DirectionalSyncReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }

    public partial class Office365Reference
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
