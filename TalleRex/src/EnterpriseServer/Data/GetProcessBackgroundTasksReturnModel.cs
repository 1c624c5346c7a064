using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetProcessBackgroundTasks
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetProcessBackgroundTasksReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public string TaskID { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public int ScheduleID { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public int PackageID { get; set; }
        [DataMember(Order = 5, IsRequired = true)]
        public int UserID { get; set; }
        [DataMember(Order = 6, IsRequired = true)]
        public int EffectiveUserID { get; set; }
        [DataMember(Order = 7, IsRequired = true)]
        public string TaskName { get; set; }
        [DataMember(Order = 8, IsRequired = false)]
        public Int32? ItemID { get; set; }
        [DataMember(Order = 9, IsRequired = true)]
        public string ItemName { get; set; }
        [DataMember(Order = 10, IsRequired = true)]
        public DateTime StartDate { get; set; }
        [DataMember(Order = 11, IsRequired = false)]
        public DateTime? FinishDate { get; set; }
        [DataMember(Order = 12, IsRequired = true)]
        public int IndicatorCurrent { get; set; }
        [DataMember(Order = 13, IsRequired = true)]
        public int IndicatorMaximum { get; set; }
        [DataMember(Order = 14, IsRequired = true)]
        public int MaximumExecutionTime { get; set; }
        [DataMember(Order = 15, IsRequired = true)]
        public string Source { get; set; }
        [DataMember(Order = 16, IsRequired = true)]
        public int Severity { get; set; }
        [DataMember(Order = 17, IsRequired = false)]
        public Boolean? Completed { get; set; }
        [DataMember(Order = 18, IsRequired = false)]
        public Boolean? NotifyOnComplete { get; set; }
        [DataMember(Order = 19, IsRequired = true)]
        public int Status { get; set; }
    }
}
