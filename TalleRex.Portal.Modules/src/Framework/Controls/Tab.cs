namespace TalleRex.Portal.Code.UserControls
{
    /// <summary>
    /// One tab of a module's tab strip: the tabs controls bind a list of these to their DataList (dlTabs), whose
    /// item template links Name to Url; Id is the control key the tab opens.
    /// </summary>
    public class Tab
    {
        public Tab(string id, string name, string url)
        {
            Id = id;
            Name = name;
            Url = url;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }

        /// <summary>Inline style of the tab's item, when a tabs control sets one.</summary>
        public string Style { get; set; }
    }
}
