using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
[System.Runtime.Serialization.DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class GetServicesByGroupIdReturnModel
{

  

    
    #region POCO classes

    [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
    public int ServiceID { get; set; } // ServiceID

    [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
    public string ServiceName { get; set; } // ServiceName

    [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
    public int ServerID { get; set; } // ServerID

    [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = false)]
    public int? ServiceQuotaValue { get; set; } // ServiceQuotaValue

    [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
    public string ServerName { get; set; } // ServerName

    [System.Runtime.Serialization.DataMember(Order = 6, IsRequired = true)]
    public int ProviderID { get; set; } // ProviderID

    [System.Runtime.Serialization.DataMember(Order = 7, IsRequired = true)]
    public string FullServiceName { get; set; } // FullServiceName

    #endregion
}
}
