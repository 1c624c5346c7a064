/*
 * Describes one installable component by ID, name, description, URL and Azure flag; FullName
 * formats "Name (Description)" and yields "Portal ()" when the description is null.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Upgrade
{
    public class ServerComponent
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Returns Name + ' (' + Description + ')'.
        /// </summary>
        public string FullName { get { return this.Name + " (" + this.Description + ")"; } }

        public bool IsAzure { get; set; }
    }
}
