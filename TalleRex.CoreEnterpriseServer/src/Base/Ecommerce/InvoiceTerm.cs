/*
 * A named invoice payment term with its length in days and a default flag.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    public class InvoiceTerm
    {
        public int TermId { get; set; }
        public string TermName { get; set; }
        public int TermDays { get; set; }
        public bool IsDefault { get; set; }
    }
}
