namespace TalleRex.EnterpriseServer.Data
{
    using System.Runtime.Serialization;
    
    
    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetUserEnterpriseFolderWithOwaEditPermissionReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public string FolderName { get; set; }
    }
}
