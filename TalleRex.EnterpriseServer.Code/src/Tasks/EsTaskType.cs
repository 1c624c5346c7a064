namespace TalleRex.EnterpriseServer.Code.Tasks
{
    // Task sources (ITaskManager.StartTask's first argument) named by constant, as ConnectWiseController
    // calls them. The value is the source string other calls pass inline.
    public static class EsTaskType
    {
        public const string CONNECT_WISE = "CONNECT_WISE";
    }

    // Task names (StartTask's second argument) named by constant; each is its own name.
    public static class EsTaskAction
    {
        public const string SET_OPPORTUNITIES_REPORT = "SET_OPPORTUNITIES_REPORT";
        public const string ADD_EMAIL_SECURITY_ALERT = "ADD_EMAIL_SECURITY_ALERT";
        public const string UPDATE_EMAIL_SECURITY_ALERT = "UPDATE_EMAIL_SECURITY_ALERT";
        public const string GET_EMAIL_SECURITY_ALERTS = "GET_EMAIL_SECURITY_ALERTS";
        public const string ADD_CONNECT_WISE_ORGANIZATION_LOCATION = "ADD_CONNECT_WISE_ORGANIZATION_LOCATION";
        public const string UPDATE_CONNECT_WISE_ORGANIZATION_LOCATION = "UPDATE_CONNECT_WISE_ORGANIZATION_LOCATION";
        public const string REMOVE_CONNECT_WISE_ORGANIZATION_LOCATION = "REMOVE_CONNECT_WISE_ORGANIZATION_LOCATION";
        public const string GET_CONNECT_WISE_ORGANIZATION_LOCATIONS = "GET_CONNECT_WISE_ORGANIZATION_LOCATIONS";
        public const string ADD_DOMAIN_DKIM_SIGNATURE = "ADD_DOMAIN_DKIM_SIGNATURE";
        public const string UPDATE_DOMAIN_DKIM_SIGNATURE = "UPDATE_DOMAIN_DKIM_SIGNATURE";
        public const string GET_DOMAINS_DKIM_SIGNATURE = "GET_DOMAINS_DKIM_SIGNATURE";
    }
}

namespace TalleRex.EnterpriseServer.Code.Tasks
{
    // The same task sources and names under the older names ConnectWiseController.AddSchedule uses.
    public static class WorkCategories
    {
        public const string CONNECT_WISE = EsTaskType.CONNECT_WISE;
    }

    public static class WorkActions
    {
        public const string ADD_SCHEDULE = "ADD_SCHEDULE";
    }
}
