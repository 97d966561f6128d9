using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYTERIAClient.Tests
{
    /// <summary>
    /// Opens the main window as the program's start does and drives it through its own handlers.
    /// Modal dialogs are answered by a timer, and their texts recorded in Dialogs.
    /// </summary>
    internal sealed class FormDriver : IDisposable
    {
        private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        public readonly SYTERIAClientUserInterface Form;
        public readonly List<string> Dialogs = new List<string>();
        public Func<Form, DialogResult> Answer = dialog =>
        {
            FieldInfo buttons = dialog.GetType().GetField("msgbox_buttons", Members);
            return buttons != null && (MessageBoxButtons)buttons.GetValue(dialog) == MessageBoxButtons.YesNo
                ? DialogResult.Yes : DialogResult.OK;
        };
        public readonly string ExcelDir = Path.Combine(Path.GetTempPath(), "syteria-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Timer closer = new Timer();

        public FormDriver()
        {
            Environment.SetEnvironmentVariable("EXCEL_STUB_DIR", ExcelDir);
            closer.Interval = 100;
            closer.Tick += (sender, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    FieldInfo text = dialog.GetType().GetField("msgbox_text", Members);
                    Dialogs.Add(text != null ? (string)text.GetValue(dialog) : dialog.Text);
                    dialog.DialogResult = Answer(dialog);
                }
            };
            closer.Start();
            Form = new SYTERIAClientUserInterface();
            StatusAtStart = Status;
            Form.Show();
            // The test host's command line is not the program's: the source is the combo's DSN.
            Set("s_odbc_name", "syteria");
        }

        public T Get<T>(string field)
        {
            return (T)typeof(SYTERIAClientUserInterface).GetField(field, Members).GetValue(Form);
        }

        public void Set(string field, object value)
        {
            typeof(SYTERIAClientUserInterface).GetField(field, Members).SetValue(Form, value);
        }

        public object Call(string method, params object[] args)
        {
            MethodInfo handler = typeof(SYTERIAClientUserInterface).GetMethods(Members)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            return handler.Invoke(Form, args);
        }

        /// <summary>The status before Load reads the command line.</summary>
        public readonly string StatusAtStart;

        public string Status
        {
            get { return Get<StatusBarPanel>("statusPanel").Text; }
        }

        public ListView List
        {
            get { return Get<ListView>("listView_label"); }
        }

        public DataGridView Grid
        {
            get { return Get<DataGridView>("dataGridView1"); }
        }

        /// <summary>Clicks a catalog node, found by its id path from the root.</summary>
        public TreeNode ClickNode(params string[] path)
        {
            TreeNodeCollection nodes = Get<TreeView>("treeView_catalog").Nodes;
            TreeNode node = null;
            foreach (string name in path)
            {
                node = nodes[name];
                nodes = node.Nodes;
            }
            Call("treeView_catalog_MouseClick", null, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
            return node;
        }

        /// <summary>Lists the series of topic 1, category 11 and checks the given ones.</summary>
        public void ShowInGrid(params string[] identifiers)
        {
            ClickNode("1");
            ClickNode("1", "11");
            foreach (string identifier in identifiers)
            {
                List.Items[identifier].Checked = true;
            }
        }

        public void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>The cells of a sheet that the Excel stand-in wrote, row by row.</summary>
        public List<string[]> Sheet(string fileName)
        {
            return File.ReadAllLines(Path.Combine(ExcelDir, fileName)).Select(l => l.Split('\t')).ToList();
        }

        /// <summary>The workbooks of the running Excel instances, as the export finds them.</summary>
        public List<Excel.Workbook> Workbooks
        {
            get { return MSExcelWorkbookRunningInstances.Enum().Cast<Excel.Workbook>().ToList(); }
        }

        /// <summary>Clicks an entry of an export menu.</summary>
        public void Export(string menu, int entry)
        {
            ContextMenuStrip strip = Get<ContextMenuStrip>(menu + "_contextMenuStrip_writeToExcel");
            Call(menu + "_contextMenuStrip_writeToExcel_ItemClicked", strip, new ToolStripItemClickedEventArgs(strip.Items[entry]));
        }

        public void Dispose()
        {
            closer.Stop();
            Form.Dispose();
            foreach (Excel.Workbook workbook in Workbooks)
            {
                workbook.Application.Quit();
            }
            if (Directory.Exists(ExcelDir))
            {
                Directory.Delete(ExcelDir, true);
            }
        }
    }
}
