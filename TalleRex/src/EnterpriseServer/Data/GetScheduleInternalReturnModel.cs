using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetScheduleInternalReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int ScheduleID { get; set; } // ScheduleID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public string TaskID { get; set; } // TaskID

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public string TaskType { get; set; } // TaskType

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public int RoleID { get; set; } // RoleID

        [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = false)]
		public int? PackageID { get; set; } // PackageID

        [System.Runtime.Serialization.DataMember(Order = 6, IsRequired = true)]
		public string ScheduleName { get; set; } // ScheduleName

        [System.Runtime.Serialization.DataMember(Order = 7, IsRequired = true)]
		public string ScheduleTypeID { get; set; } // ScheduleTypeID

        [System.Runtime.Serialization.DataMember(Order = 8, IsRequired = false)]
		public int? Interval { get; set; } // Interval

        [System.Runtime.Serialization.DataMember(Order = 9, IsRequired = false)]
		public DateTime? FromTime { get; set; } // FromTime

        [System.Runtime.Serialization.DataMember(Order = 10, IsRequired = false)]
		public DateTime? ToTime { get; set; } // ToTime

        [System.Runtime.Serialization.DataMember(Order = 11, IsRequired = false)]
		public DateTime? StartTime { get; set; } // StartTime

        [System.Runtime.Serialization.DataMember(Order = 12, IsRequired = false)]
		public DateTime? LastRun { get; set; } // LastRun

        [System.Runtime.Serialization.DataMember(Order = 13, IsRequired = false)]
		public DateTime? NextRun { get; set; } // NextRun

        [System.Runtime.Serialization.DataMember(Order = 14, IsRequired = true)]
		public bool Enabled { get; set; } // Enabled

        [System.Runtime.Serialization.DataMember(Order = 15, IsRequired = false)]
		public int? StatusID { get; set; } // StatusID

        [System.Runtime.Serialization.DataMember(Order = 16, IsRequired = true)]
		public string PriorityID { get; set; } // PriorityID

        [System.Runtime.Serialization.DataMember(Order = 17, IsRequired = false)]
		public int? HistoriesNumber { get; set; } // HistoriesNumber

        [System.Runtime.Serialization.DataMember(Order = 18, IsRequired = false)]
		public int? MaxExecutionTime { get; set; } // MaxExecutionTime

        [System.Runtime.Serialization.DataMember(Order = 19, IsRequired = false)]
		public int? WeekMonthDay { get; set; } // WeekMonthDay

	}

}
