using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetScheduleBackgroundTasksReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int ID { get; set; } // ID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public Guid Guid { get; set; } // Guid

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public string TaskID { get; set; } // TaskID

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public int ScheduleID { get; set; } // ScheduleID

        [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
		public int PackageID { get; set; } // PackageID

        [System.Runtime.Serialization.DataMember(Order = 6, IsRequired = true)]
		public int UserID { get; set; } // UserID

        [System.Runtime.Serialization.DataMember(Order = 7, IsRequired = true)]
		public int EffectiveUserID { get; set; } // EffectiveUserID

        [System.Runtime.Serialization.DataMember(Order = 8, IsRequired = true)]
		public string TaskName { get; set; } // TaskName

        [System.Runtime.Serialization.DataMember(Order = 9, IsRequired = false)]
		public int? ItemID { get; set; } // ItemID

        [System.Runtime.Serialization.DataMember(Order = 10, IsRequired = true)]
		public string ItemName { get; set; } // ItemName

        [System.Runtime.Serialization.DataMember(Order = 11, IsRequired = true)]
		public DateTime StartDate { get; set; } // StartDate

        [System.Runtime.Serialization.DataMember(Order = 12, IsRequired = false)]
		public DateTime? FinishDate { get; set; } // FinishDate

        [System.Runtime.Serialization.DataMember(Order = 13, IsRequired = true)]
		public int IndicatorCurrent { get; set; } // IndicatorCurrent

        [System.Runtime.Serialization.DataMember(Order = 14, IsRequired = true)]
		public int IndicatorMaximum { get; set; } // IndicatorMaximum

        [System.Runtime.Serialization.DataMember(Order = 15, IsRequired = true)]
		public int MaximumExecutionTime { get; set; } // MaximumExecutionTime

        [System.Runtime.Serialization.DataMember(Order = 16, IsRequired = true)]
		public string Source { get; set; } // Source

        [System.Runtime.Serialization.DataMember(Order = 17, IsRequired = true)]
		public int Severity { get; set; } // Severity

        [System.Runtime.Serialization.DataMember(Order = 18, IsRequired = false)]
		public bool? Completed { get; set; } // Completed

        [System.Runtime.Serialization.DataMember(Order = 19, IsRequired = false)]
		public bool? NotifyOnComplete { get; set; } // NotifyOnComplete

        [System.Runtime.Serialization.DataMember(Order = 20, IsRequired = true)]
		public int Status { get; set; } // Status

	}

}
