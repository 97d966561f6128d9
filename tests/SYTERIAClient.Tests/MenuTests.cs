/*
 * Checks the Options and Help menus of the main form by calling their click handlers through
 * FormDriver. The font items resize the list and clear the grid. The predefined-macro item
 * switches exports to a fixed button macro and stores that choice in the registry, where the next
 * form reads it. The last test checks that about shows the version dialog and exit hides the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace SYTERIAClient.Tests
{
    /// <summary>Jobs 11 – 13: options, about and exit.</summary>
    public class MenuTests
    {
        [Fact]
        public void FontOptionsChangeTheFontsAndRefresh()
        {
            using (FormDriver ui = new FormDriver())
            {
                ui.ShowInGrid("DE_CPI_M");
                float size = ui.List.Font.Size;
                // MenuItems[0] is the options menu. Its first item grows the list font by 2 points
                // and empties the grid, and its second item shrinks the font back.
                ui.Call("opt_font_big_small_Click", ui.Form.Menu.MenuItems[0].MenuItems[0], EventArgs.Empty);
                Assert.Equal(size + 2, ui.List.Font.Size);
                Assert.Equal(0, ui.Grid.ColumnCount);
                ui.Call("opt_font_big_small_Click", ui.Form.Menu.MenuItems[0].MenuItems[1], EventArgs.Empty);
                // A precision of 1 decimal place absorbs float rounding after growing and then
                // shrinking.
                Assert.Equal(size, ui.List.Font.Size, 1);
            }
        }

        [Fact]
        public void PredefinedMacroChangesTheButtonAndIsReadAtTheNextStart()
        {
            // The finally block resets predefinedmacro to 0, so a failed assertion cannot leave
            // later forms with the predefined macro switched on.
            try
            {
                using (FormDriver ui = new FormDriver())
                {
                    ui.Call("opt_predefined_macro_Click", ui.Form.Menu.MenuItems[0].MenuItems[2], EventArgs.Empty);
                    // Switching it on shows only a hint to copy the add-in file. Exports then get
                    // a button whose name has the SYTERIAClientInExcel_ prefix and which calls
                    // SYTERIAClientInExcel_Click, and no Module1 is written into the workbook.
                    Assert.StartsWith("Please copy syteria_macro.xlam", ui.Dialogs.Single());
                    ui.ShowInGrid("DE_CPI_M");
                    ui.Export("data", 2);
                    string book = ui.Workbooks.Single().Name;
                    string[] button = File.ReadAllLines(Path.Combine(ui.ExcelDir, book + "_Sheet1.buttons.tsv")).Single().Split('\t');
                    Assert.StartsWith("SYTERIAClientInExcel_", button[0]);
                    Assert.Equal("SYTERIAClientInExcel_Click", button[2]);
                    Assert.False(File.Exists(Path.Combine(ui.ExcelDir, book + "_Module1.bas")));
                }
                using (FormDriver ui = new FormDriver())
                {
                    // A new form reads the stored choice at start, so the item comes up checked.
                    // Clicking it again switches it off and stores 0.
                    Assert.True(ui.Form.Menu.MenuItems[0].MenuItems[2].Checked);
                    ui.Call("opt_predefined_macro_Click", ui.Form.Menu.MenuItems[0].MenuItems[2], EventArgs.Empty);
                    Assert.Equal(0, Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Wdsclient", "predefinedmacro", null));
                }
            }
            finally
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Wdsclient", "predefinedmacro", 0, RegistryValueKind.DWord);
            }
        }

        [Fact]
        public void AboutShowsNameAndVersionAndExitEnds()
        {
            using (FormDriver ui = new FormDriver())
            {
                Label text = null;
                // The handler keeps the dialog's only label before returning OK, so its text can
                // still be checked after the dialog closes.
                ui.Answer = dialog =>
                {
                    text = dialog.Controls.OfType<Label>().Single();
                    return DialogResult.OK;
                };
                ui.Call("help_about_Click", ui.Form.Menu.MenuItems[1].MenuItems[0], EventArgs.Empty);
                Assert.Equal("About SYTERIA-Client", ui.Dialogs.Single());
                Assert.StartsWith("SYTERIA-Client\nVersion ", text.Text);

                ui.Call("SYTERIAClient_exit_Click", null, EventArgs.Empty);
                // DoEvents lets the pending window messages from the exit handler run before
                // Visible is checked.
                Application.DoEvents();
                Assert.False(ui.Form.Visible);
            }
        }
    }
}
