using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// One row of the WinAgentSettings table (a settings template without its values), as
    /// GetWinAgentSettingsDataList reads it with SELECT * (columns from TalleRex.EnterpriseServer.DataBase's migrations).
    /// </summary>
    [Serializable]
    public class WinAgentSettingsDataModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public WinAgentSettingsType Type { get; set; }
        public int? ParentId { get; set; }
        public int? ItemId { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
