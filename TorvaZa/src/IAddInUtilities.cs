/*
 * Declares the dual COM interface, visible to COM, through which a macro can call the add-in's
 * object either by late binding or through the vtable.
 */
using System.Runtime.InteropServices;

namespace TorvaZa
{
    /// <summary>
    /// The COM interface of AddInUtilities, the object that COMAddIns("TorvaZa").Object gives the
    /// export button's macro.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAddInUtilities
    {
        void Application_WorkbookActivated(Microsoft.Office.Interop.Excel.Workbook Wb);

        void Application_WorkbookDeactivated(Microsoft.Office.Interop.Excel.Workbook Wb);

        void Application_WorkbookAdded(Microsoft.Office.Interop.Excel.Workbook Wb);

        /// <summary>
        /// Every argument except the label list is a string, including the row and column numbers,
        /// so a caller passes numbers as text.
        /// </summary>
        void CallAddIn(string[] p_labels_list, string p_periodFromStr, string p_periodToStr,
                        string p_button_rownum, string p_button_columnnum, string p_exportType,
                        string p_odbc_name, string p_workbook_name, string p_sheet_name);
    }
}
