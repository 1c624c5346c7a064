using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Runtime.Serialization;
using TalleRex.EnterpriseServer.Data.Interfaces;
using Newtonsoft.Json;
using EntityState = Microsoft.EntityFrameworkCore.EntityState;

namespace TalleRex.EnterpriseServer.Data
{
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

[DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class UsersTreeReturnModel
{
    [DataMember(Order = 1, IsRequired = false)]
    public int? UserID { get; set; }
}

}
