namespace TalleRex.EnterpriseServer.Base.Common;

    public partial class PagedData<T>
    {
        // The names TalleRex.EnterpriseServer.Code's WindowsAgentController.ComplianceSettingEditsAndApplications sets the count and page under (Total and Page); not serialized twice.
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::System.Xml.Serialization.XmlIgnore]
        public int TotalCount { get => Total; set => Total = value; }

        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::System.Xml.Serialization.XmlIgnore]
        public int PageIndex { get => Page; set => Page = value; }
    }
