/*
 * Starts the add-in against a fresh Excel application for each test and calls its COM automation
 * object the way the exported button's macro does, then reads the written cells back. The
 * constructor builds the workbook, sheet and add-in. key is the add-in's entry in
 * TaskPaneManager's registries, built from the window handle. CallAddIn supplies the DSN and the
 * workbook and sheet names, and Read turns a block of cells into tab-joined lines. The tests cover
 * pane creation and hiding, the data refresh with gap periods and an older table to clear, the
 * meta refresh across two DSNs, and the pivot refresh with and without the Saison column.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Excel;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace TorvaZa.Tests
{
    /// <summary>
    /// TorvaZa as Excel reaches it: the add-in started on a fresh Excel stand-in, and its COM object
    /// called as the export button's macro calls it. Needs the syteria DSN
    /// (SYTERIAClient/db/setup.sh) and a display (xvfb-run). Every test starts its own add-in on
    /// its own Excel window, so the static pane registry and Globals do not tie tests together.
    /// </summary>
    public class AddInTests
    {
        /// <summary>
        /// Each export writes a line starting with this text below its table; tests compare only
        /// this prefix. The older export in the data test is faked with it too.
        /// </summary>
        private const string TimeStamp = "Extracted from SYTERIA - BRAROLIX Data System, ";

        private readonly Excel.Application xlApp = new Excel.Application();
        private readonly Excel.Workbook oWB;
        private readonly Excel.Worksheet oSheet;
        private readonly IAddInUtilities automationObject;
        private readonly string key;

        public AddInTests()
        {
            oWB = xlApp.Workbooks.Add();
            oSheet = (Excel.Worksheet)oWB.ActiveSheet;
            // The pane and control are registered under key by the time the constructor returns,
            // since the tests read them from TaskPaneManager without further setup.
            ThisAddIn addIn = new ThisAddIn(new ApplicationFactory(xlApp));
            addIn.FinishInitialization();
            automationObject = (IAddInUtilities)addIn.ComAddInObject;
            key = "TorvaZa(" + xlApp.Hwnd + ")";
        }

        private void CallAddIn(string[] labels, string periodFrom, string periodTo, string row, string column, string exportType)
        {
            // Every call targets the syteria DSN and passes this test's own workbook, by full
            // name, and its sheet, by name.
            automationObject.CallAddIn(labels, periodFrom, periodTo, row, column, exportType, "syteria",
                                        oWB.FullName, oSheet.Name);
        }

        // The cells of a block, one tab-separated line per row, without trailing empty cells.
        private string[] Read(int row, int column, int rows, int columns)
        {
            // Convert.ToString gives "" for an empty (null) cell, so after TrimEnd a fully blank
            // row reads as "".
            object[,] cells = (object[,])oSheet.Cells[row, column].Resize[rows, columns].Value2;
            return Enumerable.Range(0, rows)
                .Select(i => string.Join("\t", Enumerable.Range(0, columns).Select(j => Convert.ToString(cells[i, j]))).TrimEnd('\t'))
                .ToArray();
        }

        [Fact]
        public void StartupCreatesThePaneHandsOutAddInUtilitiesAndWorkbookEventsHideThePane()
        {
            // Because key includes this Excel's Hwnd, the lookup finds only the pane this test's
            // add-in created.
            Microsoft.Office.Tools.CustomTaskPane pane = TaskPaneManager._createdPanes[key];
            Assert.IsType<UserControl1>(pane.Control);
            Assert.IsType<AddInUtilities>(automationObject);

            pane.Visible = true;
            // Adding a workbook must hide a visible pane, and reactivating the original workbook
            // must hide it again.
            xlApp.Workbooks.Add();
            Assert.False(pane.Visible);

            pane.Visible = true;
            oWB.Activate();
            Assert.False(pane.Visible);
        }

        [Fact]
        public void DataRefreshKeepsThePeriodFillsGapYearsAndClearsTheOldTable()
        {
            // An older, larger export beside the button over C3, and a cell of the user's below the button.
            oSheet.Range["D3:G22"].Value2 = "old";
            // The old block D3:G22 and its timestamp in D24 reach past the new table and must be
            // cleared, while the user's C9 beside the new table must stay.
            oSheet.Cells[24, 4].Value2 = TimeStamp + "2020-01-01, 00:00:00";
            oSheet.Cells[9, 3].Value2 = "user";

            // A quarterly and an annual series share one quarterly Period column. Each annual
            // value sits on its year's first quarter, and quarters without a value in either
            // series are still listed.
            CallAddIn(new[] { "DE_EXP_Q", "DE_GDP_A", "" }, "2015-07-01", "2018-04-01", "3", "3", "data");

            // 23 rows by 5 columns covers C3:G25, which includes the whole old block and its
            // timestamp.
            string[] lines = Read(3, 3, 23, 5);
            Assert.Equal(new[]
            {
                "\tPeriod\tDE_EXP_Q\tDE_GDP_A",
                "\t2015-07-01\t294.8",
                "\t2015-10-01\t299.5",
                "\t2016-01-01\t\t3328.5",
                "\t2016-04-01",
                "\t2016-07-01",
                "user\t2016-10-01",
                "\t2017-01-01\t\t3404",
                "\t2017-04-01",
                "\t2017-07-01",
                "\t2017-10-01",
                "\t2018-01-01\t325.2\t3479.5",
                "\t2018-04-01\t328.7",
                "",
            }, lines.Take(14));
            // One blank row precedes the timestamp, and every row from the next one down to row 25
            // must be empty, so nothing of the old export is left.
            Assert.StartsWith("\t" + TimeStamp, lines[14]);
            Assert.All(lines.Skip(15), line => Assert.Equal("", line));
        }

        [Theory]
        [InlineData("FR_GDP_Q", "DE_GDP_Q\tFR_GDP_Q")]
        [InlineData("syteria2:FR_GDP_Q", "syteria:DE_GDP_Q\tsyteria2:FR_GDP_Q")]
        public void MetaRefreshWritesOneRowPerFieldAndPrefixesTheLabelsOfTwoDsns(string secondLabel, string identifiers)
        {
            // A second DSN for the same database, in a copy of the user's unixODBC ini file.
            string odbcIni = Environment.GetEnvironmentVariable("ODBCINI");
            string copy = Path.GetTempFileName();
            // The copy keeps every DSN already defined, taken from ODBCINI or else ~/.odbc.ini,
            // and appends syteria2 for the same database. ODBCINI then points at the copy during
            // the call.
            File.WriteAllText(copy, File.ReadAllText(odbcIni ?? Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".odbc.ini"))
                + "\n[syteria2]\nDriver=PostgreSQL Unicode\nServername=localhost\nPort=5432\nDatabase=syteria\nUsername=syteria\nPassword=syteria\n");
            Environment.SetEnvironmentVariable("ODBCINI", copy);
            try
            {
                CallAddIn(new[] { "DE_GDP_Q", secondLabel, "" }, "", "", "1", "1", "meta");
            }
            finally
            {
                // ODBCINI is restored, to null if it was unset, before the copy is deleted.
                Environment.SetEnvironmentVariable("ODBCINI", odbcIni);
                File.Delete(copy);
            }

            // Reading starts at B1 and skips the empty first column that the export leaves at the
            // target cell.
            string[] lines = Read(1, 2, 12, 4);
            // When the labels use two DSNs, every identifier gets its DSN as a prefix, and the
            // unprefixed label counts as syteria; with one DSN no identifier is prefixed.
            Assert.Equal("identifier\t" + identifiers, lines[0]);
            Assert.Equal("frequency\tQuarterly\tQuarterly", lines[2]);
            Assert.Equal("updatets\t2024-02-23\t2024-01-30", lines[8]);
            // The nine fields fill rows 1 to 9, ending with updatets; one blank row then separates
            // them from the timestamp.
            Assert.Equal("", lines[9]);
            Assert.StartsWith(TimeStamp, lines[10]);
        }

        [Theory]
        [InlineData(true, "\tSaison", "\tWi_2019 / 2020")]
        [InlineData(false, "", "")]
        public void PivotRefreshWritesTheRowsOfAllLabelsWithinThePeriodWithSaisonWhenTicked(bool saison, string saisonHeader, string saisonCell)
        {
            // The pane's only check box switches the Saison column on. It is set on the control
            // registered under this test's key before the refresh reads it.
            TaskPaneManager._createdControls[key].Controls.OfType<CheckBox>().Single().Checked = saison;

            CallAddIn(new[] { "DE_GDP_Q", "FR_GDP_Q", "" }, "2020-01-01", "2020-04-01", "1", "1", "pivot");

            // Eight rows by thirteen columns covers the header, two periods for each of two
            // labels, the timestamp and one empty row below it.
            string[] lines = Read(1, 1, 8, 13);
            // Rows come label by label, each limited to the period. Quarter, month and day are
            // split into their own columns, and Saison, when ticked, comes right after Jahr.
            Assert.Equal(new[]
            {
                "\tJahr" + saisonHeader + "\tQuartal\tMonat\tTag\tWert\tLand\tLand_ISO\tEinheit\tPeriodizität\tmacrobondtimeseries",
                "\t2020" + saisonCell + "\t1\t01\t01\t820\tDeutschland\tDE\tMrd. EUR\tVierteljährlich\tDE_GDP_Q",
                "\t2020" + saisonCell + "\t2\t04\t01\t824\tDeutschland\tDE\tMrd. EUR\tVierteljährlich\tDE_GDP_Q",
                "\t2020" + saisonCell + "\t1\t01\t01\t563.5\tFrankreich\tFR\tMrd. EUR\tVierteljährlich\tFR_GDP_Q",
                "\t2020" + saisonCell + "\t2\t04\t01\t567\tFrankreich\tFR\tMrd. EUR\tVierteljährlich\tFR_GDP_Q",
                "",
            }, lines.Take(6));
            Assert.StartsWith(TimeStamp, lines[6]);
            Assert.Equal("", lines[7]);
        }
    }
}
