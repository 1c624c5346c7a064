namespace TalleRex.Portal.Office365 {
    
    
    /// <summary>
    /// ChangeLicenseLine.
    /// </summary>
    public partial class ChangeLicenseLine {
        
        /// <summary>
        /// lblLicenseName control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblLicenseName;
        
        /// <summary>
        /// HdLicenseOfferId control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.HiddenField HdLicenseOfferId;
        
        /// <summary>
        /// externalLicense control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton externalLicense;
        
        /// <summary>
        /// ddlLicenses control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlLicenses;
        
        /// <summary>
        /// spanDeleteNewLicense control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDeleteNewLicense;
        
        /// <summary>
        /// lnkDeleteNewLicense control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton lnkDeleteNewLicense;
        
        /// <summary>
        /// chbRemove control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbRemove;
    }
}
