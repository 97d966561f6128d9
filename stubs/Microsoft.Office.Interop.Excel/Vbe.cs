// Stand-in for the VBA project interop assembly, Microsoft.Vbe.Interop (part of the Excel host
// program; cannot run here). Only the members SYTERIAClient calls to add a macro module.
using System.Collections.Generic;

namespace Microsoft.Vbe.Interop
{
    public enum vbext_ComponentType { vbext_ct_StdModule = 1, vbext_ct_ClassModule = 2 }

    public class VBProject
    {
        internal VBProject(Microsoft.Office.Interop.Excel.Workbook book)
        {
            VBComponents = new VBComponents(book);
        }

        public VBComponents VBComponents { get; private set; }
    }

    public class VBComponents
    {
        private readonly Microsoft.Office.Interop.Excel.Workbook _book;
        private readonly List<VBComponent> _list = new List<VBComponent>();

        internal VBComponents(Microsoft.Office.Interop.Excel.Workbook book) { _book = book; }

        public VBComponent Add(vbext_ComponentType ComponentType)
        {
            int n = 1;
            while (_list.Exists(c => c.Name == "Module" + n)) n++;
            VBComponent component = new VBComponent(_book, "Module" + n);
            _list.Add(component);
            return component;
        }
    }

    public class VBComponent
    {
        internal VBComponent(Microsoft.Office.Interop.Excel.Workbook book, string name)
        {
            Name = name;
            CodeModule = new CodeModule(book, this);
        }

        public string Name { get; set; }
        public CodeModule CodeModule { get; private set; }
    }

    public class CodeModule
    {
        private readonly Microsoft.Office.Interop.Excel.Workbook _book;
        private readonly VBComponent _component;

        internal CodeModule(Microsoft.Office.Interop.Excel.Workbook book, VBComponent component)
        {
            _book = book;
            _component = component;
            Text = "";
        }

        public string Text { get; private set; }

        public void AddFromString(string String)
        {
            Text += String;
            Microsoft.Office.Interop.Excel.StubOutput.WriteModule(_book.Name, _component.Name, Text);
        }
    }
}
