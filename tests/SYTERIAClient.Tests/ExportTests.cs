/*
 * Drives the client's main form through FormDriver to export the grid as data, metadata and pivot
 * tables. It then checks what reached Excel by reading back the sheet, button and macro-module
 * files that FormDriver keeps under ExcelDir. Each test first shows series in the grid, because an
 * export of an empty selection only raises a dialog. For data exports, target 2 opens a fresh
 * workbook, target 0 writes at the cursor position, and target 1 adds a sheet, as the asserted
 * workbook and sheet names show.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SYTERIAClient.Tests
{
    /// <summary>Jobs 7 – 9: data, metadata and pivot exports, read back from the Excel stand-in's files.</summary>
    public class ExportTests
    {
        [Fact]
        public void DataToExcelWritesTableButtonAndMacroToEachTarget()
        {
            using (FormDriver ui = new FormDriver())
            {
                // Clicking with an empty grid must raise only the no-selection dialog, so Dialogs
                // holds exactly that one entry and nothing is exported.
                ui.Call("DatatoExcel_Click", ui.Get<Button>("DatatoExcel"), EventArgs.Empty);
                Assert.Equal("No data selected!\n\n", ui.Dialogs.Single());

                // A monthly and a quarterly series share one Period column. rows[60] holds the
                // last monthly period, so the table spans 60 rows under its header, and the
                // timestamp follows two rows further down.
                ui.ShowInGrid("DE_CPI_M", "DE_GDP_Q");
                ui.Export("data", 2);
                string first = ui.Workbooks.Single().Name;
                var rows = ui.Sheet(first + "_Sheet1.tsv");
                Assert.Equal(new[] { "", "Period", "DE_CPI_M", "DE_GDP_Q" }, rows[0]);
                Assert.Equal("2019-01-01", rows[1][1]);
                Assert.Equal("2023-12-01", rows[60][1]);
                Assert.StartsWith("Extracted from SYTERIA", rows[62][1]);
                // The button file holds one tab-separated line: field 0 is the button's name and
                // field 2 the macro it runs, which must be a Sub in the workbook's Module1.
                string[] button = File.ReadAllLines(Path.Combine(ui.ExcelDir, first + "_Sheet1.buttons.tsv")).Single().Split('\t');
                Assert.Equal("SYTERIAClientInExcel", button[0]);
                string macro = File.ReadAllText(Path.Combine(ui.ExcelDir, first + "_Module1.bas"));
                Assert.Contains("Sub " + button[2] + " ", macro);
                // labels_list(1) is the second label, so the macro keeps the grid's labels in
                // order, together with the last period and the export type.
                Assert.Contains("labels_list(1) = \"DE_GDP_Q\"", macro);
                Assert.Contains("periodTo = \"2023-12-01\"", macro);
                Assert.Contains("exportType = \"data\"", macro);

                // A second Excel runs and holds a third, active workbook: "current cursor-position"
                // asks which, and writes at the active cell of the picked one, the second.
                ui.Export("data", 2);
                // Index 1 is the workbook this second export just created.
                Excel.Workbook second = ui.Workbooks[1];
                ((Excel.Worksheet)second.ActiveSheet).Range["C5"].Select();
                Excel.Workbook third = second.Application.Workbooks.Add();
                ui.Answer = dialog =>
                {
                    // Answers the workbook-choice dialog by ticking the second radio button in its
                    // only group box, which picks the second workbook, and confirming with OK.
                    dialog.Controls.OfType<GroupBox>().Single().Controls.OfType<RadioButton>().ElementAt(1).PerformClick();
                    return DialogResult.OK;
                };
                ui.Export("data", 0);
                Assert.Equal("Multiple Excel Instances", ui.Dialogs.Last());
                rows = ui.Sheet(second.Name + "_Sheet1.tsv");
                // The table's leading empty column falls on the selected C5, so Period lands one
                // column to the right, in D5, which is rows[4][3] counted from zero. The macro
                // goes to Module2 because Module1 already holds the earlier export's button.
                Assert.Equal("Period", rows[4][3]);
                Assert.Contains("buttonRowNum = \"5\"", File.ReadAllText(Path.Combine(ui.ExcelDir, second.Name + "_Module2.bas")));

                // The active third workbook must receive nothing.
                Assert.False(File.Exists(Path.Combine(ui.ExcelDir, third.Name + "_Sheet1.buttons.tsv")));

                third.Activate();
                // The third workbook is now active and the same answer handler is still set, yet
                // target 1 adds Sheet2 to the second workbook.
                ui.Export("data", 1);
                rows = ui.Sheet(second.Name + "_Sheet2.tsv");
                Assert.Equal(new[] { "", "Period", "DE_CPI_M", "DE_GDP_Q" }, rows[0]);
            }
        }

        [Fact]
        public void MetaToExcelWritesTheTransposedMetadata()
        {
            using (FormDriver ui = new FormDriver())
            {
                ui.ShowInGrid("DE_CPI_M", "DE_GDP_Q");
                ui.Export("meta", 2);
                string book = ui.Workbooks.Single().Name;
                var rows = ui.Sheet(book + "_Sheet1.tsv");
                // Metadata is transposed: each field becomes a row and each series a column, with
                // identifier as the first row.
                Assert.Equal(new[] { "", "identifier", "DE_CPI_M", "DE_GDP_Q" }, rows[0]);
                Assert.Equal(new[] { "", "frequency", "Monthly", "Quarterly" }, rows.Single(r => r[1] == "frequency"));
                string macro = File.ReadAllText(Path.Combine(ui.ExcelDir, book + "_Module1.bas"));
                Assert.Contains("exportType = \"meta\"", macro);
                // A metadata export carries no period, so periodFrom is written empty.
                Assert.Contains("periodFrom = \"\"", macro);
            }
        }

        [Fact]
        public void PivotExportPutsTheValueColumnBeforeOrAfterTheMetadata()
        {
            using (FormDriver ui = new FormDriver())
            {
                ui.ShowInGrid("DE_CPI_M", "DE_GDP_Q");
                // Neither export raises a dialog. Target 0 puts Wert right after Jahr, Quartal and
                // Monat, ahead of the metadata, while target 1 moves it to the last column.
                ui.Export("pivot", 0);
                ui.Export("pivot", 1);
                Assert.Empty(ui.Dialogs);
                string[] books = ui.Workbooks.Select(w => w.Name).ToArray();
                var before = ui.Sheet(books[0] + "_Sheet1.tsv");
                var last = ui.Sheet(books[1] + "_Sheet1.tsv");
                Assert.Equal(new[] { "", "Jahr", "Quartal", "Monat", "Wert" }, before[0].Take(5));
                Assert.Equal("Wert", last[0].Last());
                Assert.Equal(before.Count, last.Count);
                // In the first layout each row's last cell names its series.
                Assert.Contains(before, r => r.Last() == "DE_GDP_Q");
                Assert.Contains("exportType = \"pivot\"", File.ReadAllText(Path.Combine(ui.ExcelDir, books[0] + "_Module1.bas")));
            }
        }
    }
}
