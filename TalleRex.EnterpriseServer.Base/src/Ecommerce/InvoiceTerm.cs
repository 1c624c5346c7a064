/*
 * Holds a named invoice payment term with its number of days and a flag marking the default term.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class InvoiceTerm
    {
        public int TermId { get; set; }
        public string TermName { get; set; }
        public int TermDays { get; set; }
        public bool IsDefault { get; set; }
    }
}
