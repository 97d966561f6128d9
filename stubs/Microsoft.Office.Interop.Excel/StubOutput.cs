// Part of the stand-in for Microsoft Excel (host program; cannot run here): writes what the
// stand-in holds to files, so a user can read what an export produced. The folder is
// $EXCEL_STUB_DIR, or <temp>/excel-stub.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    internal static class StubOutput
    {
        private static string Dir()
        {
            string dir = Environment.GetEnvironmentVariable("EXCEL_STUB_DIR");
            if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "excel-stub");
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string Escape(string s)
        {
            return s.Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>Writes &lt;Book&gt;_&lt;Sheet&gt;.tsv and, with buttons, &lt;Book&gt;_&lt;Sheet&gt;.buttons.tsv.</summary>
        internal static void WriteSheet(Worksheet sheet)
        {
            string baseName = Path.Combine(Dir(), sheet.Parent.Name + "_" + sheet.Name);
            int lastRow = 0, lastColumn = 0;
            foreach (var key in sheet.Values.Keys)
            {
                lastRow = Math.Max(lastRow, key.Item1);
                lastColumn = Math.Max(lastColumn, key.Item2);
            }
            StringBuilder text = new StringBuilder();
            for (int r = 1; r <= lastRow; r++)
            {
                for (int c = 1; c <= lastColumn; c++)
                {
                    if (c > 1) text.Append('\t');
                    object v;
                    if (sheet.Values.TryGetValue((r, c), out v))
                        text.Append(Escape(Convert.ToString(v, CultureInfo.InvariantCulture)));
                }
                text.Append('\n');
            }
            File.WriteAllText(baseName + ".tsv", text.ToString());

            if (sheet.ButtonList.List.Count > 0)
            {
                StringBuilder buttons = new StringBuilder();
                foreach (Button b in sheet.ButtonList.List)
                {
                    buttons.Append(Escape(b.Name ?? "")).Append('\t')
                           .Append(Escape(b.Text ?? "")).Append('\t')
                           .Append(Escape(b.OnAction ?? "")).Append('\n');
                }
                File.WriteAllText(baseName + ".buttons.tsv", buttons.ToString());
            }
        }

        /// <summary>Writes &lt;Book&gt;_&lt;Module&gt;.bas.</summary>
        internal static void WriteModule(string bookName, string moduleName, string text)
        {
            File.WriteAllText(Path.Combine(Dir(), bookName + "_" + moduleName + ".bas"), text);
        }
    }
}
