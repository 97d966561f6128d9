/*
 * Tests of browsing in the main window: each test opens it through its own FormDriver, calls the
 * form's private handlers by name through reflection, and checks controls fetched by field name.
 * The driver's timer answers any modal dialog within about 100 ms and records its text in Dialogs,
 * so a test can assert on a prompt without blocking. The assertions depend on the syteria source
 * returning a fixed catalog: topics 1, 2 and 3, and four series under category 11. Disposing the
 * driver stops the timer, disposes the form and deletes its temporary Excel folder, so each test
 * starts clean.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SYTERIAClient.Tests
{
    /// <summary>Jobs 1 – 6 and 10: start, catalog, search, grid, list, grid header, refresh.</summary>
    public class BrowseTests
    {
        [Fact]
        public void StartOpensTheWindowConnectedToSyteria()
        {
            using (FormDriver ui = new FormDriver())
            {
                ComboBox source = ui.Get<ComboBox>("comboBox_Source");
                Assert.Equal("syteria", source.Text);
                // StatusAtStart is captured in the driver's constructor before Show, so it holds
                // the status from before Load reads the command line.
                Assert.Equal("Application connected to syteria.", ui.StatusAtStart);
                Assert.Equal(new[] { "1", "2", "3" }, ui.Get<TreeView>("treeView_catalog").Nodes.Cast<TreeNode>().Select(n => n.Name));
                Assert.NotNull(ui.Get<Button>("simple_search_go").Image);
                Assert.Equal(new[] { "&Options", "&Help" }, ui.Form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
                // An empty Dialogs list means no modal window opened during startup.
                Assert.Empty(ui.Dialogs);
            }
        }

        [Fact]
        public void CatalogClicksLoadLevelsSelectionAndSeries()
        {
            using (FormDriver ui = new FormDriver())
            {
                // Nodes are found by their Name keys, not their text; the click on topic 1 is what
                // fills in its categories.
                TreeNode topic = ui.ClickNode("1");
                Assert.Equal(new[] { "11", "12" }, topic.Nodes.Cast<TreeNode>().Select(n => n.Name));

                ui.ClickNode("1", "11");
                TreeNode selection = ui.Get<TreeView>("treeView_selection").Nodes[0];
                Assert.Contains("Periodizität", selection.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(4, ui.List.Items.Count);
                Assert.Equal(10, ui.List.Columns.Count);
                // SubItems[9] is the tenth and last column, checked here against the source name.
                Assert.Equal("syteria", ui.List.Items["DE_CPI_M"].SubItems[9].Text);

                // The node "-1" sits under category 11, and a click on it reports that category's
                // series count in the status bar.
                ui.ClickNode("1", "11", "-1");
                Assert.Equal("4 time series.", ui.Status);
            }
        }

        [Fact]
        public void SearchListsMatchesAndEmptyInputIsRefused()
        {
            using (FormDriver ui = new FormDriver())
            {
                TextBox input = ui.Get<TextBox>("search_input");
                // Return in an empty search box raises the refusal dialog, which the driver
                // answers and records.
                ui.Call("search_input_KeyDown", input, new KeyEventArgs(Keys.Return));
                Assert.Equal(new[] { "No input is available!" }, ui.Dialogs);

                input.Text = "gdp";
                ui.Call("search_input_KeyDown", input, new KeyEventArgs(Keys.Return));
                // The search finishes asynchronously, so Pump runs the message loop for up to 30
                // seconds until the status ends with "found!".
                ui.Pump(() => ui.Status.EndsWith("found!"));
                Assert.Equal("3 time series have been found!", ui.Status);
                // The names are sorted before comparing, so the test does not depend on the order
                // the results arrive in.
                Assert.Equal(new[] { "DE_GDP_A", "DE_GDP_Q", "FR_GDP_Q" }, ui.List.Items.Cast<ListViewItem>().Select(i => i.Name).OrderBy(n => n));

                ui.Call("simple_search_stop_Btn_Click", null, null);
                Assert.Equal("Simple search is cancelled!", ui.Status);
                Assert.True(ui.Get<Button>("simple_search_go").Enabled);
            }
        }

        [Fact]
        public void CheckedSeriesBecomeGridColumnsWithCalendarGaps()
        {
            using (FormDriver ui = new FormDriver())
            {
                ui.ShowInGrid("DE_CPI_M", "DE_EXP_Q");
                Assert.Equal(new[] { "Period", "syteria:DE_CPI_M", "syteria:DE_EXP_Q" },
                             ui.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                string[] periods = ui.Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
                Assert.Equal("2015-01-01", periods.First());
                Assert.Equal("2023-12-01", periods.Last());
                Assert.Contains("2016-07-01", periods);
                // Monthly periods from January 2015 to December 2023 give 9 × 12 = 108 rows. The
                // quarterly series adds no rows of its own, and the date 2016-07-01 must still be
                // present.
                Assert.Equal(108, periods.Length);

                ui.List.Items["DE_CPI_M"].Checked = false;
                // Unchecking a series removes its column at once, leaving Period and DE_EXP_Q.
                Assert.Equal(2, ui.Grid.ColumnCount);

                // The handler acts on the menu item's text; selecting all 4 series gives Period
                // plus 4 columns, 5 in all.
                ui.Call("listView_label_contexMenu_ItemClicked", new MenuItem("Select all (4 time series)"), null);
                Assert.Equal(5, ui.Grid.ColumnCount);
                ui.Call("listView_label_contexMenu_ItemClicked", new MenuItem("Deselect all (4 time series)"), null);
                Assert.Equal(0, ui.Grid.ColumnCount);
                ui.Call("listView_label_contexMenu_ItemClicked", new MenuItem("Delete all (4 time series)"), null);
                Assert.Equal(0, ui.List.Items.Count);
            }
        }

        [Fact]
        public void DragMovesAnItemAndHeaderClickSortsAndMarks()
        {
            using (FormDriver ui = new FormDriver())
            {
                ui.ShowInGrid();
                ListViewItem first = ui.List.Items[0];
                // The drop point is item 2's top-left corner in screen coordinates; the extra
                // pixel puts it inside that item's bounds.
                System.Drawing.Point target = ui.List.PointToScreen(ui.List.Items[2].Bounds.Location);
                ui.Call("listView_label_DragDrop", ui.List,
                        new DragEventArgs(new DataObject(first), 0, target.X + 1, target.Y + 1, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.Equal(2, first.Index);

                ui.Call("listView_label_ColumnClick", ui.List, new ColumnClickEventArgs(5));
                double[] values = ui.List.Items.Cast<ListViewItem>().Select(i => double.Parse(i.SubItems[5].Text)).ToArray();
                // The first click sorts ascending and adds ▲, a second click reverses the order,
                // and clicking another column removes the mark from column 5.
                Assert.Equal(values.OrderBy(v => v), values);
                Assert.Equal("lastvalue ▲", ui.List.Columns[5].Text);

                ui.Call("listView_label_ColumnClick", ui.List, new ColumnClickEventArgs(5));
                values = ui.List.Items.Cast<ListViewItem>().Select(i => double.Parse(i.SubItems[5].Text)).ToArray();
                Assert.Equal(values.OrderByDescending(v => v), values);
                Assert.Equal("lastvalue ▼", ui.List.Columns[5].Text);

                ui.Call("listView_label_ColumnClick", ui.List, new ColumnClickEventArgs(0));
                Assert.Equal("lastvalue", ui.List.Columns[5].Text);
                Assert.Equal("identifier ▲", ui.List.Columns[0].Text);
            }
        }

        [Fact]
        public void GridHeaderMenuDeletesOneColumnOrAll()
        {
            using (FormDriver ui = new FormDriver())
            {
                ui.ShowInGrid("DE_CPI_M", "DE_GDP_A", "DE_GDP_Q");
                // The driver's default Answer replies Yes to the YesNo confirmation; deleting the
                // column also unchecks its series.
                ui.Call("dataGridView1Column_contexMenu_ItemClicked", new MenuItem("Delete Column: syteria:DE_GDP_A"), null);
                Assert.Equal("Really delete column: syteria:DE_GDP_A?", ui.Dialogs.Single());
                Assert.DoesNotContain("syteria:DE_GDP_A", ui.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.False(ui.List.Items["DE_GDP_A"].Checked);

                // Only two series columns remain after the single deletion, which matches the "2
                // columns" in the menu text.
                ui.Call("dataGridView1Column_contexMenu_ItemClicked", new MenuItem("Delete all (2 columns)"), null);
                Assert.Equal(0, ui.Grid.ColumnCount);
                Assert.Empty(ui.List.Items.Cast<ListViewItem>().Where(i => i.Checked));
            }
        }

        [Fact]
        public void RefreshReloadsTheCatalogAndClearsListGridAndSelection()
        {
            using (FormDriver ui = new FormDriver())
            {
                ui.ShowInGrid("DE_CPI_M");
                // The refresh must leave the same state as a fresh start: the three topics, an
                // empty list and grid, and no selection.
                ui.Call("CRefresh_Btn_Click", null, null);
                Assert.Equal(3, ui.Get<TreeView>("treeView_catalog").Nodes.Count);
                Assert.Equal(0, ui.List.Items.Count);
                Assert.Equal(0, ui.Grid.ColumnCount);
                Assert.Equal(0, ui.Get<TreeView>("treeView_selection").Nodes.Count);
                Assert.Equal("Application connected to syteria.", ui.Status);
            }
        }
    }
}
