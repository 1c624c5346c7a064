/*
 * Value-type grouping of add-on products: a category name, a product count and a lazily created
 * list of product groups keyed by int. Equals(object) and both operators defer to the typed
 * Equals, which compares name, count and the list by reference, since List does not override
 * Equals.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.WebPortal.Models
{
	public struct AddonProductCategory : System.IEquatable<AddonProductCategory>
	{
		private string _categoryName;
		public string CategoryName
		{
			get
			{
				return _categoryName;
			}
			set
			{
				_categoryName = value;
			}
		}

		private int _productsCount;
		public int ProductsCount
		{
			get
			{
				return _productsCount;
			}
			set
			{
				_productsCount = value;
			}
		}

		private List<IGrouping<int, AddonProduct>> _items;
		public List<IGrouping<int, AddonProduct>> Items
		{
			get
			{
				// Because this is a struct, the list created here is stored only in the instance
				// the getter runs on; a copy taken before the first read still holds null.
				return _items ?? (_items = new List<IGrouping<int, AddonProduct>>());
			}
			set
			{
				_items = value;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj is AddonProductCategory)
			{
				var other = (AddonProductCategory) obj;
				return Equals(other);
			}
			return false;
		}

		public bool Equals(AddonProductCategory other)
		{
			return string.Equals(this.CategoryName, other.CategoryName) && this.ProductsCount == other.ProductsCount && this.Items.Equals(other.Items);
		}
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = (_items != null ? _items.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (CategoryName != null ? CategoryName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (ProductsCount);

				return hashCode;
			}
		}

		public static bool operator ==(AddonProductCategory left, AddonProductCategory right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(AddonProductCategory left, AddonProductCategory right)
		{
			return !left.Equals(right);
		}
	}
}
