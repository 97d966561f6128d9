using System.Windows.Forms;
using System.Collections;
using System.Globalization;

namespace SYTERIAClient
{
	/// <summary>
	/// Sorts ListView items by the content of a chosen column.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
		/// <summary>
		/// Specifies the column to be sorted
		/// </summary>
		private int sortColumn;
		/// <summary>
		/// Specifies the order in which to sort (i.e. 'Ascending').
		/// </summary>
		private SortOrder sortOrder;
		/// <summary>
		/// Culture aware comparer object
		/// </summary>
		private Comparer listViewItemComparer;

		/// <summary>
		/// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '0').
		/// </summary>
		public int SortColumn
		{
			// Changing the column does not re-sort; the owning list view has to call Sort again.
			set
			{
				sortColumn = value;
			}
			get
			{
				return sortColumn;
			}
		}
		/// <summary>
		/// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
		/// </summary>
		public SortOrder Order
		{
			// With SortOrder.None every pair compares equal, so the list keeps its current order.
			set
			{
				sortOrder = value;
			}
			get
			{
				return sortOrder;
			}
		}

		/// <summary>
		/// Initializes the class with default values.
		/// </summary>
		public ListViewColumnSorter()
		{
			// Initialize the column to '0'
			sortColumn = 0;

			// Initialize the sort order to 'none'
			sortOrder = SortOrder.None;

			// Initialize the Comparer object
			listViewItemComparer = new Comparer(CultureInfo.CurrentUICulture);
		}

		/// <summary>
		/// This method is inherited from the IComparer interface.  It compares the two objects passed using a culture aware comparison.
		/// </summary>
		/// <param name="x">First object to be compared</param>
		/// <param name="y">Second object to be compared</param>
		/// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
		public int Compare(object x, object y)
		{
			// Any failure, such as a wrong item type or a column index past the item's sub-items,
			// is swallowed and treated as equal, so a bad row keeps its position instead of
			// stopping the sort.
			try
			{
				int compareResult = 0;
				ListViewItem listviewX, listviewY;

				// Cast the objects to be compared to ListViewItem objects
				listviewX = (ListViewItem)x;
				// Tags are compared only when both sides have one; if just one row carries a tag,
				// both fall back to text, so mixing tagged and untagged rows can order them
				// inconsistently.
				listviewY = (ListViewItem)y;

				// Compare the two items
				
				if (listviewX.SubItems[sortColumn].Tag != null && listviewY.SubItems[sortColumn].Tag != null)
					// sort using the tag
					compareResult = listViewItemComparer.Compare(listviewX.SubItems[sortColumn].Tag, listviewY.SubItems[sortColumn].Tag);
				else // sort with the subitem's text
					compareResult = listViewItemComparer.Compare(listviewX.SubItems[sortColumn].Text, listviewY.SubItems[sortColumn].Text);

				// Calculate correct return value based on object comparison
				if (sortOrder == SortOrder.Ascending)
				{
					// Ascending sort is selected, return normal result of compare operation
					return compareResult;
				}
				else if (sortOrder == SortOrder.Descending)
				{
					// Descending sort is selected, return negative result of compare operation
					return (-compareResult);
				}
				else
				{
					// Return '0' to indicate they are equal
					return 0;
				}
			}
			catch
			{
				return 0;
			}
		}
	}
}
