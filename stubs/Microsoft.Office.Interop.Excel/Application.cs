// Stand-in for Microsoft Excel's interop assembly (host program; cannot run here).
// Only the members SYTERIAClient and TorvaZa call: application, workbooks and their events.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign { xlHAlignRight = -4152, xlHAlignLeft = -4131, xlHAlignGeneral = 1 }

    public enum XlRangeValueDataType { xlRangeValueDefault = 10 }

    public enum XlWindowState { xlMaximized = -4137, xlNormal = -4143, xlMinimized = -4140 }

    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookDeactivateEventHandler(Workbook Wb);
    public delegate void AppEvents_NewWorkbookEventHandler(Workbook Wb);

    /// <summary>Base class only so that Application can have a member named Application.</summary>
    public abstract class _Application
    {
        public Application Application { get { return (Application)this; } }
    }

    /// <summary>One "instance" of Excel.</summary>
    public class Application : _Application
    {
        private static int s_nextHwnd = 1000;

        public Application()
        {
            Hwnd = s_nextHwnd++;
            Workbooks = new Workbooks(this);
            AddIns = new AddIns();
        }

        public string Name { get { return "Microsoft Excel"; } }
        public int Hwnd { get; private set; }
        public Workbooks Workbooks { get; private set; }
        public Workbook ActiveWorkbook { get; private set; }
        public bool ScreenUpdating { get; set; }
        public bool Visible { get; set; }
        public bool UserControl { get; set; }
        public bool DisplayFullScreen { get; set; }
        public XlWindowState WindowState { get; set; }
        public AddIns AddIns { get; private set; }

        public Range ActiveCell
        {
            get
            {
                Worksheet sheet = ActiveWorkbook == null ? null : ActiveWorkbook.ActiveSheet as Worksheet;
                return sheet == null ? null : sheet.ActiveCell;
            }
        }

        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        public event AppEvents_NewWorkbookEventHandler NewWorkbook;

        public void Quit()
        {
            foreach (Workbook wb in new List<Workbook>(Workbooks.List))
            {
                wb.Close();
            }
        }

        internal void OnNewWorkbook(Workbook wb)
        {
            Workbook old = ActiveWorkbook;
            ActiveWorkbook = wb;
            if (old != null && WorkbookDeactivate != null) WorkbookDeactivate(old);
            if (NewWorkbook != null) NewWorkbook(wb);
            if (WorkbookActivate != null) WorkbookActivate(wb);
        }

        internal void Activate(Workbook wb)
        {
            Workbook old = ActiveWorkbook;
            if (old == wb) return;
            ActiveWorkbook = wb;
            if (old != null && WorkbookDeactivate != null) WorkbookDeactivate(old);
            if (WorkbookActivate != null) WorkbookActivate(wb);
        }

        internal void Remove(Workbook wb)
        {
            Workbooks.List.Remove(wb);
            if (ActiveWorkbook == wb)
            {
                ActiveWorkbook = Workbooks.List.Count > 0 ? Workbooks.List[Workbooks.List.Count - 1] : null;
            }
        }
    }

    public class Workbooks : IEnumerable
    {
        private static int s_nextBook = 1;
        private readonly Application _app;
        internal readonly List<Workbook> List = new List<Workbook>();

        internal Workbooks(Application app) { _app = app; }

        public Workbook Add(object Template = null)
        {
            Workbook wb = new Workbook(_app, "Book" + s_nextBook++);
            List.Add(wb);
            RunningObjectTable.Register(wb);
            _app.OnNewWorkbook(wb);
            return wb;
        }

        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    public class Workbook
    {
        internal Workbook(Application app, string name)
        {
            Application = app;
            Name = name;
            Worksheets = new Sheets(this);
            VBProject = new Microsoft.Vbe.Interop.VBProject(this);
            Worksheets.Add();
        }

        public string Name { get; private set; }
        public string FullName { get { return Name; } }
        public Application Application { get; private set; }
        public Sheets Worksheets { get; private set; }
        public object ActiveSheet { get; internal set; }
        public Microsoft.Vbe.Interop.VBProject VBProject { get; private set; }

        public void Activate() { Application.Activate(this); }

        public void Close(object SaveChanges = null)
        {
            Application.Remove(this);
            RunningObjectTable.Revoke(this);
        }
    }

    public class AddIns : IEnumerable<AddIn>
    {
        private readonly List<AddIn> _list = new List<AddIn>();
        public IEnumerator<AddIn> GetEnumerator() { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
    }

    public class AddIn
    {
        public string Name { get; set; }
        public bool Installed { get; set; }
    }
}
