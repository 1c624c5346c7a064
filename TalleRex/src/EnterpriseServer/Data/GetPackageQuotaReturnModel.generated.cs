namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    #pragma warning disable 1591

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPackageQuotaReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int QuotaID { get; set; } // QuotaID

        [DataMember(Order = 2, IsRequired = true)]
        public string QuotaName { get; set; } // QuotaName

        [DataMember(Order = 3, IsRequired = true)]
        public string QuotaDescription { get; set; } // QuotaDescription

        [DataMember(Order = 4, IsRequired = true)]
        public int QuotaTypeID { get; set; } // QuotaTypeID

        [DataMember(Order = 5, IsRequired = false)]
        public int? QuotaAllocatedValue { get; set; } // QuotaAllocatedValue

        [DataMember(Order = 6, IsRequired = false)]
        public int? QuotaUsedValue { get; set; } // QuotaUsedValue
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPackageQuotasForEditReturnModel
    {
        // Result #1
      [DataMember(Order = 1, IsRequired = true)]
        public List<ResultSetModel1> ResultSet1;

        // Result #2
      [DataMember(Order = 2, IsRequired = true)]
        public List<ResultSetModel2> ResultSet2;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel1
        {
            [DataMember(Order = 1, IsRequired = true)]
            public int GroupID { get; set; } // GroupID

            [DataMember(Order = 2, IsRequired = true)]
            public string GroupName { get; set; } // GroupName

            [DataMember(Order = 3, IsRequired = false)]
            public bool? CalculateDiskSpace { get; set; } // CalculateDiskSpace

            [DataMember(Order = 4, IsRequired = false)]
            public bool? CalculateBandwidth { get; set; } // CalculateBandwidth

            [DataMember(Order = 5, IsRequired = false)]
            public bool? Enabled { get; set; } // Enabled

            [DataMember(Order = 6, IsRequired = false)]
            public bool? ParentEnabled { get; set; } // ParentEnabled
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel2
        {
            [DataMember(Order = 1, IsRequired = true)]
            public int QuotaID { get; set; } // QuotaID

            [DataMember(Order = 2, IsRequired = true)]
            public int GroupID { get; set; } // GroupID

            [DataMember(Order = 3, IsRequired = true)]
            public string QuotaName { get; set; } // QuotaName

            [DataMember(Order = 4, IsRequired = true)]
            public string QuotaDescription { get; set; } // QuotaDescription

            [DataMember(Order = 5, IsRequired = true)]
            public int QuotaTypeID { get; set; } // QuotaTypeID

            [DataMember(Order = 6, IsRequired = false)]
            public int? QuotaValue { get; set; } // QuotaValue

            [DataMember(Order = 7, IsRequired = false)]
            public int? ParentQuotaValue { get; set; } // ParentQuotaValue
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPackageQuotasReturnModel
    {
        // Result #1
      [DataMember(Order = 1, IsRequired = true)]
        public List<ResultSetModel1> ResultSet1;

        // Result #2
      [DataMember(Order = 2, IsRequired = true)]
        public List<ResultSetModel2> ResultSet2;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel1
        {
            [DataMember(Order = 1, IsRequired = true)]
            public int GroupID { get; set; } // GroupID

            [DataMember(Order = 2, IsRequired = true)]
            public string GroupName { get; set; } // GroupName

            [DataMember(Order = 3, IsRequired = false)]
            public bool? CalculateDiskSpace { get; set; } // CalculateDiskSpace

            [DataMember(Order = 4, IsRequired = false)]
            public bool? CalculateBandwidth { get; set; } // CalculateBandwidth

            [DataMember(Order = 5, IsRequired = false)]
            public bool? ParentEnabled { get; set; } // ParentEnabled
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel2
        {
            [DataMember(Order = 1, IsRequired = true)]
            public int QuotaID { get; set; } // QuotaID

            [DataMember(Order = 2, IsRequired = true)]
            public int GroupID { get; set; } // GroupID

            [DataMember(Order = 3, IsRequired = true)]
            public string GroupName { get; set; } // GroupName

            [DataMember(Order = 4, IsRequired = true)]
            public string QuotaName { get; set; } // QuotaName

            [DataMember(Order = 5, IsRequired = true)]
            public string QuotaDescription { get; set; } // QuotaDescription

            [DataMember(Order = 6, IsRequired = true)]
            public int QuotaTypeID { get; set; } // QuotaTypeID

            [DataMember(Order = 7, IsRequired = false)]
            public int? QuotaValue { get; set; } // QuotaValue

            [DataMember(Order = 8, IsRequired = false)]
            public int? ParentQuotaValue { get; set; } // ParentQuotaValue

            [DataMember(Order = 9, IsRequired = false)]
            public int? QuotaUsedValue { get; set; } // QuotaUsedValue
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPackageReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int PackageID { get; set; } // PackageID

        [DataMember(Order = 2, IsRequired = false)]
        public int? ParentPackageID { get; set; } // ParentPackageID

        [DataMember(Order = 3, IsRequired = true)]
        public int UserID { get; set; } // UserID

        [DataMember(Order = 4, IsRequired = true)]
        public string PackageName { get; set; } // PackageName

        [DataMember(Order = 5, IsRequired = true)]
        public string PackageComments { get; set; } // PackageComments

        [DataMember(Order = 6, IsRequired = false)]
        public int? ServerID { get; set; } // ServerID

        [DataMember(Order = 7, IsRequired = true)]
        public int StatusID { get; set; } // StatusID

        [DataMember(Order = 8, IsRequired = false)]
        public int? PlanID { get; set; } // PlanID

        [DataMember(Order = 9, IsRequired = false)]
        public DateTime? PurchaseDate { get; set; } // PurchaseDate

        [DataMember(Order = 10, IsRequired = true)]
        public bool OverrideQuotas { get; set; } // OverrideQuotas

        [DataMember(Order = 11, IsRequired = true)]
        public bool DefaultTopPackage { get; set; } // DefaultTopPackage

        [DataMember(Order = 12, IsRequired = false)]
        public bool? IsEcommerceManaged { get; set; } // IsEcommerceManaged
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPackagesBandwidthPagedReturnModel
    {
        // Result #1
      [DataMember(Order = 1, IsRequired = true)]
        public List<ResultSetModel1> ResultSet1;

        // Result #2
      [DataMember(Order = 2, IsRequired = true)]
        public List<ResultSetModel2> ResultSet2;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel1
        {
            [DataMember(Order = 1, IsRequired = false)]
            public int? Column1 { get; set; }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel2
        {
            [DataMember(Order = 1, IsRequired = false)]
            public int? PackageID { get; set; } // PackageID

            [DataMember(Order = 2, IsRequired = false)]
            public int? QuotaValue { get; set; } // QuotaValue

            [DataMember(Order = 3, IsRequired = false)]
            public int? Bandwidth { get; set; } // Bandwidth

            [DataMember(Order = 4, IsRequired = false)]
            public int? UsagePercentage { get; set; } // UsagePercentage

            [DataMember(Order = 5, IsRequired = true)]
            public string PackageName { get; set; } // PackageName

            [DataMember(Order = 6, IsRequired = false)]
            public int? PackagesNumber { get; set; } // PackagesNumber

            [DataMember(Order = 7, IsRequired = true)]
            public int StatusID { get; set; } // StatusID

            [DataMember(Order = 8, IsRequired = true)]
            public int UserID { get; set; } // UserID

            [DataMember(Order = 9, IsRequired = true)]
            public string Username { get; set; } // Username

            [DataMember(Order = 10, IsRequired = true)]
            public string FirstName { get; set; } // FirstName

            [DataMember(Order = 11, IsRequired = true)]
            public string LastName { get; set; } // LastName

            [DataMember(Order = 12, IsRequired = true)]
            public string FullName { get; set; } // FullName

            [DataMember(Order = 13, IsRequired = true)]
            public int RoleID { get; set; } // RoleID

            [DataMember(Order = 14, IsRequired = true)]
            public string Email { get; set; } // Email

            [DataMember(Order = 15, IsRequired = true)]
            public string UserComments { get; set; } // UserComments
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPackagesDiskspacePagedReturnModel
    {
        // Result #1
      [DataMember(Order = 1, IsRequired = true)]
        public List<ResultSetModel1> ResultSet1;

        // Result #2
      [DataMember(Order = 2, IsRequired = true)]
        public List<ResultSetModel2> ResultSet2;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel1
        {
            [DataMember(Order = 1, IsRequired = false)]
            public int? Column1 { get; set; }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel2
        {
            [DataMember(Order = 1, IsRequired = false)]
            public int? PackageID { get; set; } // PackageID

            [DataMember(Order = 2, IsRequired = false)]
            public int? QuotaValue { get; set; } // QuotaValue

            [DataMember(Order = 3, IsRequired = false)]
            public int? Diskspace { get; set; } // Diskspace

            [DataMember(Order = 4, IsRequired = false)]
            public int? UsagePercentage { get; set; } // UsagePercentage

            [DataMember(Order = 5, IsRequired = true)]
            public string PackageName { get; set; } // PackageName

            [DataMember(Order = 6, IsRequired = false)]
            public int? PackagesNumber { get; set; } // PackagesNumber

            [DataMember(Order = 7, IsRequired = true)]
            public int StatusID { get; set; } // StatusID

            [DataMember(Order = 8, IsRequired = true)]
            public int UserID { get; set; } // UserID

            [DataMember(Order = 9, IsRequired = true)]
            public string Username { get; set; } // Username

            [DataMember(Order = 10, IsRequired = true)]
            public string FirstName { get; set; } // FirstName

            [DataMember(Order = 11, IsRequired = true)]
            public string LastName { get; set; } // LastName

            [DataMember(Order = 12, IsRequired = true)]
            public string FullName { get; set; } // FullName

            [DataMember(Order = 13, IsRequired = true)]
            public int RoleID { get; set; } // RoleID

            [DataMember(Order = 14, IsRequired = true)]
            public string Email { get; set; } // Email

            [DataMember(Order = 15, IsRequired = true)]
            public string UserComments { get; set; } // UserComments
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPackageSettingsReturnModel
    {
        // Result #1
      [DataMember(Order = 1, IsRequired = true)]
        public List<ResultSetModel1> ResultSet1;

        // Result #2
      [DataMember(Order = 2, IsRequired = true)]
        public List<ResultSetModel2> ResultSet2;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel1
        {
            [DataMember(Order = 1, IsRequired = false)]
            public int? PackageID { get; set; } // PackageID

            [DataMember(Order = 2, IsRequired = true)]
            public string PropertyName { get; set; } // PropertyName

            [DataMember(Order = 3, IsRequired = true)]
            public string PropertyValue { get; set; } // PropertyValue
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public   class ResultSetModel2
        {
            [DataMember(Order = 1, IsRequired = true)]
            public int PackageID { get; set; } // PackageID

            [DataMember(Order = 2, IsRequired = true)]
            public string PropertyName { get; set; } // PropertyName

            [DataMember(Order = 3, IsRequired = true)]
            public string PropertyValue { get; set; } // PropertyValue
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPackagesReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int PackageID { get; set; } // PackageID

        [DataMember(Order = 2, IsRequired = false)]
        public int? ParentPackageID { get; set; } // ParentPackageID

        [DataMember(Order = 3, IsRequired = true)]
        public string PackageName { get; set; } // PackageName

        [DataMember(Order = 4, IsRequired = true)]
        public int StatusID { get; set; } // StatusID

        [DataMember(Order = 5, IsRequired = false)]
        public DateTime? PurchaseDate { get; set; } // PurchaseDate

        [DataMember(Order = 6, IsRequired = false)]
        public int? ServerID { get; set; } // ServerID

        [DataMember(Order = 7, IsRequired = true)]
        public string ServerName { get; set; } // ServerName

        [DataMember(Order = 8, IsRequired = true)]
        public string ServerComments { get; set; } // ServerComments

        [DataMember(Order = 9, IsRequired = false)]
        public bool? VirtualServer { get; set; } // VirtualServer

        [DataMember(Order = 10, IsRequired = false)]
        public int? PlanID { get; set; } // PlanID

        [DataMember(Order = 11, IsRequired = true)]
        public string PlanName { get; set; } // PlanName

        [DataMember(Order = 12, IsRequired = true)]
        public int UserID { get; set; } // UserID

        [DataMember(Order = 13, IsRequired = true)]
        public string Username { get; set; } // Username

        [DataMember(Order = 14, IsRequired = true)]
        public string FirstName { get; set; } // FirstName

        [DataMember(Order = 15, IsRequired = true)]
        public string LastName { get; set; } // LastName

        [DataMember(Order = 16, IsRequired = true)]
        public int RoleID { get; set; } // RoleID

        [DataMember(Order = 17, IsRequired = true)]
        public string Email { get; set; } // Email

        [DataMember(Order = 18, IsRequired = true)]
        public bool DefaultTopPackage { get; set; } // DefaultTopPackage
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPackageUnassignedIpAddressesReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int PackageAddressID { get; set; } // PackageAddressID

        [DataMember(Order = 2, IsRequired = true)]
        public int AddressID { get; set; } // AddressID

        [DataMember(Order = 3, IsRequired = true)]
        public string ExternalIP { get; set; } // ExternalIP

        [DataMember(Order = 4, IsRequired = true)]
        public string InternalIP { get; set; } // InternalIP

        [DataMember(Order = 5, IsRequired = false)]
        public int? ServerID { get; set; } // ServerID

        [DataMember(Order = 6, IsRequired = false)]
        public int? PoolID { get; set; } // PoolID

        [DataMember(Order = 7, IsRequired = false)]
        public bool? IsPrimary { get; set; } // IsPrimary

        [DataMember(Order = 8, IsRequired = true)]
        public string SubnetMask { get; set; } // SubnetMask

        [DataMember(Order = 9, IsRequired = true)]
        public string DefaultGateway { get; set; } // DefaultGateway
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPeerAvailableOrganizationLocationsReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; } // ID

        [DataMember(Order = 2, IsRequired = true)]
        public int ItemID { get; set; } // ItemID

        [DataMember(Order = 3, IsRequired = true)]
        public string LocationName { get; set; } // LocationName

        [DataMember(Order = 4, IsRequired = true)]
        public string LocationId { get; set; } // LocationId

        [DataMember(Order = 5, IsRequired = false)]
        public int? ManagerAccountId { get; set; } // ManagerAccountId

        [DataMember(Order = 6, IsRequired = true)]
        public string ItemName { get; set; } // ItemName
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPeerRoleModulesReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; } // ID

        [DataMember(Order = 2, IsRequired = true)]
        public int PeerRoleId { get; set; } // PeerRoleId

        [DataMember(Order = 3, IsRequired = true)]
        public string Page { get; set; } // Page

        [DataMember(Order = 4, IsRequired = true)]
        public string Control { get; set; } // Control

        [DataMember(Order = 5, IsRequired = true)]
        public int AccessType { get; set; } // AccessType
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public   class GetPeerRoleReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; } // ID

        [DataMember(Order = 2, IsRequired = true)]
        public int OwnerUserId { get; set; } // OwnerUserId

        [DataMember(Order = 3, IsRequired = true)]
        public string Name { get; set; } // Name

        [DataMember(Order = 4, IsRequired = false)]
        public bool? Inheritable { get; set; } // Inheritable
    }

    #pragma warning restore 1591
}
