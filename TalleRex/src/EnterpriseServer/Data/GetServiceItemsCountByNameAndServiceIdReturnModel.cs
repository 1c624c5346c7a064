using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
[System.Runtime.Serialization.DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class GetServiceItemsCountByNameAndServiceIdReturnModel
{

  

    
    #region POCO classes

    [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = false)]
    public int? Column1 { get; set; }

    #endregion
}
}
