/*
 * Definition of a security compliance data column: ID, name, short and long descriptions, creation
 * date, optional update date and an active flag.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class SecurityComplianceDataColumn
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public bool IsActive { get; set; }
    }
}
