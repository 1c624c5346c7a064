/*
 * Lists package sources in a grid and routes row commands by name: Edit redirects to the general
 * edit page for that source, and Remove asks the enterprise server to delete it. The add button
 * redirects to the add page. A failure while removing is shown through the module's error message
 * instead of propagating.
 */
namespace TalleRex.Portal
{
    using TalleRex.EnterpriseServer;
    using System;
    using System.Web.UI;

    public partial class ChocoSources : TalleRexModuleBase
    {
        /// <summary>
        /// Member names must match the CommandName strings the grid rows send, because
        /// gvChocoSources_RowCommand parses them with Enum.TryParse.
        /// </summary>
        public enum ChocoFeedCommand
        {
            Edit,
            Remove
        }

        // ------------------
        // Event Handlers
        // ------------------
        protected void Page_Load(object sender, EventArgs e)
        { }

        protected void gvChocoSources_RowCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            ChocoFeedCommand cmdName;
            // Command names that do not parse, and arguments that are not integers, are ignored
            // without any message.
            if (Enum.TryParse(e.CommandName, out cmdName))
            {
                int sourceId;

                switch (cmdName)
                {
                    case ChocoFeedCommand.Edit:
                        if (int.TryParse(e.CommandArgument.ToString(), out sourceId))
                            this.EditChocoSource(sourceId);
                        break;
                    case ChocoFeedCommand.Remove:
                        if (int.TryParse(e.CommandArgument.ToString(), out sourceId))
                            this.RemoveChocoSource(sourceId);
                        break;
                }
            }
        }

        protected void btnAddChocoSource_Click(object sender, EventArgs e)
        {
            Response.Redirect(this.EditUrl("add_choco_source"));
        }

        // -----------------
        // Utilities
        // -----------------
        private void EditChocoSource(int sourceId)

        {
            // The source id travels as the ItemID query value; for example, id 7 becomes ItemID=7.
            Response.Redirect(this.EditUrl("edit_choco_source_general", string.Format("ItemID={0}", sourceId)));
        }

        private void RemoveChocoSource(int sourceId)
        {
            try
            {
                ES.Services.RDS.RemoveChocoSource(sourceId);
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage("CHOCO_SOURCE_NOT_REMOVED", ex);
            }
        }
    }
}
