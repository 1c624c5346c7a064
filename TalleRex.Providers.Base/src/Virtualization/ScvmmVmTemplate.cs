namespace TalleRex.Providers.Virtualization
{
    /// <summary>
    /// A VM template reference. Unlike its neighbours, it carries no AutoDataContract attribute.
    /// </summary>
    public class ScvmmVmTemplate
    {
        /// <summary>
        /// VM template ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// VM template name
        /// </summary>
        public string Name { get; set; }
    }
}
