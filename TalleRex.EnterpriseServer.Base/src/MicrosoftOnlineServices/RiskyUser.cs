using System;

namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// A user whose Entra ID risk detection has a ConnectWise ticket: a row of ConnectWiseRiskDetectionTickets
    /// (TalleRex.EnterpriseServer.DataBase's migrations 4367, 4379, 4387), which TalleRex.EnterpriseServer.Code's EsMapper.ToRiskyUser copies. UserId is the Entra object id.
    /// </summary>
    [Serializable]
    public class RiskyUser
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int TicketId { get; set; }
        public string UserId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public int RiskDetectionType { get; set; }
        public bool UserIsRisky { get; set; }
    }
}
