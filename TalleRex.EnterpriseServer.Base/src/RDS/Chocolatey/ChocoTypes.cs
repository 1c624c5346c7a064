using System;

namespace TalleRex.EnterpriseServer.Base.RDS.Chocolatey
{
    public enum ChocoPackageStatus
    {
        Inactive, Active
    }

    public enum ChocoSourceStatus
    {
        Inactive, Active
    }

    public class ChocoSource
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public int Status { get; set; }
    }

    public class ChocoPackage
    {
        public int Id { get; set; }
        public int SourceId { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Version { get; set; }
        public DateTime? PublishedDate { get; set; }
        public string Description { get; set; }
        public ChocoPackageStatus Status { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Base.RDS.Chocolatey
{
    /// <summary>One page of the Chocolatey applications of an RDS server or collection (handed through by the web API).</summary>
    public class ChocoApplicationsPaged
    {
        public int RecordsCount { get; set; }
        public ChocoPackage[] Packages { get; set; }
    }

    /// <summary>One page of the packages of a Chocolatey source (handed through by the web API).</summary>
    public class ChocoPackagesPaged
    {
        public int RecordsCount { get; set; }
        public ChocoPackage[] Packages { get; set; }
    }
}
