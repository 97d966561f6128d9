using System;
using System.Windows.Forms;
using System.Collections;

namespace SYTERIAClient {
	
	class ListViewItemComparer : IComparer {

		private int col;
		private SortOrder order;
		private String col_name;

		/// <summary>
		/// This constructor leaves col_name null, so Compare always falls back to plain string
		/// comparison.
		/// </summary>
		public ListViewItemComparer () {
			col = 0;
			order = SortOrder.Ascending;
		}

		/// <summary>
		/// column_name must not be null, because IndexOf is called on it right away. A name like
		/// "lastvalue double" is cut to "lastvalue" at the first space.
		/// </summary>
		public ListViewItemComparer (int column, String column_name, SortOrder order) {
			col = column;
			col_name = column_name;

			// Name in the ListView contains both column name and data type.
			// We just need the column name.
			int ndx = col_name.IndexOf(' ');
			if (ndx != -1)
				col_name = col_name.Substring(0, ndx);
			
			this.order = order;
		}

		public int Compare (object x, object y) {
			int return_value=-1;
			// Convert the items to strings.
			String x_string = ((ListViewItem)x).SubItems[col].Text;
			String y_string = ((ListViewItem)y).SubItems[col].Text;

			// LastValue should be handled as Double
			if ("lastvalue".Equals(col_name))
			    {
			    	// Conversion uses the current culture; text that does not parse throws, and
			    	// nothing here catches it, so one bad value in the column aborts the sort.
			    	Double x_double = Convert.ToDouble(x_string);
			    	Double y_double = Convert.ToDouble(y_string);
			    	// For example 9 sorts before 10 here, while the string comparison below would
			    	// place "10" first.
			    	return_value = x_double.CompareTo(y_double);
			    } else {
				// Compare the two strings.
					return_value = String.Compare(x_string,y_string);
				}
		
			// If they are descending, reverse the return value.
			if (order == SortOrder.Descending) return_value = return_value * -1;

			return return_value;
		}
	}
}
