using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
[System.Runtime.Serialization.DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class GetServiceItemTypesReturnModel
{

  

    
    #region POCO classes

    [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
    public int ItemTypeID { get; set; } // ItemTypeID

    [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = false)]
    public int? GroupID { get; set; } // GroupID

    [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
    public string DisplayName { get; set; } // DisplayName

    [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
    public string TypeName { get; set; } // TypeName

    [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
    public int TypeOrder { get; set; } // TypeOrder

    [System.Runtime.Serialization.DataMember(Order = 6, IsRequired = false)]
    public bool? CalculateDiskSpace { get; set; } // CalculateDiskSpace

    [System.Runtime.Serialization.DataMember(Order = 7, IsRequired = false)]
    public bool? CalculateBandwidth { get; set; } // CalculateBandwidth

    [System.Runtime.Serialization.DataMember(Order = 8, IsRequired = false)]
    public bool? Suspendable { get; set; } // Suspendable

    [System.Runtime.Serialization.DataMember(Order = 9, IsRequired = false)]
    public bool? Disposable { get; set; } // Disposable

    [System.Runtime.Serialization.DataMember(Order = 10, IsRequired = false)]
    public bool? Searchable { get; set; } // Searchable

    [System.Runtime.Serialization.DataMember(Order = 11, IsRequired = true)]
    public bool Importable { get; set; } // Importable

    [System.Runtime.Serialization.DataMember(Order = 12, IsRequired = true)]
    public bool Backupable { get; set; } // Backupable

    #endregion
}
}
