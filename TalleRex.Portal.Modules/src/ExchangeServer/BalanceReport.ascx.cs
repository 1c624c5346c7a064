/*
 * Declares a portal module whose init and load handlers are empty, so it adds no behaviour here.
 */
using System;
using System.Web;

namespace TalleRex.Portal.ExchangeServer
{
    public class BalanceReport : TalleRexModuleBase
    {
        protected void Page_Init(object sender, EventArgs e)
        {
        }
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
