using System.Windows.Forms;

namespace SYTERIAClient
{
    public static class ListViewExtensions
    {
        /// <summary>
        /// Marks the sorted column's header with " ▲" or " ▼" after a space; ClearSortInListView_label
        /// and ListViewItemComparer cut header texts at their first space. The other headers lose
        /// their mark.
        /// </summary>
        public static void SetSortIcon(this ListView listView, int columnIndex, SortOrder order)
        {
            for (int i = 0; i < listView.Columns.Count; i++)
            {
                string text = listView.Columns[i].Text;
                int indexint = text.IndexOf(' ');
                if (indexint != -1)
                {
                    text = text.Substring(0, indexint);
                }
                if (i == columnIndex && order == SortOrder.Ascending)
                {
                    text = text + " ▲";
                }
                else if (i == columnIndex && order == SortOrder.Descending)
                {
                    text = text + " ▼";
                }
                listView.Columns[i].Text = text;
            }
        }
    }
}
