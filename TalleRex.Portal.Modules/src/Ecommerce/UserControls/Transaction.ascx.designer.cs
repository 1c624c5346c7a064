namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class Transaction
    {
        protected global::System.Web.UI.WebControls.Label lblId;
        protected global::System.Web.UI.WebControls.Label lblIdValue;
        protected global::System.Web.UI.WebControls.Label lblRelatedEntityName;
        protected global::System.Web.UI.WebControls.Label lblRelatedEntityNameValue;
        protected global::System.Web.UI.WebControls.Label lblProductName;
        protected global::System.Web.UI.WebControls.Label LblProductNameValue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowTransactionId;
        protected global::System.Web.UI.WebControls.Label lblTransactionId;
        protected global::System.Web.UI.WebControls.Label lblTransactionIdValue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowCheckNumber;
        protected global::System.Web.UI.WebControls.Label lblCheckNumber;
        protected global::System.Web.UI.WebControls.Label lblCheckNumberValue;
        protected global::System.Web.UI.WebControls.Label lblTransactionTypeName;
        protected global::System.Web.UI.WebControls.Label lblTransactionTypeNameValue;
        protected global::System.Web.UI.WebControls.Label lblPaymentProfileName;
        protected global::System.Web.UI.WebControls.Label lblPaymentProfileNameValue;
        protected global::System.Web.UI.WebControls.Label lblStartBalance;
        protected global::System.Web.UI.WebControls.Label lblStartBalanceValue;
        protected global::System.Web.UI.WebControls.Label lblEndBalance;
        protected global::System.Web.UI.WebControls.Label lblEndBalanceValue;
        protected global::System.Web.UI.WebControls.Label lblAmount;
        protected global::System.Web.UI.WebControls.Label lblAmountValue;
        protected global::System.Web.UI.WebControls.Label lblComment;
        protected global::System.Web.UI.WebControls.Label lblCommentValue;
        protected global::System.Web.UI.WebControls.Label lblCreatedAt;
        protected global::System.Web.UI.WebControls.Label lblCreatedAtValue;
        protected global::System.Web.UI.WebControls.Label lblAttachment;
        protected global::TalleRex.Portal.UserControls.FileUpload fileAttachment;
    }
}
