namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class DeviceInfoEntity
    {
        /// <summary>DeviceInfo.Info: the agent's device information JSON, stored encrypted (see dbo.EncryptDevice).</summary>
        public string Info { get; set; }
    }
}
