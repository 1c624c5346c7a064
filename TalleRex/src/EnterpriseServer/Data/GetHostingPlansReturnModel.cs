#region Using Directives

using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

#endregion

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetHostingPlansReturnModel
    {
        #region Primitive Properties

        [DataMember(Order = 1, IsRequired = true)]
        public int PlanID
            { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public int? UserID
            { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public int? PackageID
            { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public string PlanName
            { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public string PlanDescription
            { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public bool Available
            { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public decimal? SetupPrice
            { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public decimal? RecurringPrice
            { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public int? RecurrenceLength
            { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public int? RecurrenceUnit
            { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public bool? IsAddon
            { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public int? PackagesNumber
            { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public int? ServerID
            { get; set; }

        [DataMember(Order = 14, IsRequired = true)]
        public string ServerName
            { get; set; }

        [DataMember(Order = 15, IsRequired = true)]
        public string ServerComments
            { get; set; }

        [DataMember(Order = 16, IsRequired = false)]
        public bool? VirtualServer
            { get; set; }

        [DataMember(Order = 17, IsRequired = false)]
        public int? PackageID1
            { get; set; }

        [DataMember(Order = 18, IsRequired = true)]
        public string PackageName
            { get; set; }

        [DataMember(Order = 19, IsRequired = false)]
        public bool? EcommerceEnabled
            { get; set; }

        #endregion
    }
}
