namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// Describes the shape of sub-models, which contain the bare minimum of properties: Id and Name
    /// </summary>
    public class ConnectWiseApiIdName
    {
        /// <summary>
        /// Model ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Model Name
        /// </summary>
        public string Name { get; set; }
    }
}
