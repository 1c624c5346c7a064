/*
 * A filter over item sequences, with Apply and an Unapply that also takes earlier values.
 */
using System.Collections.Generic;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters
{
    public interface IViewFilter<T>
    {
        IEnumerable<T> Apply(IEnumerable<T> items);
        IEnumerable<T> Unapply(IEnumerable<T> items, IEnumerable<T> oldValues);
    }
}
