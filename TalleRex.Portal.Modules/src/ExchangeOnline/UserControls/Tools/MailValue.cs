/*
 * Serializable row for one mail entry: Id, stored Value, shown Text and the name of its remove
 * button.
 */
using System;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools
{
    [Serializable]
    public class MailValue
    {
        public int Id { get; set; }
        public string Value { get; set; }
        public string Text { get; set; }
        public string RemoveButtonName { get; set; }
    }
}
