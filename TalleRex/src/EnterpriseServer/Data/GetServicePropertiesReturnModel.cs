using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
[System.Runtime.Serialization.DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class GetServicePropertiesReturnModel
{

  

    
    #region POCO classes

    [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
    public int ServiceID { get; set; } // ServiceID

    [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
    public string PropertyName { get; set; } // PropertyName

    [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
    public string PropertyValue { get; set; } // PropertyValue

    #endregion
}
}
