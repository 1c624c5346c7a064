/*
 * Notification group records. A group belongs to a user ID and has a name, a description and an
 * array of recipients, each given by ID, email and first and last name. A separate row links a
 * group to a schedule by their IDs.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class NotificationGroupInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int UserId { get; set; }
        public NotificationGroupUserInfo[] Recipients { get; set; }
    }

    public class NotificationGroupUserInfo
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
    public class NotificationGroupScheduleInfo
    {
        public int NotificationGroupId { get; set; }
        public int ScheduleId { get; set; }
    }
}
