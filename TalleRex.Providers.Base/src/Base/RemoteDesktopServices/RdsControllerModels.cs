using System;
using System.Collections.Generic;

// Models the enterprise server's remote desktop controller (TalleRex.EnterpriseServer.Code IRemoteDesktopServicesController) takes and returns.
// RdsCertificate, RdsMessage and RdsCollectionCustomSetting carry the columns of their tables; RdsCollectionSetting
// the name and value RemoteDesktopServicesHelpers reads; the others are handed through by the web API only.
namespace TalleRex.Providers.Base.RemoteDesktopServices
{
    /// <summary>One page of RDS servers and how many there are in all.</summary>
    [Serializable]
    public class RdsServersPaged
    {
        public int RecordsCount { get; set; }
        public RdsServer[] Servers { get; set; }
    }

    /// <summary>One page of an organization's RDS collections and how many there are in all.</summary>
    [Serializable]
    public class RdsCollectionPaged
    {
        public int RecordsCount { get; set; }
        public RdsCollection[] Collections { get; set; }
    }

    /// <summary>The certificate of an RDS service (a row of RDSCertificates).</summary>
    [Serializable]
    public class RdsCertificate
    {
        public int Id { get; set; }
        public int ServiceId { get; set; }
        public string Content { get; set; }
        public string Hash { get; set; }
        public string FileName { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ExpiryDate { get; set; }
    }

    /// <summary>A message sent to the users of an RDS collection (a row of RDSMessages).</summary>
    [Serializable]
    public class RdsMessage
    {
        public int Id { get; set; }
        public int RdsCollectionId { get; set; }
        public string MessageText { get; set; }
        public string Username { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>A stored setting of an RDS collection: the RdsCollectionSettings property it sets and its value.</summary>
    [Serializable]
    public class RdsCollectionSetting
    {
        public string PropertyName { get; set; }
        public object PropertyValue { get; set; }
    }

    /// <summary>An RDP setting chosen for one RDS collection.</summary>
    [Serializable]
    public class RdsCollectionCustomSetting
    {
        public int Id { get; set; }
        public int RdpSettingId { get; set; }
        public int RdsCollectionId { get; set; }
    }

    /// <summary>An RDP setting that collections may take.</summary>
    [Serializable]
    public class RdpCollectionSetting
    {
    }

    /// <summary>The state of an RDS server as the controller reads it.</summary>
    [Serializable]
    public class RdsServerStatusInfo
    {
        public string Status { get; set; }
    }

    /// <summary>The full-desktop settings of an RDS collection.</summary>
    [Serializable]
    public class RdsFullDesktopSettings
    {
    }
}
