using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace TorvaZa.Example
{
    /// <summary>
    /// Does Excel's part for TorvaZa: a workbook whose sheet holds what an export left there, the
    /// add-in loaded as a VSTO host loads it, and the call the export button's macro makes.
    /// Usage: TorvaZa.Example.exe [data|meta|pivot]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string exportType = args.Length > 0 ? args[0] : "data";

            Excel.Application xlApp = new Excel.Application();
            Excel.Workbook oWB = xlApp.Workbooks.Add();
            Excel.Worksheet oSheet = (Excel.Worksheet)oWB.ActiveSheet;

            // The export's button sits over A1; its table starts at B1 and ends with the trailer.
            // The pivot export writes the trailer's time stamp into column A.
            string[] labels = { "DE_EXP_Q", "DE_GDP_A", "" };
            string periodFrom = "2015-01-01";
            string periodTo = "2018-12-31";
            object[,] oldTable = { { "Period", "DE_EXP_Q", "DE_GDP_A" }, { "2015-01-01", "1", "2" } };
            int trailerColumn = 2;
            if (exportType == "meta")
            {
                oldTable = new object[,] { { "identifier", "DE_EXP_Q", "DE_GDP_A" }, { "frequency", "old", "old" } };
            }
            else if (exportType == "pivot")
            {
                labels = new string[] { "DE_EXP_Q", "" };
                periodFrom = "2018-01-01";
                oldTable = new object[,] { { "Jahr", "Quartal", "Monat", "Wert", "Land" }, { "2018", "1", "01", "1", "old" } };
                trailerColumn = 1;
            }
            oSheet.Cells[1, 2].Resize[2, oldTable.GetLength(1)].Value2 = oldTable;
            oSheet.Cells[4, trailerColumn].Value2 = "Extracted from SYTERIA - BRAROLIX Data System, 2020-01-01, 00:00:00";

            // What a VSTO host does: create the add-in, hand it Excel, run its startup, and give
            // its COM object to COMAddIns("TorvaZa").Object.
            ThisAddIn addIn = new ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(xlApp));
            addIn.FinishInitialization();
            IAddInUtilities automationObject = (IAddInUtilities)addIn.ComAddInObject;

            // What the export button's macro does.
            automationObject.CallAddIn(labels, periodFrom, periodTo, "1", "1", exportType, "syteria",
                                        oWB.FullName, oSheet.Name);

            object[,] cells = (object[,])oSheet.Cells[1, 1].Resize[100, 20].Value2;
            int lastRow = 0, lastColumn = 0;
            for (int i = 0; i < 100; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (cells[i, j] != null)
                    {
                        lastRow = Math.Max(lastRow, i + 1);
                        lastColumn = Math.Max(lastColumn, j + 1);
                    }
                }
            }
            for (int i = 0; i < lastRow; i++)
            {
                string[] line = new string[lastColumn];
                for (int j = 0; j < lastColumn; j++)
                {
                    line[j] = Convert.ToString(cells[i, j]);
                }
                Console.WriteLine(string.Join("\t", line));
            }
        }
    }
}
