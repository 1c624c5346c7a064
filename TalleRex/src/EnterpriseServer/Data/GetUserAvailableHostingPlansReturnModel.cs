namespace TalleRex.EnterpriseServer.Data
{
    using System.Runtime.Serialization;
    using System;
    
    
    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetUserAvailableHostingPlansReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int PlanID { get; set; }
        [DataMember(Order = 2, IsRequired = false)]
        public Nullable<int> PackageID { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public string PlanName { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string PlanDescription { get; set; }
        [DataMember(Order = 5, IsRequired = true)]
        public bool Available { get; set; }
        [DataMember(Order = 6, IsRequired = false)]
        public Nullable<int> ServerID { get; set; }
        [DataMember(Order = 7, IsRequired = false)]
        public Nullable<decimal> SetupPrice { get; set; }
        [DataMember(Order = 8, IsRequired = false)]
        public Nullable<decimal> RecurringPrice { get; set; }
        [DataMember(Order = 9, IsRequired = false)]
        public Nullable<int> RecurrenceLength { get; set; }
        [DataMember(Order = 10, IsRequired = false)]
        public Nullable<int> RecurrenceUnit { get; set; }
        [DataMember(Order = 11, IsRequired = false)]
        public Nullable<bool> IsAddon { get; set; }
    }
}
