using Excel = Microsoft.Office.Interop.Excel;

namespace TorvaZa
{
    /// <summary>
    /// The designer-generated part of the add-in: the host's Excel Application, the fields the
    /// add-in's code reads, and Globals.ThisAddIn.
    /// </summary>
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal Excel.Application Application;
        internal Microsoft.Office.Tools.CustomTaskPane myCustomTaskPane;
        internal UserControl1 myUserControl1;

        public ThisAddIn(Microsoft.Office.Tools.Excel.ApplicationFactory factory)
        {
            this.Application = (Excel.Application)factory.Application;
            Globals.ThisAddIn = this;
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
        }
    }

    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn;
    }
}
