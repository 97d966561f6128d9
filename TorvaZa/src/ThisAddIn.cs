using Excel = Microsoft.Office.Interop.Excel;
using Tools = Microsoft.Office.Tools;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorvaZa
{
    /// <summary>
    /// Exposed to COM so other callers can reach these handlers; each one hides the shared pane and
    /// does nothing while it is null.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class AddInUtilities : IAddInUtilities
    {
        delegate void Add();

        public void Application_WorkbookActivated(Microsoft.Office.Interop.Excel.Workbook Wb)
        {
            if (Globals.ThisAddIn.myCustomTaskPane != null)
            {
                Globals.ThisAddIn.myCustomTaskPane.Visible = false;
            }
        }

        public void Application_WorkbookDeactivated(Microsoft.Office.Interop.Excel.Workbook Wb)
        {
            if (Globals.ThisAddIn.myCustomTaskPane != null)
            {
                Globals.ThisAddIn.myCustomTaskPane.Visible = false;
            }
        }

        public void Application_WorkbookAdded(Microsoft.Office.Interop.Excel.Workbook Wb)
        {
            if (Globals.ThisAddIn.myCustomTaskPane != null)
            {
                Globals.ThisAddIn.myCustomTaskPane.Visible = false;
            }
        }

        /// <summary>
        /// Called by the export button's macro. Finds the workbook by its full name and the sheet
        /// by its name, clears the table the export wrote one column right of the button, from
        /// the button's row down to the end of its three-row trailer, and writes it anew from the
        /// database with a fresh trailer: "data" as "Period" plus one column per label, "meta" as
        /// one row per metadata field and one column per series, "pivot" as the pivot rows of all
        /// labels. Empty labels, such as the one VBA's Dim leaves at the end, are skipped.
        /// </summary>
        public void CallAddIn(string[] p_labels_list, string p_periodFromStr, string p_periodToStr,
                                string p_button_rownum, string p_button_columnnum, string p_exportType,
                                string p_odbc_name, string p_workbook_name, string p_sheet_name)
        {
            Excel.Workbook oWB = null;
            foreach (Excel.Workbook wb in Globals.ThisAddIn.Application.Workbooks)
            {
                if (wb.FullName.Equals(p_workbook_name))
                {
                    oWB = wb;
                }
            }
            Excel.Worksheet oSheet = (Excel.Worksheet)oWB.Worksheets[p_sheet_name];

            int rowNumber = int.Parse(p_button_rownum);
            int columnNumber = int.Parse(p_button_columnnum) + 1;
            // The pivot export writes its time stamp into the button's column, the data and meta
            // exports into the table's first column.
            int trailerColumnNumber = columnNumber;
            if (p_exportType.Equals("pivot"))
            {
                trailerColumnNumber = columnNumber - 1;
            }

            // Same registry value as SYTERIAClient's "Use Predefined Macro"; 0 when missing.
            int predefinedmacro = 0;
            try
            {
                Object value = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Wdsclient", "predefinedmacro", 0);
                if ((int)value == 1)
                {
                    predefinedmacro = 1;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // A label "dsn:identifier" names its own DSN, a plain identifier uses p_odbc_name.
            List<string> m_labelsList = new List<string>();
            List<string> m_identifiersList = new List<string>();
            List<string> m_odbcNamesList = new List<string>();
            for (int i = 0; i < p_labels_list.Length; i++)
            {
                string label = p_labels_list[i];
                if (label == null || label.Length == 0)
                {
                    continue;
                }
                string odbcName = p_odbc_name;
                string identifier = label;
                int idx = label.IndexOf(':');
                if (idx >= 0)
                {
                    odbcName = label.Substring(0, idx).Trim();
                    identifier = label.Substring(idx + 1).Trim();
                }
                m_labelsList.Add(label);
                m_identifiersList.Add(identifier);
                m_odbcNamesList.Add(odbcName);
            }
            int odbcCount = m_odbcNamesList.Distinct().Count();

            AccessDal myAccessDal = new AccessDal();
            List<List<string>> m_tableList = new List<List<string>>();
            if (p_exportType.Equals("data"))
            {
                // One row per date of any series, sorted; a series without that date gets an
                // empty cell. The frequency for the gap rows comes from the series' metadata.
                List<List<List<string>>> m_dataResultsList = new List<List<List<string>>>();
                List<string> m_datesList = new List<string>();
                List<string> record = new List<string>();
                record.Add("Period");
                for (int i = 0; i < m_labelsList.Count; i++)
                {
                    string frequency = "";
                    List<List<string>> metaResult_list = myAccessDal.getLabelMetaDataFromDB(
                        m_identifiersList[i], m_labelsList[i], false, predefinedmacro, odbcCount, m_odbcNamesList[i]);
                    if (metaResult_list.Count > 1)
                    {
                        frequency = metaResult_list[1][metaResult_list[0].IndexOf("frequency")];
                    }

                    List<List<string>> dataResult_list = myAccessDal.getDataFromDB(
                        m_labelsList[i], p_periodFromStr, p_periodToStr, frequency, p_odbc_name);
                    foreach (List<string> dataRecord in dataResult_list)
                    {
                        if (m_datesList.IndexOf(dataRecord[1]) == -1)
                        {
                            m_datesList.Add(dataRecord[1]);
                        }
                    }
                    m_dataResultsList.Add(dataResult_list);
                    record.Add(m_labelsList[i]);
                }
                m_tableList.Add(record);

                m_datesList.Sort(String.CompareOrdinal);
                foreach (string date in m_datesList)
                {
                    record = new List<string>();
                    record.Add(date);
                    foreach (List<List<string>> dataResult_list in m_dataResultsList)
                    {
                        List<string> dataRecord = dataResult_list.Find(x => x[1].Equals(date));
                        record.Add(dataRecord == null ? "" : dataRecord[2]);
                    }
                    m_tableList.Add(record);
                }
            }
            else if (p_exportType.Equals("meta"))
            {
                // Field names once, then one row per series, transposed as SYTERIAClient's meta
                // export does: one row per field, one column per series.
                List<List<string>> metaResult_list = new List<List<string>>();
                for (int i = 0; i < m_labelsList.Count; i++)
                {
                    metaResult_list.AddRange(myAccessDal.getLabelMetaDataFromDB(
                        m_identifiersList[i], m_labelsList[i], i > 0, predefinedmacro, odbcCount, m_odbcNamesList[i]));
                }
                for (int j = 0; j < metaResult_list[0].Count; j++)
                {
                    m_tableList.Add(metaResult_list.Select(x => x[j]).ToList());
                }
            }
            else if (p_exportType.Equals("pivot"))
            {
                // The column list is handed from call to call, as SYTERIAClient's pivot export does.
                List<string> dataHeaderStr_list_pivot = new List<string>();
                List<List<string>> dataAll_list = new List<List<string>>();
                for (int i = 0; i < m_labelsList.Count; i++)
                {
                    List<object> dataResult_list = myAccessDal.getPivotDataFromDB(
                        m_identifiersList[i], m_labelsList[i], dataHeaderStr_list_pivot,
                        p_periodFromStr, p_periodToStr, predefinedmacro, m_odbcNamesList[i], odbcCount);
                    if (dataResult_list.Count >= 3)
                    {
                        dataHeaderStr_list_pivot = (List<string>)dataResult_list[0];
                        dataAll_list.AddRange((List<List<string>>)dataResult_list[1]);
                    }
                }
                m_tableList.Add(dataHeaderStr_list_pivot);
                m_tableList.AddRange(dataAll_list);
            }

            // The old table reaches down to the first empty cell of its first column and right to
            // the first empty cell of its first row; its trailer takes the three rows below.
            int oldRowCount = 0;
            while (Convert.ToString(((Excel.Range)oSheet.Cells[rowNumber + oldRowCount, columnNumber]).Value2).Length != 0)
            {
                oldRowCount++;
            }
            int oldColumnCount = 1;
            while (Convert.ToString(((Excel.Range)oSheet.Cells[rowNumber, columnNumber + oldColumnCount]).Value2).Length != 0)
            {
                oldColumnCount++;
            }
            Excel.Range c1 = (Excel.Range)oSheet.Cells[rowNumber, trailerColumnNumber];
            Excel.Range c2 = (Excel.Range)oSheet.Cells[rowNumber + oldRowCount + 2, columnNumber + oldColumnCount - 1];
            oSheet.Range[c1, c2].Value2 = null;

            int columnCount = m_tableList.Max(x => x.Count);
            object[,] dispList_array = new object[m_tableList.Count, columnCount];
            for (int i = 0; i < m_tableList.Count; i++)
            {
                for (int j = 0; j < m_tableList[i].Count; j++)
                {
                    dispList_array[i, j] = m_tableList[i][j];
                }
            }
            ((Excel.Range)oSheet.Cells[rowNumber, columnNumber]).Resize[m_tableList.Count, columnCount].Value2 = dispList_array;

            // Trailer: empty row, time-stamp row, empty row.
            ((Excel.Range)oSheet.Cells[rowNumber + m_tableList.Count + 1, trailerColumnNumber]).Value2 =
                "Extracted from SYTERIA - BRAROLIX Data System, " + DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss");
        }

        /// <summary>
        /// Private, so it cannot be called through the interface.
        /// </summary>
        private void Application_SheetActivate(object sheet)
        {
            if (Globals.ThisAddIn.myCustomTaskPane != null)
            {
                Globals.ThisAddIn.myCustomTaskPane.Visible = false;
            }
        }
    }

    public class TaskPaneManager
    {
        public static string GetTaskPane(string taskPaneId, string taskPaneTitle)
        {
            // The key pairs the pane id with the Excel main window handle, so each window gets its
            // own pane, e.g. id "Main" in window 1312 gives "Main(1312)".
            string key = string.Format("{0}({1})", taskPaneId, Globals.ThisAddIn.Application.Hwnd);
            // Only the first call per key creates a pane; later calls with another title keep the
            // original pane and title.
            if (!_createdPanes.ContainsKey(key))
            {
                // The new control also replaces the one held on ThisAddIn, so that field always
                // points at the most recently created control.
                Globals.ThisAddIn.myUserControl1 = new UserControl1();
                Microsoft.Office.Tools.CustomTaskPane taskPane =
                    Globals.ThisAddIn.CustomTaskPanes.Add(Globals.ThisAddIn.myUserControl1, taskPaneTitle);
                _createdControls[key] = Globals.ThisAddIn.myUserControl1;
                _createdPanes[key] = taskPane;
            }
            return key;
        }

        public static System.Collections.Generic.Dictionary<string, Microsoft.Office.Tools.CustomTaskPane> _createdPanes =
            new System.Collections.Generic.Dictionary<string, Microsoft.Office.Tools.CustomTaskPane>();
        public static System.Collections.Generic.Dictionary<string, UserControl1> _createdControls =
            new System.Collections.Generic.Dictionary<string, UserControl1>();
    }

    /// <summary>
    /// The add-in's startup: one task pane per Excel window, the workbook events that hide it, and
    /// the AddInUtilities that COMAddIns("TorvaZa").Object gives the export button's macro.
    /// </summary>
    public partial class ThisAddIn
    {
        private AddInUtilities utilities = new AddInUtilities();

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            string key = TaskPaneManager.GetTaskPane("TorvaZa", "TorvaZa");
            myCustomTaskPane = TaskPaneManager._createdPanes[key];

            Application.WorkbookActivate += new Excel.AppEvents_WorkbookActivateEventHandler(utilities.Application_WorkbookActivated);
            Application.WorkbookDeactivate += new Excel.AppEvents_WorkbookDeactivateEventHandler(utilities.Application_WorkbookDeactivated);
            Application.NewWorkbook += new Excel.AppEvents_NewWorkbookEventHandler(utilities.Application_WorkbookAdded);
        }

        protected override object RequestComAddInAutomationService()
        {
            return utilities;
        }
    }
}
