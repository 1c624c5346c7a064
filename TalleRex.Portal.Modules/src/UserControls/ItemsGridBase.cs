/*
 * Base for user controls that show items of type T in a GridView, keeping the unfiltered list and
 * an optional view filter in ViewState so both survive postbacks. SetItems stores the first list
 * it gets as OriginalItems, runs it through the filter and binds it. BindItems can merge new items
 * with rows already in the grid, using the subclass's Compare to drop duplicates. GetItems reads
 * items back from grid rows through GetGridItem and, when a filter is set, maps them back through
 * Unapply with OriginalItems. ItemsPopupGridBase adds a Show method and a settable callback that
 * takes the item list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters;

namespace TalleRex.Portal.UserControls
{
    public abstract class ItemsGridBase<T> : TalleRexControlBase
    {
        #region Constants

	    /// <summary>
	    /// ViewState keys under which the filter and the unfiltered item list are kept between
	    /// postbacks.
	    /// </summary>
	    private const string ViewFilterStateKey = "ViewFilterStateKey";
	    private const string OriginalItemsStateKey = "OriginalItemsStateKey";

	    #endregion
        #region Abstract

        /// <summary>
        /// Decides whether two items count as the same item; BindItems uses it to skip duplicates.
        /// </summary>
        protected abstract bool Compare(T first, T second);
        protected abstract GridView Grid { get; }
        /// <summary>
        /// Builds an item from a row for the given selection state; returning null leaves the row
        /// out of GetGridViewItems.
        /// </summary>
        protected abstract T GetGridItem(GridViewRow row, SelectedState state);

        #endregion

	    public IEnumerable<T> OriginalItems
	    {
		    // The as cast gives null when nothing is stored yet or the stored value is not an
		    // IEnumerable<T>.
		    get { return ViewState[OriginalItemsStateKey] as IEnumerable<T>; }
		    set { ViewState[OriginalItemsStateKey] = value; }
	    }

	    public IEnumerable<T> FilteredItems
	    {
		    get
		    {
				// Recomputed on every read; with no filter this is OriginalItems itself.
				IEnumerable<T> filteredItems = OriginalItems;
				if (_viewFilter != null)
				{
					filteredItems = _viewFilter.Apply(filteredItems);
				}
		        return filteredItems;
		    }
	    }
		
		#region Filtering

	    protected IViewFilter<T> _viewFilter
	    {
		    get { return ViewState[ViewFilterStateKey] as IViewFilter<T>; }
		    set { ViewState[ViewFilterStateKey] = value; }
	    }

		/// <summary>
		/// Does not rebind the grid; the filter takes effect on the next SetItems call or
		/// FilteredItems read.
		/// </summary>
		public void SetViewFilter(IViewFilter<T> filter)
		{
			_viewFilter = filter;
		}

		#endregion

	    #region Events

	    protected void Page_Load(object sender, EventArgs e)
	    {
		    // The script starts at the clicked checkbox and climbs four parent elements. It then
		    // sets every other enabled checkbox in that container to the clicked box's state.
		    if (!Page.ClientScript.IsClientScriptBlockRegistered("SelectAllCheckboxes"))
		    {
			    string script = @"
                                    function SelectAllCheckboxes(box)
                                        {
		                                    var state = box.checked;
                                            var elm = box.parentElement.parentElement.parentElement.parentElement.getElementsByTagName(""INPUT"");
                                            for(i = 0; i < elm.length; i++)
                                                if(elm[i].type == ""checkbox"" && elm[i].id != box.id && elm[i].checked != state && !elm[i].disabled)
		                                            elm[i].checked = state;
                                        }";

			    this.Page.ClientScript.RegisterClientScriptBlock(typeof (ItemsGridBase<T>), "SelectAllCheckboxes",
			                                                     script, true);
		    }
	    }

	    #endregion
	    #region Setters

	    public virtual void SetItems(IEnumerable<T> items)
	    {
			// Only the first call records the unfiltered list, so GetItems keeps unapplying
			// against that first list.
			if (OriginalItems == null)
			{
				OriginalItems = items;
			}
			
			if (_viewFilter != null)
		    {
			    items = _viewFilter.Apply(items);
		    }

			BindItems(items);
	    }

	    /// <summary>
	    /// When preserveExisten is true, current grid rows come first and new items are appended
	    /// unless Compare matches something already collected. Because earlier new items are also
	    /// collected, duplicates inside newItems are dropped too. Example: grid A, B plus new B, C,
	    /// C binds A, B, C.
	    /// </summary>
	    protected void BindItems(IEnumerable<T> newItems, bool preserveExisten = false)
	    {
		    var allItems = new List<T>();
			
		    if (preserveExisten)
			{
				allItems.AddRange(GetGridViewItems(SelectedState.All));
			}

			foreach (var newItem in newItems)
		    {
			    var uniqueItem = true;
			    foreach (var item in allItems)
			    {
				    if (Compare(newItem, item))
				    {
					    uniqueItem = false;
					    break;
				    }
			    }

				if (uniqueItem)
				{
					allItems.Add(newItem);
				}
		    }

			Grid.DataSource = allItems;
			Grid.DataBind();
	    }

		/// <summary>
		/// Rows for which GetGridItem returns null, such as rows outside the requested selection
		/// state, are skipped.
		/// </summary>
		protected List<T> GetGridViewItems(SelectedState state = SelectedState.All)
		{
			var items = new List<T>();

			for (int i = 0; i < Grid.Rows.Count; i++)
			{
				GridViewRow row = Grid.Rows[i];
				var item = GetGridItem(row, state);
				if (item != null)
				{
					items.Add(item);
				}
			}
			return items;
		}

		public List<T> GetItems(SelectedState state = SelectedState.All)
		{
			var items = GetGridViewItems(state);

			if (_viewFilter != null)
			{
				// Maps the rows visible under the filter back onto the unfiltered OriginalItems.
				items = _viewFilter.Unapply(items, OriginalItems).ToList();
			}

			return items;
		}

		/// <summary>
		/// Rebinding only the unselected rows removes the selected ones from the grid;
		/// OriginalItems is left unchanged.
		/// </summary>
		protected void RemoveSelectedItems()
		{
			var items = GetGridViewItems(SelectedState.Unselected);
			BindItems(items);
		}

		#endregion
    }

    public abstract class ItemsPopupGridBase<T> : ItemsGridBase<T>
    {
        #region Abstract

		public abstract void Show();

		#endregion

        #region Properties
	    public Action<IEnumerable<T>> SaveCallBack { get; set; }

	    #endregion
    }
}
