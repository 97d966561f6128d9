using Excel = Microsoft.Office.Interop.Excel;
using Tools = Microsoft.Office.Tools;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools;
using System.Runtime.InteropServices;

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
}
