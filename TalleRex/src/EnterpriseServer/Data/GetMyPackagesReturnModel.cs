#region Using Directives

using System;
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
    public class GetMyPackagesReturnModel
    {
        #region Primitive Properties

        [DataMember(Order = 1, IsRequired = true)]
        public int PackageID
            { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public int? ParentPackageID
            { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string PackageName
            { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public int StatusID
            { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public int? PlanID
            { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public DateTime? PurchaseDate
            { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public string Comments
            { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public int? ServerID
            { get; set; }

        [DataMember(Order = 9, IsRequired = true)]
        public string ServerName
            { get; set; }

        [DataMember(Order = 10, IsRequired = true)]
        public string ServerComments
            { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public bool? VirtualServer
            { get; set; }

        [DataMember(Order = 12, IsRequired = true)]
        public string PlanName
            { get; set; }

        [DataMember(Order = 13, IsRequired = true)]
        public int UserID
            { get; set; }

        [DataMember(Order = 14, IsRequired = true)]
        public string Username
            { get; set; }

        [DataMember(Order = 15, IsRequired = true)]
        public string FirstName
            { get; set; }

        [DataMember(Order = 16, IsRequired = true)]
        public string LastName
            { get; set; }

        [DataMember(Order = 17, IsRequired = true)]
        public string FullName
            { get; set; }

        [DataMember(Order = 18, IsRequired = true)]
        public int RoleID
            { get; set; }

        [DataMember(Order = 19, IsRequired = true)]
        public string Email
            { get; set; }

        [DataMember(Order = 20, IsRequired = true)]
        public bool DefaultTopPackage
            { get; set; }

        [DataMember(Order = 21, IsRequired = false)]
        public bool? IsEcommerceManaged
            { get; set; }

        #endregion
    }
}
