using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Threading;
using System.Reflection;
using WindowsFormsSYTERIAClient;
using Microsoft.Win32;
using System.Linq;
using System.Timers;
using Button = System.Windows.Forms.Button;
using ContextMenu = System.Windows.Forms.ContextMenu;
using Label = System.Windows.Forms.Label;
using MenuItem = System.Windows.Forms.MenuItem;
using Range = Microsoft.Office.Interop.Excel.Range;
using TextBox = System.Windows.Forms.TextBox;
using Timer = System.Timers.Timer;

namespace SYTERIAClient
{
    /// <summary>
    /// Description of MainUserInterface.
    /// </summary>
    public partial class SYTERIAClientUserInterface : Form
    {
        /// <summary>
        /// Horizontal scroll position of listView_label, saved in listView_label_ColumnClick before
        /// a re-sort and applied again by RecoverHorizontalScroll, so sorting does not move the
        /// view sideways.
        /// </summary>
        private int _hScrollValue;
        /// <summary>
        /// Scroll position read once in CreateStatusBar; ClearSortInListView_label copies it into
        /// _hScrollValue so that clearing a sort brings the list back to its starting horizontal
        /// position.
        /// </summary>
        private int _hScrollValue_init;
        /// <summary>
        /// 1 means export buttons call SYTERIAClientInExcel_Click from the syteria_macro.xlam add-in; 0
        /// means each export injects its own macro. Loaded from HKCU\SOFTWARE\Wdsclient, value
        /// predefinedmacro.
        /// </summary>
        public int s_predefinedmacro = 0;
        /// <summary>
        /// Short-date and long-time patterns of the thread culture, captured when the form object
        /// is constructed; a later culture change does not update them.
        /// </summary>
        public string s_SystemDateFormatShort = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
        public string s_SystemDateFormatLang = Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern;

        /// <summary>
        /// Identifiers of the series checked into the grid. This list and the next three are
        /// parallel: index i of each describes the same series, so every add, remove or move has to
        /// touch all four lists in the same way.
        /// </summary>
        private List<string> s_dataGridLabelList = new List<string>();
        /// <summary>
        /// Visibility flag per series: "v" means the column is shown; "d" means it was unchecked or
        /// deleted. dataGridView1_show skips "d" entries, while their data stays in place so that
        /// checking them again needs no database call.
        /// </summary>
        private List<string> s_dataGridLabelValidList = new List<string>();
        /// <summary>
        /// DSN that each series was loaded from. getIndexOfMultiList matches label and DSN
        /// together, so the same identifier from two sources counts as two different series.
        /// </summary>
        private List<string> s_dataGridLabelODBCList = new List<string>(); //ODBC Name
        /// <summary>
        /// Data block per series: a list of rows, where dataGridView1_show reads the date string at
        /// index 1 and the value at index 2 of each row.
        /// </summary>
        private List<List<List<string>>> s_dataGridDataBlockList_list_list = new List<List<List<string>>>();
        /// <summary>
        /// Session cache of every block fetched from the database, with its label and DSN at the
        /// same index in the next two lists. getDataFromDB appends to it and
        /// listView_label_ItemChecked looks here before querying. Only CRefresh_Btn_Click empties
        /// it.
        /// </summary>
        private List<string> s_cache_dataGridLabelList = new List<string>();
        private List<string> s_cache_dataGridLabelODBCList = new List<string>();  //ODBC Name
        private List<List<List<string>>> s_cache_dataGridDataBlockList_list_list =
            new List<List<List<string>>>();

        //Excel Dialog
        protected StatusBar mainStatusBar = new StatusBar();
        /// <summary>
        /// Stretching panel for status messages. Most handlers overwrite its text;
        /// dataGridView1_show appends a truncation warning to it.
        /// </summary>
        protected StatusBarPanel statusPanel = new StatusBarPanel();
        /// <summary>
        /// Right-hand panel with today's date, set in CreateStatusBar and refreshed by the hourly
        /// timer.
        /// </summary>
        protected StatusBarPanel datetimePanel = new StatusBarPanel();

        //Contex-Menu of data-grid for writing data in Excel 
        protected ContextMenuStrip data_contextMenuStrip_writeToExcel = new ContextMenuStrip();
        /// <summary>
        /// The three export menus are filled in Menu_init, and their handlers act on the text of
        /// the clicked item.
        /// </summary>
        protected ContextMenuStrip meta_contextMenuStrip_writeToExcel = new ContextMenuStrip();
        protected ContextMenuStrip pivot_contextMenuStrip_writeToExcel = new ContextMenuStrip();

        /// <summary>
        /// The merged table last built by dataGridView1_show. Row 0 holds "Period" followed by one
        /// "odbc:label" header per visible series; each further row holds a date followed by values
        /// or empty strings. All three export handlers read it.
        /// </summary>
        private List<List<string>> s_dispList_excel = new List<List<string>>();
        /// <summary>
        /// Result tables fetched by treeView_catalog_clickedShow, paired by index with the id-path
        /// lists kept in s_idValuesStrList_list.
        /// </summary>
        private List<List<List<string>>> s_showResultList_list_list = new List<List<List<string>>>();
        private List<List<string>> s_idValuesStrList_list = new List<List<string>>();
        /// <summary>
        /// Dimension texts and ids, and per-dimension value texts and ids, of the selection tree
        /// now on the Selection tab. treeView_catalog_MouseClick compares each new selection
        /// against them to decide whether the tree must be rebuilt.
        /// </summary>
        private List<string> s_dim_text_list = new List<string>();
        private List<string> s_dim_id_list = new List<string>();
        private List<List<string>> s_value_text_list_list = new List<List<string>>();
        private List<List<string>> s_value_id_list_list = new List<List<string>>();
        /// <summary>
        /// Search strings entered so far, offered as suggestions by search_input (see
        /// AutoComplete_init).
        /// </summary>
        private AutoCompleteStringCollection autoComplete = new AutoCompleteStringCollection();

        /// <summary>
        /// Period type per identifier, recorded by getDataFromDB. The first type recorded for an
        /// identifier is kept (see setPeriodTypeFromCache). dataGridView1_show uses it to fill
        /// calendar gaps.
        /// </summary>
        Dictionary<string, string> s_labelToPeriodTypeDic = new Dictionary<string, string>();

        /// <summary>
        /// True while many items are checked or unchecked in a row (listView_label_show,
        /// selectAll_CheckedChanged). listView_label_ItemChecked then only updates the parallel
        /// lists without redrawing the grid, and the caller redraws once at the end.
        /// </summary>
        private bool s_cache_current_select_all_clicked = false;
        /// <summary>
        /// Runs getSimpleSearchFromDB away from the UI thread; its handlers are attached in
        /// BackgroundWorker_init.
        /// </summary>
        private BackgroundWorker myWorker = new BackgroundWorker();

        /// <summary>
        /// Set when a search with many hits collapsed the catalog tree by moving the splitter to 0.
        /// A source change or a refresh restores the splitter and clears the flag.
        /// </summary>
        private bool s_search_results_up = false;
        /// <summary>
        /// Splitter distances to restore: first the catalog/list splitter, then the main left/right
        /// splitter. Zero means nothing is stored, and callers then fall back to 300 and 600.
        /// </summary>
        private int s_splitContainer2_SplitterDistance = 0;
        private int s_splitContainer1_SplitterDistance = 0;

        /// <summary>
        /// DSN whose catalog tree is currently loaded. Selecting a source with the same name,
        /// ignoring case, keeps the tree as it is. CRefresh_Btn_Click empties this field to force a
        /// reload.
        /// </summary>
        private string s_source = "";
        /// <summary>
        /// The DSN for all queries. The default "syteria" is replaced by the combo selection or by the
        /// first command-line argument.
        /// </summary>
        private string s_odbc_name = "syteria";

        /// <summary>
        /// Command and connection of the running search. getSimpleSearchFromDB stores them so that
        /// simple_search_stop_Btn_Click can cancel the query and close the connection from the UI
        /// thread.
        /// </summary>
        private OdbcCommand s_simple_search_DbCommand = null;
        private OdbcConnection s_simple_search_DbConnection = null;
        /// <summary>
        /// Index of the column last sorted in listView_label, -1 before any sort. A second click on
        /// the same column reverses the order.
        /// </summary>
        private int sortColumn = -1;
        /// <summary>
        /// Set during listView_label_ColumnClick. listView_label_ItemChecked returns at once while
        /// it is true, so re-sorting never loads or hides series.
        /// </summary>
        protected bool sort_in_progress = false;
        /// <summary>
        /// Hourly timer started in SetTimer that refreshes the date panel.
        /// </summary>
        private Timer aTimer;

        /// <summary>
        /// Builds the window in a fixed order. The designer controls come first, because every
        /// later step uses them. Then come the DSN combo, whose selection loads the catalog; the
        /// status bar and layout; the search suggestions; the menus with the registry macro
        /// setting; and finally the search worker's handlers.
        /// </summary>
        public SYTERIAClientUserInterface()
        {
            InitializeComponent();

            // Setting the combo's SelectedIndex here raises comboBox_Source_SelectedIndexChanged,
            // which InitializeComponent has already attached. The top level of the catalog tree is
            // therefore queried during construction.
            ComboBox_Source_init();

            // Besides the status bar, this sizes the window, stores the splitter distances,
            // installs the list sorter and header drawing, records the initial scroll position and
            // starts the hourly timer.
            CreateStatusBar();

            AutoComplete_init();

            // Also reads predefinedmacro from the registry into s_predefinedmacro, which decides
            // how every later export wires its Excel button.
            Menu_init();

            BackgroundWorker_init();
        }

        /// <summary>
        /// Turns off window ghosting for the whole process, so Windows does not replace a window
        /// that stops responding with a frozen copy; called from CreateStatusBar.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void DisableProcessWindowsGhosting();

        private void splitContainer1_Panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void splitContainer1_Panel2_Paint(object sender, PaintEventArgs e)
        {

        }
        /// <summary>
        /// Runs after the constructor. Index 0 of the command-line arguments is the program itself,
        /// so args[1] is the first real argument; when present it replaces the DSN used by all
        /// later queries and exports. The catalog tree already loaded for the combo selection is
        /// not reloaded here.
        /// </summary>
        void SYTERIAClientUserInterface_Load(object sender, EventArgs e)
        {
            string[] args = Environment.GetCommandLineArgs();

            if (args.Length > 1)
            {
                s_odbc_name = args[1];
                statusPanel.Text = "Application connected to " + s_odbc_name + ".";
            }
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }
        /// <summary>
        /// LVM_SCROLL is the list-view scroll message (LVM_FIRST + 20). SB_HORZ makes GetScrollPos
        /// read the horizontal bar.
        /// </summary>
        private const int LVM_FIRST = 0x1000;
        private const int LVM_SCROLL = LVM_FIRST + 20;
        private const int SB_HORZ = 0;

        private SplitContainer splitContainer1;
        private System.ComponentModel.IContainer components;
        private TreeView treeView_catalog;
        private TextBox search_input;
        private Button button_search;
        private ListView listView_label;
        private System.Windows.Forms.ComboBox comboBox_Source;

        private bool privateDrag;

        private GroupBox groupBox1;
        private Button DatatoExcel;

        private DataGridView dataGridView1;
        private Button simple_search_go;
        private Button simple_search_stop;

        private SplitContainer splitContainer2;

        private Button SYTERIAClient_exit;

        private CheckBox selectAll;
        private Button MetatoExcel;

        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Button DatatoPivot;
        private Button CRefresh;
        private TreeView treeView_selection;
        private ProgressBar progressBar;

        /// <summary>
        /// More than a click handler: the select-all and export loops call it after each progress
        /// step to paint a percentage over the bar. Text drawn through CreateGraphics disappears at
        /// the next repaint, which is why it is drawn again every time.
        /// </summary>
        private void progressBar_Click(object sender, System.EventArgs e)
        {
            progressBar.Refresh();
            // DoEvents lets the bar repaint its new value before the text is drawn on top of it.
            Application.DoEvents();
            if (progressBar.Value == 100)
            {
                // At 100 the whole bar is painted green, and the "100%" text goes over it.
                Rectangle bg = new Rectangle(0, 0, progressBar.Width, progressBar.Height);
                using (Graphics graphics = progressBar.CreateGraphics())
                {
                    graphics.FillRectangle(Brushes.Green, bg);
                }
            }
            // Percentage of Maximum, truncated: Value 37 of Maximum 100 gives 37, and Value 2 of
            // Maximum 3 gives 66.
            int per = (int)(((double)progressBar.Value / progressBar.Maximum)
                * 100);
            using (Graphics graphics = progressBar.CreateGraphics())
            using (Font font = new Font("Arial", 8.25F, FontStyle.Regular))
            {
                // The text is placed near the centre, shifted 10 pixels left and 7 pixels up to
                // allow for the size of the text itself.
                graphics.DrawString(per.ToString() + "%",
                    font, Brushes.Black,
                    new PointF(progressBar.Width / 2 - 10, progressBar.Height / 2 - 7));
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SYTERIAClientUserInterface));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.CRefresh = new System.Windows.Forms.Button();
            this.selectAll = new System.Windows.Forms.CheckBox();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.treeView_catalog = new System.Windows.Forms.TreeView();
            this.listView_label = new System.Windows.Forms.ListView();
            this.simple_search_go = new System.Windows.Forms.Button();
            this.simple_search_stop = new System.Windows.Forms.Button();
            this.comboBox_Source = new System.Windows.Forms.ComboBox();
            this.search_input = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.treeView_selection = new System.Windows.Forms.TreeView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.DatatoPivot = new System.Windows.Forms.Button();
            this.MetatoExcel = new System.Windows.Forms.Button();
            this.SYTERIAClient_exit = new System.Windows.Forms.Button();
            this.DatatoExcel = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.splitContainer1.Location = new System.Drawing.Point(9, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(2);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AutoScroll = true;
            this.splitContainer1.Panel1.Controls.Add(this.CRefresh);
            this.splitContainer1.Panel1.Controls.Add(this.selectAll);
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel1.Controls.Add(this.simple_search_go);
            this.splitContainer1.Panel1.Controls.Add(this.simple_search_stop);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_Source);
            this.splitContainer1.Panel1.Controls.Add(this.search_input);
            this.splitContainer1.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.splitContainer1.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel1_Paint);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer1.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.splitContainer1.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel2_Paint);
            this.splitContainer1.Size = new System.Drawing.Size(718, 505);
            this.splitContainer1.SplitterDistance = 324;
            this.splitContainer1.SplitterWidth = 3;
            this.splitContainer1.TabIndex = 5;
            // 
            // CRefresh
            // 
            this.CRefresh.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.CRefresh.Image = ((System.Drawing.Image) (resources.GetObject("CRefresh.Image")));
            this.CRefresh.Location = new System.Drawing.Point(292, 11);
            this.CRefresh.Margin = new System.Windows.Forms.Padding(2);
            this.CRefresh.Name = "CRefresh";
            this.CRefresh.Size = new System.Drawing.Size(29, 19);
            this.CRefresh.TabIndex = 1;
            this.CRefresh.UseVisualStyleBackColor = true;
            this.CRefresh.Click += new System.EventHandler(this.CRefresh_Btn_Click);
            // 
            // selectAll
            // 
            this.selectAll.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.selectAll.AutoSize = true;
            this.selectAll.Location = new System.Drawing.Point(4, 483);
            this.selectAll.Margin = new System.Windows.Forms.Padding(2);
            this.selectAll.Name = "selectAll";
            this.selectAll.Size = new System.Drawing.Size(114, 17);
            this.selectAll.TabIndex = 1;
            this.selectAll.Text = "Select/unselect all";
            this.selectAll.UseVisualStyleBackColor = true;
            this.selectAll.CheckedChanged += new System.EventHandler(this.selectAll_CheckedChanged);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.splitContainer2.Location = new System.Drawing.Point(0, 60);
            this.splitContainer2.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.treeView_catalog);
            this.splitContainer2.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.splitContainer2.Panel1MinSize = 0;
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.listView_label);
            this.splitContainer2.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.splitContainer2.Panel2MinSize = 0;
            this.splitContainer2.Size = new System.Drawing.Size(321, 418);
            this.splitContainer2.SplitterDistance = 222;
            this.splitContainer2.SplitterWidth = 3;
            this.splitContainer2.TabIndex = 6;
            // 
            // treeView_catalog
            // 
            this.treeView_catalog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView_catalog.HideSelection = false;
            this.treeView_catalog.Location = new System.Drawing.Point(0, 0);
            this.treeView_catalog.Margin = new System.Windows.Forms.Padding(2);
            this.treeView_catalog.Name = "treeView_catalog";
            this.treeView_catalog.Size = new System.Drawing.Size(321, 222);
            this.treeView_catalog.TabIndex = 6;
            this.treeView_catalog.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_catalog_MouseClick);
            // 
            // listView_label
            // 
            this.listView_label.AllowColumnReorder = true;
            this.listView_label.AllowDrop = true;
            this.listView_label.BackColor = System.Drawing.SystemColors.Window;
            this.listView_label.CheckBoxes = true;
            this.listView_label.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_label.FullRowSelect = true;
            this.listView_label.GridLines = true;
            this.listView_label.Location = new System.Drawing.Point(0, 0);
            this.listView_label.Margin = new System.Windows.Forms.Padding(2);
            this.listView_label.Name = "listView_label";
            this.listView_label.Size = new System.Drawing.Size(321, 193);
            this.listView_label.TabIndex = 0;
            this.listView_label.UseCompatibleStateImageBehavior = false;
            this.listView_label.View = System.Windows.Forms.View.Details;
            this.listView_label.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_label_ColumnClick);
            this.listView_label.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView_label_ItemChecked);
            this.listView_label.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView_label_ItemDrag);
            this.listView_label.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_label_DragDrop);
            this.listView_label.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_label_DragEnter);
            this.listView_label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView_label_MouseClick);
            this.listView_label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_label_MouseDown);
            // 
            // simple_search_go
            // 
            this.simple_search_go.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.simple_search_go.Image = ((System.Drawing.Image) (resources.GetObject("simple_search_go.Image")));
            this.simple_search_go.Location = new System.Drawing.Point(263, 37);
            this.simple_search_go.Margin = new System.Windows.Forms.Padding(2);
            this.simple_search_go.Name = "simple_search_go";
            this.simple_search_go.Size = new System.Drawing.Size(29, 19);
            this.simple_search_go.TabIndex = 3;
            this.simple_search_go.UseVisualStyleBackColor = true;
            this.simple_search_go.Click += new System.EventHandler(this.simple_search_go_Btn_Click);
            // 
            // simple_search_stop
            // 
            this.simple_search_stop.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.simple_search_stop.Image = ((System.Drawing.Image) (resources.GetObject("simple_search_stop.Image")));
            this.simple_search_stop.Location = new System.Drawing.Point(292, 37);
            this.simple_search_stop.Margin = new System.Windows.Forms.Padding(2);
            this.simple_search_stop.Name = "simple_search_stop";
            this.simple_search_stop.Size = new System.Drawing.Size(29, 19);
            this.simple_search_stop.TabIndex = 4;
            this.simple_search_stop.UseVisualStyleBackColor = true;
            this.simple_search_stop.Click += new System.EventHandler(this.simple_search_stop_Btn_Click);
            // 
            // comboBox_Source
            // 
            this.comboBox_Source.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.comboBox_Source.Location = new System.Drawing.Point(0, 11);
            this.comboBox_Source.Margin = new System.Windows.Forms.Padding(2);
            this.comboBox_Source.Name = "comboBox_Source";
            this.comboBox_Source.Size = new System.Drawing.Size(295, 21);
            this.comboBox_Source.TabIndex = 0;
            this.comboBox_Source.SelectedIndexChanged += new System.EventHandler(this.comboBox_Source_SelectedIndexChanged);
            this.comboBox_Source.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBoxKeyDown);
            this.comboBox_Source.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxKeyPress);
            // 
            // search_input
            // 
            this.search_input.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.search_input.Location = new System.Drawing.Point(0, 37);
            this.search_input.Margin = new System.Windows.Forms.Padding(2);
            this.search_input.Name = "search_input";
            this.search_input.Size = new System.Drawing.Size(263, 20);
            this.search_input.TabIndex = 2;
            this.search_input.KeyDown += new System.Windows.Forms.KeyEventHandler(this.search_input_KeyDown);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(-1, 2);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(2);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(393, 475);
            this.tabControl1.TabIndex = 2;
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dataGridView1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(2);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(2);
            this.tabPage1.Size = new System.Drawing.Size(385, 449);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Data";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(2);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.Size = new System.Drawing.Size(387, 455);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.ColumnAdded += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView1_ColumnAdded);
            this.dataGridView1.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_ColumnHeaderMouseClick);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.treeView_selection);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(2);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(2);
            this.tabPage2.Size = new System.Drawing.Size(385, 449);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Selection";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // treeView_selection
            // 
            this.treeView_selection.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView_selection.Location = new System.Drawing.Point(0, 0);
            this.treeView_selection.Margin = new System.Windows.Forms.Padding(2);
            this.treeView_selection.Name = "treeView_selection";
            this.treeView_selection.Size = new System.Drawing.Size(389, 452);
            this.treeView_selection.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox1.Controls.Add(this.DatatoPivot);
            this.groupBox1.Controls.Add(this.MetatoExcel);
            this.groupBox1.Controls.Add(this.SYTERIAClient_exit);
            this.groupBox1.Controls.Add(this.DatatoExcel);
            this.groupBox1.Location = new System.Drawing.Point(2, 475);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(388, 28);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // DatatoPivot
            // 
            this.DatatoPivot.Location = new System.Drawing.Point(196, 7);
            this.DatatoPivot.Margin = new System.Windows.Forms.Padding(2);
            this.DatatoPivot.Name = "DatatoPivot";
            this.DatatoPivot.Size = new System.Drawing.Size(135, 19);
            this.DatatoPivot.TabIndex = 3;
            this.DatatoPivot.Text = "Export for Excel-Pivot";
            this.DatatoPivot.UseVisualStyleBackColor = true;
            this.DatatoPivot.Click += new System.EventHandler(this.DatatoPivot_Click);
            // 
            // MetatoExcel
            // 
            this.MetatoExcel.Location = new System.Drawing.Point(100, 7);
            this.MetatoExcel.Margin = new System.Windows.Forms.Padding(2);
            this.MetatoExcel.Name = "MetatoExcel";
            this.MetatoExcel.Size = new System.Drawing.Size(82, 19);
            this.MetatoExcel.TabIndex = 2;
            this.MetatoExcel.Text = "Meta to Excel";
            this.MetatoExcel.UseVisualStyleBackColor = true;
            this.MetatoExcel.Click += new System.EventHandler(this.MetatoExcel_Click);
            // 
            // SYTERIAClient_exit
            // 
            this.SYTERIAClient_exit.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            this.SYTERIAClient_exit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.SYTERIAClient_exit.Location = new System.Drawing.Point(334, 7);
            this.SYTERIAClient_exit.Margin = new System.Windows.Forms.Padding(2);
            this.SYTERIAClient_exit.Name = "SYTERIAClient_exit";
            this.SYTERIAClient_exit.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.SYTERIAClient_exit.Size = new System.Drawing.Size(49, 19);
            this.SYTERIAClient_exit.TabIndex = 1;
            this.SYTERIAClient_exit.Text = "Exit";
            this.SYTERIAClient_exit.UseVisualStyleBackColor = true;
            this.SYTERIAClient_exit.Click += new System.EventHandler(this.SYTERIAClient_exit_Click);
            // 
            // DatatoExcel
            // 
            this.DatatoExcel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DatatoExcel.Location = new System.Drawing.Point(1, 7);
            this.DatatoExcel.Margin = new System.Windows.Forms.Padding(2);
            this.DatatoExcel.Name = "DatatoExcel";
            this.DatatoExcel.Size = new System.Drawing.Size(82, 19);
            this.DatatoExcel.TabIndex = 0;
            this.DatatoExcel.Text = "Data to Excel";
            this.DatatoExcel.UseVisualStyleBackColor = true;
            this.DatatoExcel.Click += new System.EventHandler(this.DatatoExcel_Click);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(480, 513);
            this.progressBar.Margin = new System.Windows.Forms.Padding(2);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(60, 20);
            this.progressBar.TabIndex = 6;
            this.progressBar.Visible = false;
            this.progressBar.Click += new System.EventHandler(this.progressBar_Click);
            // 
            // SYTERIAClientUserInterface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.SYTERIAClient_exit;
            this.ClientSize = new System.Drawing.Size(738, 534);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.splitContainer1);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimumSize = new System.Drawing.Size(754, 414);
            this.Name = "SYTERIAClientUserInterface";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Text = "SYTERIA-Client";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.SYTERIAClientUserInterface_Load);
            this.Resize += new System.EventHandler(this.SYTERIAClientUserInterface_Resize);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Marks every key pressed in the source combo as handled, arrows included, so the keyboard
        /// does not move the selection; a source is chosen with the mouse.
        /// </summary>
        private void comboBoxKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                e.Handled = true;
            }
        }

        private void comboBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            // Replacing the typed character with NUL keeps text from being entered into the combo.
            e.KeyChar = (char)0;
        }

        /// <summary>
        /// Records a period type only for an identifier not yet present. For an existing entry the
        /// lookup succeeds and nothing is written. A new key makes the indexer throw
        /// KeyNotFoundException, and the catch branch stores the value.
        /// </summary>
        private void setPeriodTypeFromCache(string p_identifer, string p_periodType)
        {
            try
            {
                string ty = s_labelToPeriodTypeDic[p_identifer];
            }
            catch (KeyNotFoundException)
            {
                s_labelToPeriodTypeDic[p_identifer] = p_periodType;
                return;
            }
        }

        /// <summary>
        /// Returns the recorded period type, or "" for an identifier that getDataFromDB never
        /// loaded. dataGridView1_show adds no calendar dates for a series whose type is "".
        /// </summary>
        private string getPeriodTypeFromCache(string p_identifer)
        {
            string ret = "";
            try
            {
                ret = s_labelToPeriodTypeDic[p_identifer];
            }
            catch (KeyNotFoundException)
            {
                return "";
            }

            return ret;

        }

        /// <summary>
        /// Starts the timer once, called from CreateStatusBar.
        /// </summary>
        private void SetTimer()
        {
            // Create a timer with a one hour interval (1000 * 60 * 60 = 3600000 Millisekunden = 1 h).
            aTimer = new System.Timers.Timer(3600000);
            // Hook up the Elapsed event for the timer. 

            aTimer.Elapsed += OnTimedEvent;
            // Elapsed is raised on the UI thread, which owns the status bar.
            aTimer.SynchronizingObject = this;
            // AutoReset repeats the event every hour for as long as the form exists.
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

        /// <summary>
        /// Refreshes both the tooltip and the text of the date panel. Because it runs hourly from
        /// program start, the date shown can trail the real date by up to an hour after midnight.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            datetimePanel.ToolTipText = "DateTime: " + DateTime.Today.ToString();
            datetimePanel.Text = DateTime.Today.ToLongDateString();
        }

        /// <summary>
        /// Layout and helper set-up, called once from the constructor.
        /// </summary>
        private void CreateStatusBar()
        {

            // Only the size of the primary screen is considered, even if the window opens on
            // another monitor.
            var width = Screen.PrimaryScreen.Bounds.Width;
            var height = Screen.PrimaryScreen.Bounds.Height;

            // On a screen larger than 1000 by 800, the client area grows from the designer size of
            // 738x534 to 1280x890. The maximised window state still governs what the user sees.
            if (width > 1000 && height > 800)
            {
                this.ClientSize = new System.Drawing.Size(1280, 890);
            }

            statusPanel.BorderStyle = StatusBarPanelBorderStyle.Sunken;
            statusPanel.ToolTipText = "";

            statusPanel.AutoSize = StatusBarPanelAutoSize.Spring;
            // The spring panel takes the space left over by the date panel, which is sized to its
            // contents.
            mainStatusBar.Panels.Add(statusPanel);


            datetimePanel.BorderStyle = StatusBarPanelBorderStyle.Raised;
            datetimePanel.ToolTipText = "DateTime: " + DateTime.Today.ToString();
            datetimePanel.Text = DateTime.Today.ToLongDateString();

            datetimePanel.AutoSize = StatusBarPanelAutoSize.Contents;
            mainStatusBar.Panels.Add(datetimePanel);

            mainStatusBar.ShowPanels = true;
            // The status bar is added after the designer controls and docks at the bottom of the
            // form.
            this.Controls.Add(mainStatusBar);


            // Remembered distances used when the layout is restored. The catalog splitter is
            // stored as its current distance plus 70 pixels. The main splitter is stored as
            // (screen width − 140) / 2, for example 890 on a 1920-pixel screen.
            s_splitContainer2_SplitterDistance = this.splitContainer2.SplitterDistance + 70;
            s_splitContainer1_SplitterDistance = (width - 140) / 2;

            //>>Ghost irritiert, wird selten aufgerufen, z.B. beim Klick auf einem Treenode, danach aktualisiert sich die GUI nicht mehr automatisch
            DisableProcessWindowsGhosting();

            // Placeholder sorter; listView_label_ColumnClick replaces it with a
            // ListViewItemComparer for the clicked column.
            ListViewColumnSorter lvwColumnSorter = new ListViewColumnSorter();
            this.listView_label.ListViewItemSorter = lvwColumnSorter;

            Color backColor = Color.LightGray;
            Color foreColor = Color.Black;
            // Switches on owner drawing of the list's headers in light grey with black text; items
            // keep the default look.
            colorListViewHeader(ref listView_label, backColor, foreColor);

            // Reading Handle creates the list's window, so the scroll position can be read here
            // before the form is shown.
            _hScrollValue_init = GetScrollPos(this.listView_label.Handle, SB_HORZ);

            //One hour interval timer
            SetTimer();
        }

        /// <summary>
        /// Builds the three export context menus and the main menu, and loads the predefined-macro
        /// setting that decides how exported Excel buttons call the add-in.
        /// </summary>
        private void Menu_init()
        {
            //Menus
            data_contextMenuStrip_writeToExcel.Items.Clear();
            // These item texts are compared word for word downstream. writeToExcel tests "Write to
            // new workbook" and "Write to new sheet", so changing a caption changes what the
            // export does.
            data_contextMenuStrip_writeToExcel.Items.Add("Write to current cursor-position");
            data_contextMenuStrip_writeToExcel.Items.Add("Write to new sheet");
            data_contextMenuStrip_writeToExcel.Items.Add("Write to new workbook");
            data_contextMenuStrip_writeToExcel.ItemClicked +=
            new ToolStripItemClickedEventHandler(data_contextMenuStrip_writeToExcel_ItemClicked);

            // Same three choices as the data menu; both menus end in writeToExcel.
            meta_contextMenuStrip_writeToExcel.Items.Clear();
            meta_contextMenuStrip_writeToExcel.Items.Add("Write to current cursor-position");
            meta_contextMenuStrip_writeToExcel.Items.Add("Write to new sheet");
            meta_contextMenuStrip_writeToExcel.Items.Add("Write to new workbook");
            meta_contextMenuStrip_writeToExcel.ItemClicked +=
            new ToolStripItemClickedEventHandler(meta_contextMenuStrip_writeToExcel_ItemClicked);

            pivot_contextMenuStrip_writeToExcel.Items.Clear();
            // Both choices go to pivot_contextMenuStrip_writeToExcel_ItemClicked. Only the second
            // text is tested there, so any other click keeps the value column where the pivot data
            // puts it.
            pivot_contextMenuStrip_writeToExcel.Items.Add("Value column before metadata columns");
            pivot_contextMenuStrip_writeToExcel.Items.Add("Value column as last column");
            pivot_contextMenuStrip_writeToExcel.ItemClicked +=
            new ToolStripItemClickedEventHandler(pivot_contextMenuStrip_writeToExcel_ItemClicked);

            //Menus
            MainMenu mainMenu = new MainMenu();
            // Assigning Menu gives the form a classic menu bar above the client area.
            this.Menu = mainMenu;

            MenuItem optionsMenu = new MenuItem("&Options");
            MenuItem opt_font_big = new MenuItem("&Bigger Font");
            MenuItem opt_font_small = new MenuItem("&Smaller Font");
            MenuItem opt_predefined_macro = new MenuItem("&Use Predefined Macro");

            // The order of the items matters: opt_font_big_small_Click addresses Menu.MenuItems[0]
            // as Options and its item 2 as Use Predefined Macro.
            mainMenu.MenuItems.Add(optionsMenu);
            optionsMenu.MenuItems.Add(opt_font_big);

            optionsMenu.MenuItems.Add(opt_font_small);
            optionsMenu.MenuItems.Add(opt_predefined_macro);

            // Look for a predefinedmacro value of 1.
            try
            {
                String keyName = @"HKEY_CURRENT_USER\SOFTWARE";
                String valueName = "Wdsclient";
                //Hier muss im Normalfall ein DWORD hinterlegt sein und Value = 1
                Object value = Registry.GetValue(keyName + "\\" + valueName, "predefinedmacro", 0);

                // Registry.GetValue returns null when the key itself is missing, and the default 0
                // when only the value is missing. The cast to int throws for null or for a
                // non-DWORD value; the catch then leaves the setting at 0.
                if ((int)value == 1)
                {
                    s_predefinedmacro = 1;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // The check mark mirrors the loaded setting; opt_predefined_macro_Click later toggles
            // both together.
            if (s_predefinedmacro == 1)
            {
                opt_predefined_macro.Checked = true;
            }

            opt_font_big.Click += new System.EventHandler(this.opt_font_big_small_Click);
            opt_font_small.Click += new System.EventHandler(this.opt_font_big_small_Click);
            opt_predefined_macro.Click += new System.EventHandler(this.opt_predefined_macro_Click);

            MenuItem HelpMenu = new MenuItem("&Help");
            MenuItem help_about = new MenuItem("&About");
            mainMenu.MenuItems.Add(HelpMenu);
            HelpMenu.MenuItems.Add(help_about);
            help_about.Click += new System.EventHandler(this.help_about_Click);
        }

        /// <summary>
        /// Suggestions come only from autoComplete, which simple_search_go_Btn_Click fills with
        /// each search text.
        /// </summary>
        private void AutoComplete_init()
        {
            search_input.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            search_input.AutoCompleteSource = AutoCompleteSource.CustomSource;
            search_input.AutoCompleteCustomSource = this.autoComplete;
        }

        /// <summary>
        /// Connects the search worker's handlers; this must happen before the first search click.
        /// </summary>
        private void BackgroundWorker_init()
        {
            myWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.myWorker_DoWork);
            myWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.myWorker_RunWorkerCompleted);
            // Progress reporting is switched on, but no ProgressChanged handler is attached here.
            myWorker.WorkerReportsProgress = true;
            // Cancellation is cooperative: CancelAsync only sets CancellationPending, which
            // myWorker_DoWork and getSimpleSearchFromDB read at fixed points.
            myWorker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Lists only the current user's DSNs whose driver entry contains "PostgreSQL Unicode" and
        /// whose Database setting contains "syteria" in any case. Items are sorted by name and "syteria" is
        /// preferred. If none is found, the combo stays empty and s_odbc_name keeps its value.
        /// </summary>
        public void ComboBox_Source_init()
        {
            List<ComboboxItem> comboBoxItems = new List<ComboboxItem>();

            try
            {
                // Open the ODBC DSN key in the registry
                using (RegistryKey dsnKey = Registry.CurrentUser.OpenSubKey(@"Software\ODBC\ODBC.INI\ODBC Data Sources"))
                {
                    // A user without this registry key gets an empty combo and no error message.
                    if (dsnKey != null)
                    {
                        // Durchlaufen aller DSN-Namen
                        foreach (string dsnName in dsnKey.GetValueNames())
                        {
                            // Check if the DSN is a PostgreSQL ODBC connection
                            if (dsnKey.GetValue(dsnName, "").ToString().IndexOf("PostgreSQL Unicode") != -1)
                            {
                                // Open the key for the specific DSN
                                using (RegistryKey dsnSettingsKey = Registry.CurrentUser.OpenSubKey(@"Software\ODBC\ODBC.INI\" + dsnName))
                                {
                                    // The settings key is read from the same user hive; a DSN
                                    // listed without its own settings key is skipped.
                                    if (dsnSettingsKey != null)
                                    {
                                        // Überprüfen Sie, ob der Wert "Database" existiert und "syteria" enthält
                                        if (dsnSettingsKey.GetValue("Database", "").ToString().ToLower().Contains("syteria"))
                                        {
                                            // Hole die "Servername"-Einstellung
                                            string serverName = dsnSettingsKey.GetValue("Servername", "").ToString();
                                            // Create a new ComboboxItem with the DSN name as both the display text and value
                                            ComboboxItem item = new ComboboxItem();
                                            item.Text = "" + dsnName;
                                            item.Value = dsnName;

                                            // Add the ComboboxItem to the comboBoxItems list
                                            comboBoxItems.Add(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Sortieren der comboBoxItems-Liste basierend auf dem Value
                var sortedComboBoxItems = comboBoxItems.OrderBy(item => item.Value).ToList();

                // Clear the comboBox_Source and assign the sorted items
                comboBox_Source.Items.Clear();
                // Sorted by DSN name with the default string comparer; the display text and the
                // value hold the same name.
                comboBox_Source.Items.AddRange(sortedComboBoxItems.ToArray());

                // Case-insensitive comparison, so a DSN named with any casing of the default name
                // is preferred.
                int indexSyteria = sortedComboBoxItems.FindIndex(item => string.Equals(item.Value, "syteria", StringComparison.OrdinalIgnoreCase));

                // Setting SelectedIndex fires comboBox_Source_SelectedIndexChanged, which loads
                // the tree for that DSN. The assignment below then fixes s_odbc_name to the
                // lowercase default name.
                if (indexSyteria >= 0)
                {
                    // Wenn "Syteria" gefunden wird, den Index als SelectedIndex setzen
                    comboBox_Source.SelectedIndex = indexSyteria;
                    s_odbc_name = "syteria";
                }
                else if (sortedComboBoxItems.Any()) // Prüfen, ob die Liste nicht leer ist, um einen Fehler zu vermeiden
                {
                    // Wenn "Syteria" nicht gefunden wird, den Index des ersten Elements verwenden
                    comboBox_Source.SelectedIndex = 0;
                    // Without a "syteria" DSN, the first sorted entry becomes the source.
                    s_odbc_name = ((ComboboxItem)comboBox_Source.SelectedItem).Value;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Fehler beim Abrufen der ODBC-Datenquellen: " + ex.Message);
            }
        }


        /// <summary>
        /// Switches the data source. It resets the search box, status text, label list and
        /// select-all box, brings back the catalog tree if a search collapsed it, and loads the
        /// top-level topics of the new DSN. Series already in the grid are kept, each with its own
        /// DSN.
        /// </summary>
        private void comboBox_Source_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Holen Sie das ausgewählte Item aus der ComboBox
            ComboboxItem selectedItem = (ComboboxItem)comboBox_Source.SelectedItem;
            // SelectedItem is null after Items.Clear or when nothing is selected; nothing changes
            // in that case.
            if (selectedItem == null)
            {
                return;
            }

            // Den Text des ausgewählten Items holen
            string selectedText = selectedItem.Text;

            this.search_input.Text = "";
            this.statusPanel.Text = "";
            string odbc_name = selectedText;
            s_odbc_name = odbc_name;
            this.ClearSortInListView_label();
            this.listView_label.Items.Clear();
            // If the box was ticked, unticking runs selectAll_CheckedChanged. The list is already
            // empty at that point, so that handler only redraws the grid from the unchanged
            // parallel lists.
            this.selectAll.Checked = false;

            // A search with more than 20 hits sets the splitter to 0. Here it is put back to the
            // stored distance, or to 300 if none was stored.
            if ((this.s_search_results_up == true) && (this.splitContainer2.SplitterDistance == 0))
            {
                if (this.s_splitContainer2_SplitterDistance != 0)
                {
                    this.splitContainer2.SplitterDistance = this.s_splitContainer2_SplitterDistance;
                }
                else
                {
                    this.splitContainer2.SplitterDistance = 300;
                }
            }
            s_search_results_up = false;

            // An item with an empty name clears the tree and forgets the loaded source.
            if (odbc_name.Length == 0)
            {
                s_source = "";
                this.treeView_catalog.Nodes.Clear();
                return;
            }
            else if (odbc_name.Equals(s_source, StringComparison.OrdinalIgnoreCase))
            {
                // The same source as before, ignoring case: the tree stays and no query runs.
                return;
            }

            this.s_source = odbc_name;
            s_odbc_name = odbc_name;

            this.treeView_catalog.Nodes.Clear();

            WindowsFormsSYTERIAClient.AccessDal myAccessDal = new WindowsFormsSYTERIAClient.AccessDal();
            List<TreeNode> treeViewNodeList_firstLevel =
            new List<TreeNode>();
            // One query for the top level. An empty result leaves the status text empty instead of
            // reporting a connection.
            treeViewNodeList_firstLevel = myAccessDal.getTopicFromDB(this.s_odbc_name);
            if (treeViewNodeList_firstLevel.Count != 0)
            {
                statusPanel.Text = "Application connected to " + this.s_odbc_name + ".";
            }
            else
            {
                statusPanel.Text = "";
            }
            // Adding Bold to the current style always gives a bold font, so repeated source
            // changes leave the tree bold instead of toggling it.
            Font myFont = new Font(this.treeView_catalog.Font,
                                    this.treeView_catalog.Font.Style |
                                        System.Drawing.FontStyle.Bold);

            this.treeView_catalog.Font = myFont;

            // The nodes are added in the order returned. Their Name carries the id that
            // treeView_catalog_MouseClick uses to build paths.
            for (int treeViewNodeList_firstLevel_index = 0;
                treeViewNodeList_firstLevel_index < treeViewNodeList_firstLevel.Count;
                    treeViewNodeList_firstLevel_index++)
            {
                TreeNode tn = treeViewNodeList_firstLevel[
                                    treeViewNodeList_firstLevel_index];
                this.treeView_catalog.Nodes.Add(tn);
            }
        }

        /// <summary>
        /// Parameterless variant, used by CRefresh_Btn_Click. It differs from the event handler
        /// only in returning before any reset when the name is empty. Because CRefresh has already
        /// emptied s_source, the same-source check cannot stop the reload.
        /// </summary>
        private void comboBox_Source_SelectedIndexChanged()
        {

            // Holen Sie das ausgewählte Item aus der ComboBox
            ComboboxItem selectedItem = (ComboboxItem)comboBox_Source.SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            // Den Text des ausgewählten Items holen
            string selectedText = selectedItem.Text;

            this.search_input.Text = "";
            this.statusPanel.Text = "";
            string odbc_name = selectedText;
            if (odbc_name.Length == 0)
            {
                return;
            }
            else
            {
                s_odbc_name = odbc_name;
            }

            this.ClearSortInListView_label();
            this.listView_label.Items.Clear();
            this.selectAll.Checked = false;

            if ((this.s_search_results_up == true) && (this.splitContainer2.SplitterDistance == 0))
            {
                if (this.s_splitContainer2_SplitterDistance != 0)
                {
                    this.splitContainer2.SplitterDistance = this.s_splitContainer2_SplitterDistance;
                }
                else
                {
                    this.splitContainer2.SplitterDistance = 300;
                }
            }
            s_search_results_up = false;

            // Empty names have already returned above, so only the same-source branch below can
            // stop the reload here.
            if (odbc_name.Length == 0)
            {
                s_source = "";
                this.treeView_catalog.Nodes.Clear();
                return;
            }
            else if (odbc_name.Equals(s_source, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            this.treeView_catalog.Nodes.Clear();

            this.s_source = odbc_name;
            s_odbc_name = odbc_name;

            WindowsFormsSYTERIAClient.AccessDal myAccessDal = new WindowsFormsSYTERIAClient.AccessDal();
            List<TreeNode> treeViewNodeList_firstLevel =
            new List<TreeNode>();
            treeViewNodeList_firstLevel = myAccessDal.getTopicFromDB(this.s_odbc_name);
            if (treeViewNodeList_firstLevel.Count != 0)
            {
                statusPanel.Text = "Application connected to " + this.s_odbc_name + ".";
            }
            else
            {
                statusPanel.Text = "";
            }
            Font myFont = new Font(this.treeView_catalog.Font,
                                       this.treeView_catalog.Font.Style |
                                           System.Drawing.FontStyle.Bold);

            this.treeView_catalog.Font = myFont;

            for (int treeViewNodeList_firstLevel_index = 0;
                treeViewNodeList_firstLevel_index < treeViewNodeList_firstLevel.Count;
                    treeViewNodeList_firstLevel_index++)
            {
                TreeNode tn = treeViewNodeList_firstLevel[
                                    treeViewNodeList_firstLevel_index];
                this.treeView_catalog.Nodes.Add(tn);
            }
        }

        /// <summary>
        /// Fetches the child nodes for an id path such as "1,3,7", using the tree's current font
        /// for the new nodes.
        /// </summary>
        private List<TreeNode> treeView_catalog_GetTreeNextLevel(string p_idValuesStr)
        {
            String idValuesStr = p_idValuesStr.Trim();
            // Paths built for a top-level node start with a comma because the parent part is
            // empty: "" + "," + "12" gives ",12", which becomes "12" here.
            if (idValuesStr.StartsWith(","))
            {
                idValuesStr = idValuesStr.Substring(1);
            }
            // A blank path returns an empty list without a database call, so the caller adds no
            // children.
            if (idValuesStr.Length == 0)
            {
                return new List<TreeNode>();
            }

            // The wait cursor is shown only while the query runs; the caller adds the nodes
            // afterwards.
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            WindowsFormsSYTERIAClient.AccessDal myAccessDal = new WindowsFormsSYTERIAClient.AccessDal();
            Font treeView_catalog_font = this.treeView_catalog.Font;
            List<TreeNode> treeViewNodeList =
                new List<TreeNode>();
            treeViewNodeList =
                myAccessDal.getNextLevelFromDB(idValuesStr, s_odbc_name, treeView_catalog_font);
            this.Cursor = System.Windows.Forms.Cursors.Default;

            return treeViewNodeList;
        }

        /// <summary>
        /// Shows the series for one or more catalog paths in listView_label. Results are stored in
        /// s_idValuesStrList_list and s_showResultList_list_list under the list instance passed in,
        /// and reused when IndexOf finds that instance again.
        /// </summary>
        private void treeView_catalog_clickedShow(List<string> p_idValuesStrList)
        {
            if (p_idValuesStrList.Count == 0)
            {
                return;
            }

            // "tree" makes listView_label_show report "N time series." instead of the search
            // wording.
            string p_callfrom_str = "tree";
            List<List<string>> showResultList_list = new List<List<string>>();

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            int the_index = s_idValuesStrList_list.IndexOf(p_idValuesStrList);
            if (the_index != -1)
            {
                showResultList_list = s_showResultList_list_list[the_index];
            }

            // A stored non-empty result is shown without a query; a stored empty result falls
            // through and is queried again.
            if (showResultList_list.Count != 0)
            {
                listView_label_show(showResultList_list, p_callfrom_str);
                this.Cursor = System.Windows.Forms.Cursors.Default;
                return;
            }

            AccessDal myAccessDal_catalog = new AccessDal();
            // One query covers all paths. listView_label_show treats the first row of the result
            // as the column header.
            showResultList_list = myAccessDal_catalog.getShowTSFromDB(p_idValuesStrList, s_odbc_name);
            // Every fetch is appended, so both cache lists grow for the rest of the session; only
            // CRefresh_Btn_Click clears them.
            s_idValuesStrList_list.Add(p_idValuesStrList);
            s_showResultList_list_list.Add(showResultList_list);
            listView_label_show(showResultList_list, p_callfrom_str);

            this.Cursor = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Handles every click on a catalog node. It clears the label list, rebuilds the Selection
        /// tab for the node's full path, and then, depending on the node's children, shows series,
        /// loads the next level or does nothing. Child names "-1" and other negative numbers have
        /// special meaning: a "-1" child stands for the series of its parent path.
        /// </summary>
        private void treeView_catalog_MouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNode tn = e.Node;
            if (tn == null)
            {
                return;
            }

            // The label list is emptied first, so a click that leads to no series leaves the list
            // blank.
            ClearSortInListView_label();
            this.listView_label.Items.Clear();
            this.selectAll.Checked = false;

            this.statusPanel.Text = "";
            // Node Names hold the numeric ids; Text holds the caption the user sees.
            string idValuesStr = tn.Name;
            string father_idValuesStr = "";
            string idValuesStr_complete = "";
            TreeNode father_t;

            List<TreeNode> treeViewNodeList;
            father_t = tn;
            int level = 1;
            // Walks up to the root, prefixing each ancestor's Name. For node "7" under "3" under
            // top node "1", father_idValuesStr ends as "1,3" and level as 3. A top-level node has
            // level 1 and an empty father path.
            while (father_t.Parent != null)
            {
                if (father_idValuesStr.Length == 0)
                {
                    father_idValuesStr = father_t.Parent.Name;
                }
                else
                {
                    father_idValuesStr = father_t.Parent.Name + "," + father_idValuesStr;
                }

                father_t = father_t.Parent;
                level++;
            }
            // Full path of the clicked node, for example "1,3,7", or just "1" for a top-level
            // node.
            if (father_idValuesStr.Length == 0)
            {
                idValuesStr_complete = idValuesStr;
            }
            else
            {
                idValuesStr_complete = father_idValuesStr + "," + idValuesStr;
            }

            //Begin Selection
            Cursor = System.Windows.Forms.Cursors.WaitCursor;
            AccessDal myAccessDal_catalog = new AccessDal();
            // The selection query runs on every click, including a click on a node that is only
            // being re-clicked or collapsed.
            List<Object> treeNodeSelection_obj
                = myAccessDal_catalog.getSelectionFromDB(idValuesStr_complete, s_odbc_name);
            Cursor = System.Windows.Forms.Cursors.Default;

            List<string> dim_texts = new List<string>();
            List<string> dim_ids = new List<string>();
            List<List<string>> value_texts_list = new List<List<string>>();
            List<List<string>> value_ids_list = new List<List<string>>();

            // Expected shape: [0] dimension texts, [1] dimension ids, [2] value texts per
            // dimension, [3] value ids per dimension. Any other count ends the click with the list
            // already cleared and the previous selection tree unchanged.
            if (treeNodeSelection_obj.Count == 4)
            {
                dim_texts = (List<string>)treeNodeSelection_obj[0];
                dim_ids = (List<string>)treeNodeSelection_obj[1];
                value_texts_list = (List<List<string>>)treeNodeSelection_obj[2];
                value_ids_list = (List<List<string>>)treeNodeSelection_obj[3];
            }
            else
            {
                return;
            }

            // Brings the Selection tab to the front, even when the tree turns out to be unchanged.
            this.tabControl1.SelectedIndex = 1;
            // The selection counts as the same only when all of these hold: the number of
            // dimensions matches; each dimension's value texts match in count and order; and each
            // dimension's value ids match in count with none missing from the new ids. Only then
            // is the Selection tree left untouched.
            bool same = false;
            if (s_dim_id_list.Count == dim_ids.Count)
            {
                bool same_dims = true;
                for (int dim_ids_index = 0; dim_ids_index < value_texts_list.Count; dim_ids_index++)
                {
                    List<string> value_texts = value_texts_list[dim_ids_index];
                    List<string> s_value_texts = s_value_text_list_list[dim_ids_index];

                    bool same_dim = true;
                    if (value_texts.Count == s_value_texts.Count)
                    {
                        for (int value_texts_index = 0;
                        value_texts_index < value_texts.Count; value_texts_index++)
                        {
                            if (!value_texts[value_texts_index].Equals(
                                    s_value_texts[value_texts_index]))
                            {
                                same_dim = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        same_dim = false;
                    }

                    if (!same_dim)
                    {
                        same_dims = false;
                        break;
                    }
                }

                if (same_dims)
                {
                    if (s_value_id_list_list.Count == value_ids_list.Count)
                    {
                        bool same_value = true;
                        for (int i = 0; i < s_value_id_list_list.Count; i++)
                        {
                            if (s_value_id_list_list[i].Count != value_ids_list[i].Count)
                            {
                                same_value = false;
                                break;
                            }
                            // Except yields the old ids that are absent from the new list. With
                            // equal counts, an empty result means the same ids, possibly
                            // reordered: {"4","9"} against {"9","4"} gives no difference.
                            List<string> resultList = s_value_id_list_list[i]
                                                .Except(value_ids_list[i])
                                                    .ToList();

                            if (resultList.Count != 0)
                            {
                                same_value = false;
                                break;
                            }
                        }

                        if (same_value)
                        {
                            same = true;
                        }
                    }
                }
            }

            //Delete content on old selection ...
            if (!same)
            {
                // Any change discards the old tree. If the new selection has no dimensions, the
                // tab stays empty.
                this.treeView_selection.Nodes.Clear();
            }

            //... and rebuild selection.
            if (!same && dim_ids.Count != 0)
            {
                TreeNode rootNode;                //Root

                // The tree has one root "selection", one child per dimension and one grandchild
                // per value. Node Names hold the ids and Text holds the captions.
                rootNode = new TreeNode("0");
                rootNode.Name = "0";

                rootNode.Text = "selection";

                // The whole tree font becomes bold. Value nodes get a regular NodeFont below, so
                // only the root and dimension nodes appear bold.
                Font rootNodeFont = new Font(this.treeView_selection.Font,
                    this.treeView_selection.Font.Style |
                    System.Drawing.FontStyle.Bold);
                this.treeView_selection.Font = rootNodeFont;

                for (int i = 0; i < dim_ids.Count; i++)
                {
                    string dim_id = dim_ids[i];
                    string dim_text = dim_texts[i];
                    TreeNode dimTreeNode = new TreeNode(dim_id);
                    dimTreeNode.Name = dim_id;
                    dimTreeNode.Text = dim_text;

                    List<string> value_ids = value_ids_list[i];
                    List<string> value_texts = value_texts_list[i];

                    for (int j = 0; j < value_ids.Count; j++)
                    {
                        TreeNode valueTreeNode = new TreeNode(value_ids[j]);

                        Font valueTreeNodeFont = new Font(this.treeView_selection.Font,
                        FontStyle.Regular);

                        valueTreeNode.NodeFont = valueTreeNodeFont;
                        valueTreeNode.Name = value_ids[j];
                        valueTreeNode.Text = value_texts[j];
                        dimTreeNode.Nodes.Add(valueTreeNode);
                    }

                    rootNode
                        .Nodes.Add(dimTreeNode);
                }
                this.treeView_selection.Nodes.Add(rootNode);
                this.treeView_selection.ExpandAll();
            }

            // The new selection becomes the reference for the next comparison, whether or not the
            // tree was rebuilt.
            s_dim_text_list = dim_texts;
            s_dim_id_list = dim_ids;
            s_value_text_list_list = value_texts_list;
            s_value_id_list_list = value_ids_list;
            //End Selection

            //Timeseries
            if (idValuesStr.Equals("-1"))
            {
                // A node named "-1" shows the series of its parent path: clicking "-1" under "1,3"
                // requests "1,3,-1".
                List<string> idValuesStrList = new List<string>();
                idValuesStrList.Add(father_idValuesStr + "," + idValuesStr);
                treeView_catalog_clickedShow(idValuesStrList);
                return;
            }

            // The children are already loaded. Only an expanded node shows series here; a
            // collapsed node just gets its selection refreshed.
            if (tn.Nodes.Count != 0)
            {
                if (tn.IsExpanded)
                {
                    // Expand has no effect on a node that is already expanded.
                    tn.Expand();
                    // Child names must parse as integers; Convert.ToInt32 throws on any other
                    // text.
                    int lastNodeNum = Convert.ToInt32(tn.LastNode.Name);
                    // A first child "-1" together with a negative last child means the node holds
                    // series directly: path "1,3,7" then requests "1,3,7,-1".
                    if (tn.FirstNode.Name.Equals("-1") && lastNodeNum < 0)
                    {
                        List<string> idValuesStrList = new List<string>();
                        idValuesStrList.Add(father_idValuesStr + "," + idValuesStr + ",-1");
                        treeView_catalog_clickedShow(idValuesStrList);
                        return;
                    }
                    else if ((!tn.FirstNode.Name.Equals("-1")) && level > 2)
                    {
                        // Below the second level with ordinary children, one path is built per
                        // child with a non-negative id. Children 20, 21 and -5 under "1,3,7" give
                        // "1,3,7,20" and "1,3,7,21", and both are shown in one list.
                        List<string> idValuesStrList = new List<string>();

                        TreeNode t = tn.FirstNode;
                        while (t != null)
                        {
                            if (Convert.ToInt32(t.Name) < 0)
                            {
                                t = t.NextNode;
                                continue;
                            }

                            string str = (father_idValuesStr + "," + idValuesStr + "," + t.Name);
                            idValuesStrList.Add(str);
                            t = t.NextNode;
                        }

                        if (idValuesStrList.Count != 0)
                        {
                            treeView_catalog_clickedShow(idValuesStrList);
                        }
                    }
                }
            }
            else
            {
                // First click on a node without children: its children are loaded now. For a
                // top-level node the path starts with a comma, which
                // treeView_catalog_GetTreeNextLevel strips.
                treeViewNodeList
                        = treeView_catalog_GetTreeNextLevel(father_idValuesStr + "," + idValuesStr);
                if (treeViewNodeList.Count != 0)
                {
                    int treeViewNodeList_count = treeViewNodeList.Count;
                    // A small child set of at most four nodes, starting with "-1" and ending in a
                    // negative id, is shown at once, so such a node lists its series on the first
                    // click as well.
                    if (treeViewNodeList_count <= 4)
                    {
                        int deeper_idValuesStr
                                = Convert.ToInt32(
                                    treeViewNodeList[treeViewNodeList_count - 1].Name);

                        if (treeViewNodeList[0].Name.Equals("-1") && deeper_idValuesStr < 0)
                        {
                            string str = (father_idValuesStr + "," + idValuesStr + ",-1");
                            List<string> idValuesStrList = new List<string>();
                            idValuesStrList.Add(str);
                            treeView_catalog_clickedShow(idValuesStrList);
                        }
                    }
                    int n = 0;
                    for (int i = 0; i < treeViewNodeList.Count; i++)
                    {
                        // The returned nodes become children of the clicked node, which is then
                        // expanded; the next click on it takes the branch above.
                        tn.Nodes.Add(treeViewNodeList[i]);
                        if (Convert.ToInt32(treeViewNodeList[i].Name) >= 0)
                        {
                            n++;
                        }
                    }
                    tn.Expand();
                }
            }
        }

        /// <summary>
        /// Keeps the four parallel grid lists in step with the list's check boxes. Checking appends
        /// a series to the end of the lists, or moves it there, with flag "v"; data is fetched only
        /// when neither the grid lists nor the session cache hold it. Unchecking only sets the flag
        /// to "d". The grid is redrawn unless a bulk operation has set
        /// s_cache_current_select_all_clicked.
        /// </summary>
        private void listView_label_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e == null)
            {
                return;
            }


            // A re-sort can raise ItemChecked for existing items; returning here keeps sorting
            // from changing the grid.
            if (this.sort_in_progress)
            {
                return;
            }

            if (e.Item.Checked)
            {
                List<string> dataBlockList_one = new List<string>();
                List<List<string>> dataBlockList_two = new List<List<string>>();
                List<List<List<string>>> labelValue_dataBlockList_list = new List<List<List<string>>>();

                int index = e.Item.Index;
                string label = this.listView_label.Items[index].Name;
                // Sub-item 9 is the ODBC column and sub-item 2 the frequency column, in the fixed
                // order that listView_label_show creates. Changing that order breaks these
                // indexes.
                string odbc_name = this.listView_label.Items[index].SubItems[9].Text; //ODBC
                string periodType_str = this.listView_label.Items[index].SubItems[2].Text;
                // A series is added only with a label, a period type and a DSN; otherwise an error
                // box appears and nothing changes.
                if (label == null || label.Length == 0 || periodType_str == null
                    || periodType_str.Length == 0 || odbc_name == null || odbc_name.Length == 0)
                {
                    System.Windows.Forms.MessageBox.Show("Timeserie meta data error:\n\n",
                                    "SYTERIA Excel Client Info.",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                int syteria_Data_Index = getIndexOfMultiList(s_dataGridLabelList, label,
                                                            s_dataGridLabelODBCList, odbc_name);
                // The series is already in the grid lists, shown or flagged "d". The entry is
                // re-appended with "v" and its old slot removed. Appending first keeps
                // syteria_Data_Index valid, because it lies before the new last slot. For example,
                // lists [A,B,C] with B re-checked become [A,C,B].
                if (syteria_Data_Index != -1)
                {
                    dataBlockList_two = s_dataGridDataBlockList_list_list[syteria_Data_Index];
                    s_dataGridLabelList.Add(label);
                    s_dataGridLabelValidList.Add("v");
                    s_dataGridLabelODBCList.Add(odbc_name);
                    s_dataGridDataBlockList_list_list.Add(dataBlockList_two);
                    s_dataGridLabelList.RemoveAt(syteria_Data_Index);
                    s_dataGridLabelValidList.RemoveAt(syteria_Data_Index);
                    s_dataGridLabelODBCList.RemoveAt(syteria_Data_Index);
                    s_dataGridDataBlockList_list_list.RemoveAt(syteria_Data_Index);
                }
                else
                {
                    // The series is not in the grid: a block from the session cache is reused, or
                    // the database is queried, which also caches the result.
                    int syteria_cache_Data_Index = getIndexOfMultiList(s_cache_dataGridLabelList, label,
                                                            s_cache_dataGridLabelODBCList, odbc_name);
                    if (syteria_cache_Data_Index != -1)
                    {
                        dataBlockList_two = s_cache_dataGridDataBlockList_list_list[syteria_cache_Data_Index];
                    }
                    else
                    {
                        // getDataFromDB queries with s_odbc_name, not with the item's sub-item 9.
                        // The two are the same for items listed under the current source.
                        dataBlockList_two = getDataFromDB(label, periodType_str);
                    }
                    s_dataGridLabelList.Add(label);
                    s_dataGridLabelValidList.Add("v");
                    s_dataGridLabelODBCList.Add(odbc_name);
                    s_dataGridDataBlockList_list_list.Add(dataBlockList_two);
                }

                labelValue_dataBlockList_list.Add(dataBlockList_two);

                if (s_dataGridLabelList.Count == 0)
                {
                    return;
                }

                // During bulk checking only the lists are updated; the caller redraws once
                // afterwards.
                if (!s_cache_current_select_all_clicked)
                {
                    dataGridView1_show(s_dataGridLabelList,
                                        s_dataGridLabelValidList,
                                        s_dataGridLabelODBCList,
                                        s_dataGridDataBlockList_list_list);
                }

                // A full garbage collection runs after each check; data blocks can be large.
                System.GC.Collect();
            }
            else if (!e.Item.Checked)
            {
                //Write back label in index
                string label = e.Item.Name;
                // Unchecking looks the label up under the current s_odbc_name, so the entry is
                // found when it was added from the source now selected.
                if (label == null || label.Length == 0)
                {
                    return;
                }

                int syteria_Data_Index = getIndexOfMultiList(s_dataGridLabelList, label,
                                                            s_dataGridLabelODBCList, s_odbc_name);
                if (syteria_Data_Index != -1)
                {
                    // The entry and its data stay; only the flag hides the column, so checking the
                    // item again reuses the block.
                    this.s_dataGridLabelValidList[syteria_Data_Index] = "d";
                    if (!s_cache_current_select_all_clicked)
                    {
                        dataGridView1_show(s_dataGridLabelList,
                                    s_dataGridLabelValidList,
                                    s_dataGridLabelODBCList,
                                    s_dataGridDataBlockList_list_list);
                    }
                }
            }
        }

        /// <summary>
        /// Offers the data-export choices below the button;
        /// data_contextMenuStrip_writeToExcel_ItemClicked does the work.
        /// </summary>
        public void DatatoExcel_Click(object sender, System.EventArgs e)
        {
            Button b = (Button)sender;
            int numColumn = dataGridView1.ColumnCount;
            int numRow = dataGridView1.RowCount;
            // An empty grid means there is nothing to export, so the menu is not shown.
            if (numColumn == 0 || numRow == 0)
            {
                System.Windows.Forms.MessageBox.Show("No data selected!\n\n", "SYTERIA-Client Info.", System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            data_contextMenuStrip_writeToExcel.Show(b, new Point(0, b.Height));
        }

        /// <summary>
        /// Same guard as DatatoExcel_Click; the metadata is queried only after a menu choice.
        /// </summary>
        public void MetatoExcel_Click(object sender, System.EventArgs e)
        {
            Button b = (Button)sender;

            int numColumn = dataGridView1.ColumnCount;
            int numRow = dataGridView1.RowCount;
            if (numColumn == 0 || numRow == 0)
            {
                System.Windows.Forms.MessageBox.Show("No data selected!\n\n",
                                    "SYTERIA-Client Info.",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }
            meta_contextMenuStrip_writeToExcel.Show(b, new Point(0, b.Height));
        }

        /// <summary>
        /// Same guard; the pivot handler queries pivot rows for every series column of
        /// s_dispList_excel.
        /// </summary>
        public void DatatoPivot_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            int numColumn = dataGridView1.ColumnCount;
            int numRow = dataGridView1.RowCount;
            if (numColumn == 0 || numRow == 0)
            {
                System.Windows.Forms.MessageBox.Show("No data selected!\n\n",
                                    "SYTERIA-Client Info.",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            pivot_contextMenuStrip_writeToExcel.Show(b, new Point(0, b.Height));
        }

        /// <summary>
        /// Reads a string value under HKEY_LOCAL_MACHINE. A missing key, or any exception such as a
        /// non-string value, gives ""; a missing value gives null.
        /// </summary>
        public string HKLM_GetString(string path, string key)
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
                if (rk == null) return "";
                return (string)rk.GetValue(key);
            }
            catch { return ""; }
        }

        /// <summary>
        /// Writes a pivot export into a new Excel instance. p_dispList is row 0 (the pivot header),
        /// then the data rows, then the three trailer rows added by the pivot handler (empty, time
        /// stamp, empty). The table goes to B1 onward, the time stamp to column A and the add-in
        /// button over A1. Without the predefined macro, a VBA module is generated that holds the
        /// series labels and the first and last period.
        /// </summary>
        public void writeToPivot(List<List<string>> p_dispList,
                                 object sender,
                                 System.EventArgs e)
        {
            Microsoft.Office.Interop.Excel.Application xlApp = null;
            Microsoft.Office.Interop.Excel.Workbook oWB = null;
            Microsoft.Office.Interop.Excel.Worksheet oSheet;

            try
            {
                // Always a new Excel process, unlike writeToExcel, which can reuse an open
                // workbook.
                xlApp = new Microsoft.Office.Interop.Excel.Application();
                oWB = xlApp.Workbooks.Add(Missing.Value);
                // Screen updating stays off during the cell writes and is switched on again at the
                // end of the try block.
                xlApp.ScreenUpdating = false;
                // Ends the export when the workbook or VBA access is missing; the finally block
                // still releases the COM objects.
                if (!prepareWorkbook(xlApp, oWB))
                {
                    return;
                }

                //add data to cells
                oSheet = (Excel.Worksheet)oWB.ActiveSheet;
                Excel.Range xlRange = xlApp.ActiveCell;
                int rowNumber = 1;
                int columnNumber = 1;

                Object locker = new Object();
                List<string> dataHeaderStr_list = new List<string>();
                int data_p_dispList_Count = p_dispList.Count;
                int columnCount = 0;
                String labels_str = "";
                List<string> tags_all_list = new List<string>();
                string periodFromStr = "";
                string periodToStr = "";

                if (p_dispList.Count > 0)
                {
                    dataHeaderStr_list = p_dispList[0];

                    int macrobondColumnNumber = -1;
                    string macrobondTs = "";
                    // Position of the series column in the header, found ignoring case.
                    macrobondColumnNumber = dataHeaderStr_list
                       .FindIndex(x => x.Equals("macrobondtimeseries", StringComparison.OrdinalIgnoreCase));

                    if (macrobondColumnNumber != -1)
                    {
                        // Collects series labels, skipping any label equal to the one just seen.
                        // The pivot handler adds rows grouped per series, so A,A,B,B gives A,B; a
                        // label that comes back later would be collected again.
                        for (int i = 1; i < p_dispList.Count; i++)
                        {
                            dataHeaderStr_list = p_dispList[i];
                            if (dataHeaderStr_list.Count > macrobondColumnNumber)
                            {
                                string macrobondTs_new = dataHeaderStr_list[macrobondColumnNumber];
                                if (!macrobondTs_new.Equals(macrobondTs))
                                {
                                    tags_all_list.Add(macrobondTs_new);
                                    if (labels_str.Length == 0)
                                    {
                                        labels_str = macrobondTs_new;
                                    }
                                    else
                                    {
                                        labels_str = labels_str + "," + macrobondTs_new;
                                    }
                                    macrobondTs = macrobondTs_new;
                                }
                            }
                        }
                    }
                    // Period bounds need more than the header and the three trailer rows, that is,
                    // at least one data row. The year comes from column 0, the month from column 2
                    // and the day from the "Tag" column, or "01" without it: year 2019 and month
                    // 04 give "2019-04-01".
                    if (p_dispList.Count > 4)
                    {
                        string year = p_dispList[1][0];
                        string month = p_dispList[1][2];
                        string tag = "01";
                        dataHeaderStr_list = p_dispList[0];
                        int tagColumnNumber = dataHeaderStr_list.IndexOf("Tag");

                        if (tagColumnNumber != -1)
                        {
                            tag = p_dispList[1][tagColumnNumber];
                        }
                        periodFromStr = year + "-" + month + "-" + tag;

                        // Count − 4 is the last data row, just before the three trailer rows. Year
                        // and month are replaced only when that row has more than four cells;
                        // otherwise the first row's year and month stay.
                        if (p_dispList[p_dispList.Count - 4].Count > 4)
                        {
                            year = p_dispList[p_dispList.Count - 4][0];
                            month = p_dispList[p_dispList.Count - 4][2];
                        }

                        if (tagColumnNumber != -1)
                        {
                            tag = p_dispList[p_dispList.Count - 4][tagColumnNumber];
                        }
                        periodToStr = year + "-" + month + "-" + tag;
                    }
                }
                lock (locker)
                {
                    if (p_dispList.Count > 0)
                    {
                        {
                            //Find Max Column
                            foreach (List<string> valuesList in p_dispList)
                            {
                                if (columnCount < valuesList.Count)
                                {
                                    columnCount = valuesList.Count;
                                }
                            }

                            // Cap on the rows of the cell array. Below the cap the array has one
                            // row fewer than p_dispList, which still covers the header, the data
                            // rows and the first trailer row.
                            int maxNumberOfTimeSeries = 5000000;

                            object[,] dispList_array;
                            if (data_p_dispList_Count < maxNumberOfTimeSeries)
                            {
                                // Rows: p_dispList.Count − 1. Columns: the widest row plus one.
                                // With 10 rows of at most 6 cells, the array is 9 by 7.
                                dispList_array
                                               = new object[
                                         data_p_dispList_Count - 1, columnCount + 1];
                            }
                            else
                            {
                                dispList_array
                                                = new object[
                                         maxNumberOfTimeSeries, columnCount + 1];
                            }

                            // Receives cells from the last two rows only: the time-stamp row
                            // contributes its single cell and the final empty row none.
                            object[,] tagList_array = new object[3, 1];

                            int tagList_array_count = 0;

                            int start_rowNumberHeader = 1;
                            int start_columnNumberHeader = 2;
                            bool valueWithPoint = false;

                            // The pivot handler has already moved the bar to 50 while querying;
                            // this loop covers 50 to 100.
                            progressBar.Value = 50;
                            // Step per row: with 200 rows each row adds 0.25, so the bar reaches
                            // 100 on the last row.
                            float progressPart2 = 50 / (float)p_dispList.Count;
                            float progressPart1 = 50;
                            int progress = 50;

                            for (int i = 0; i < p_dispList.Count; i++)
                            {
                                dataHeaderStr_list = p_dispList[i];
                                for (int j = 0; j < dataHeaderStr_list.Count; j++)
                                {
                                    String str = dataHeaderStr_list[j];
                                    // In column 3 of the data rows, a decimal comma becomes a
                                    // point: "1,5" becomes "1.5".
                                    if ((i > 0) && (j == 3))
                                    {
                                        str = str.Replace(',', '.');
                                    }
                                    // Right-aligns the column A cell on every row of the table,
                                    // where the time stamp and the button sit; the data itself
                                    // starts in column B.
                                    if (j == 0)
                                    {
                                        oSheet.Cells[rowNumber + i, columnNumber + j].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                                    }
                                    // The last two rows (time stamp and empty row) go to column A
                                    // instead of the data block.
                                    if (i >= (p_dispList.Count - 2))
                                    {
                                        tagList_array[tagList_array_count, 0] = str;
                                        tagList_array_count++;
                                    }
                                    else
                                    {
                                        // Any non-empty cell in the data part triggers the second
                                        // write of the block below.
                                        if (str.Length != 0)
                                        {
                                            valueWithPoint = true;
                                        }
                                        // start_rowNumberHeader is 1, so row i of p_dispList lands
                                        // in array row i.
                                        dispList_array[i - (start_rowNumberHeader - 1), j]
                                            = str;
                                    }
                                }
                                progressPart1 += progressPart2;
                                progress = (int)progressPart1;
                                if (progress <= 100)
                                {
                                    progressBar.Value = progress;
                                }
                                // Repaints the percentage after every row, which also pumps window
                                // messages through DoEvents.
                                progressBar_Click(sender, e);
                            }

                            //The problem: array has more dimension than string (Size of array is larger than the size of the string)
                            //So we need the resulted string

                            int rowsInArr = dispList_array.GetLength(0);
                            // A single COM call writes the whole array from B1, sized to the
                            // array; cells never filled stay empty.
                            int colsInArr = dispList_array.GetLength(1);

                            ((Excel.Range)oSheet.Cells[start_rowNumberHeader,
                                    start_columnNumberHeader])
                                .Resize[rowsInArr, colsInArr]
                                .Value[Excel.XlRangeValueDataType.xlRangeValueDefault] = dispList_array;

                            progressBar.Value = 100;
                            progressBar_Click(sender, e);
                            xlApp.Visible = true;

                            //If there is any logical value
                            if (valueWithPoint)
                            {
                                // Writes the same array again, from B1 to row Count − 1, column
                                // columnCount + 1.
                                Excel.Range c1 = (Excel.Range)oSheet.Cells[start_rowNumberHeader, start_columnNumberHeader];
                                Excel.Range c2 = (Excel.Range)oSheet.Cells[(data_p_dispList_Count - 1), columnCount + 1];

                                oSheet.Range[c1, c2].Value = dispList_array;
                            }

                            // Three cells of column A, starting at row Count − 1. With 10 rows
                            // (header, six data rows, three trailer rows), header and data fill
                            // rows 1 to 7, row 8 is the empty trailer row, and the time stamp
                            // lands in A9.
                            Excel.Range c_1 = (Excel.Range)oSheet.Cells[data_p_dispList_Count - 1, 1];
                            Excel.Range c_2 = (Excel.Range)oSheet.Cells[data_p_dispList_Count + 1, 1];
                            oSheet.Range[c_1, c_2].Value = tagList_array;

                            // The button covers A1, so column A and row 1 are enlarged for its
                            // two-line caption.
                            Excel.Range c3 = oSheet.Range["A1:A1", Type.Missing];
                            oSheet.Columns[1, Type.Missing].ColumnWidth = 14;
                            oSheet.Rows[1, Type.Missing].RowHeight = 32;

                            int randomNumber;
                            Excel.Button tmpButton = addButton(xlApp, oSheet, c3, out randomNumber);

                            //The maximum timeseries that can be send
                            if (tags_all_list.Count > 1000)
                            {
                                // More than 1000 labels are cut down to the first label alone:
                                // 1500 labels leave one label in the generated macro.
                                tags_all_list.RemoveRange(1, tags_all_list.Count - 1);
                            }
                            // A VBA Sub is generated only without the predefined macro. Its name
                            // must match the OnAction that addButton set with the same random
                            // number.
                            if (s_predefinedmacro == 0)
                            {
                                buttonMacro(tmpButton.Name,
                                                tags_all_list,
                                                periodFromStr,
                                                periodToStr,
                                                rowNumber,
                                                columnNumber,
                                                randomNumber,
                                                "pivot",
                                                s_odbc_name,
                                                xlApp,
                                                oWB,
                                                oSheet);
                            }
                        }
                    }
                }

                // Hands the instance over to the user. The finally block then releases this code's
                // COM references without closing Excel.
                xlApp.ScreenUpdating = true;
                xlApp.Visible = true;
                xlApp.UserControl = true;

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message + " Line: " + ex.Source,
                                    "SYTERIA-Client Info.",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                releaseExcel(xlApp, oWB);
            }
        }

        /// <summary>
        /// Writes a data or metadata export to Excel and adds a button that calls the Excel add-in.
        /// p_distList is the table plus the three-row trailer (empty row, time-stamp row, empty row)
        /// that both callers append. "Write to new workbook" starts a new Excel. "Write to current
        /// cursor-position" targets the active cell, and "Write to new sheet" cell A1 of a new sheet, in
        /// the open workbook (MyDialog picks one of several), which is activated, or in a new Excel
        /// when none runs. As in writeToPivot, the button goes over the target cell and the
        /// table one column right of it, from its row.
        /// </summary>
        public void writeToExcel(List<List<string>> p_distList,
                                 string exportType,
                                 string choice,
                                 string odbcName,
                                 object sender,
                                 System.EventArgs e)
        {
            Microsoft.Office.Interop.Excel.Application xlApp = null;
            Microsoft.Office.Interop.Excel.Workbook oWB = null;
            Microsoft.Office.Interop.Excel.Worksheet oSheet;
            Excel.Range xlRange = null;

            try
            {
                // Any choice other than a new workbook first looks for an open workbook to write
                // into.
                if (!choice.Equals("Write to new workbook"))
                {
                    // Each enumerated object is cast to Excel.Workbook below, so every entry has
                    // to be a workbook.
                    List<object> excelInstances = MSExcelWorkbookRunningInstances.Enum().ToList();
                    int chosenInstance = 0;
                    // With several open workbooks, the user picks one by its full name. Cancelling
                    // the dialog ends the export; the finally block then finds no workbook or
                    // application to release.
                    if (excelInstances.Count > 1)
                    {
                        List<string> excelCapList = new List<string>();
                        foreach (Excel.Workbook runningWorkbook in excelInstances)
                        {
                            excelCapList.Add(runningWorkbook.FullName);
                        }
                        MyDialog myDialog = new MyDialog(excelCapList);
                        if (myDialog.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }
                        // Index of the chosen radio button, in the same order as excelCapList.
                        chosenInstance = myDialog.Radio;
                    }
                    if (excelInstances.Count != 0)
                    {
                        oWB = (Excel.Workbook)excelInstances[chosenInstance];
                        // Activating the chosen workbook makes its active sheet and active cell
                        // the ones used below.
                        oWB.Activate();
                        xlApp = oWB.Application;
                        if (choice.Equals("Write to new sheet"))
                        {
                            // Worksheets.Add with no arguments inserts the sheet before the active
                            // one and makes it active. oWB.ActiveSheet below is therefore the new
                            // sheet, and the table starts at its A1.
                            oWB.Worksheets.Add(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                        }
                        else
                        {
                            // "Write to current cursor-position" writes relative to the active
                            // cell of the chosen workbook.
                            xlRange = xlApp.ActiveCell;
                        }
                    }
                }

                // No running Excel, or a new workbook asked for: a new Excel with a new workbook.
                if (xlApp == null)
                {
                    xlApp = new Microsoft.Office.Interop.Excel.Application();
                    oWB = xlApp.Workbooks.Add(Missing.Value);
                }
                // From here on, a chosen workbook and a new one are handled the same way.
                xlApp.ScreenUpdating = false;
                if (!prepareWorkbook(xlApp, oWB))
                {
                    return;
                }

                oSheet = (Excel.Worksheet)oWB.ActiveSheet;
                // A new sheet or a new workbook has no target cell yet, so A1 is used.
                if (xlRange == null)
                {
                    xlRange = (Excel.Range)oSheet.Cells[1, 1];
                }
                int rowNumber = xlRange.Row;
                int columnNumber = xlRange.Column;

                // Starts at 1, so the array has at least one column even if every row is empty.
                int columnCount = 1;
                foreach (List<string> valuesList in p_distList)
                {
                    if (columnCount < valuesList.Count)
                    {
                        columnCount = valuesList.Count;
                    }
                }
                // Rows shorter than the widest one leave null cells, which Excel writes as empty
                // cells.
                object[,] dispList_array = new object[p_distList.Count, columnCount];
                for (int i = 0; i < p_distList.Count; i++)
                {
                    for (int j = 0; j < p_distList[i].Count; j++)
                    {
                        dispList_array[i, j] = p_distList[i][j];
                    }
                }
                ((Excel.Range)oSheet.Cells[rowNumber, columnNumber + 1])
                    .Resize[p_distList.Count, columnCount]
                    .Value[Excel.XlRangeValueDataType.xlRangeValueDefault] = dispList_array;

                // The target column and row are enlarged so that the button placed over the target
                // cell can show its two-line caption.
                oSheet.Columns[columnNumber, Type.Missing].ColumnWidth = 14;
                oSheet.Rows[rowNumber, Type.Missing].RowHeight = 32;
                int randomNumber;
                // The button sits over the target cell: with the cursor on C5, the button covers
                // C5 and the table fills from D5 onward.
                Excel.Button tmpButton = addButton(xlApp, oSheet, xlRange, out randomNumber);

                // The labels are the series names of the table's first row. A data export is
                // bounded by its first and last date, the last data row standing before the
                // three-row trailer; a metadata export has no period.
                List<string> labels_list = new List<string>();
                // Header cells after the first one: ["Period","A","B"] gives labels A and B. For a
                // data export these are the series headers after the prefix handling in the data
                // handler; for a metadata export they are the first row of the transposed
                // metadata.
                if (p_distList.Count > 0 && p_distList[0].Count > 1)
                {
                    labels_list = p_distList[0].GetRange(1, p_distList[0].Count - 1);
                }
                string periodFromStr = "";
                string periodToStr = "";
                if (exportType.Equals("data") && p_distList.Count > 4)
                {
                    periodFromStr = p_distList[1][0];
                    periodToStr = p_distList[p_distList.Count - 4][0];
                }
                // The generated macro receives the labels, period, button position, export type
                // and DSN as fixed strings. With the predefined macro, the add-in's own macro
                // reads everything from the sheet instead.
                if (s_predefinedmacro == 0)
                {
                    buttonMacro(tmpButton.Name,
                                    labels_list,
                                    periodFromStr,
                                    periodToStr,
                                    rowNumber,
                                    columnNumber,
                                    randomNumber,
                                    exportType,
                                    odbcName,
                                    xlApp,
                                    oWB,
                                    oSheet);
                }

                xlApp.ScreenUpdating = true;
                xlApp.Visible = true;
                xlApp.UserControl = true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message + " Line: " + ex.Source,
                                    "SYTERIA-Client Info.",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on every path, including the early returns after the workbook dialog or
                // prepareWorkbook.
                releaseExcel(xlApp, oWB);
            }
        }

        /// <summary>
        /// Releases this method's COM wrappers for the workbook and the application. It then forces
        /// a garbage collection and waits for finalizers, so wrappers for sheets, ranges and
        /// buttons created along the way are released as well. Excel itself stays open for the
        /// user.
        /// </summary>
        private void releaseExcel(Microsoft.Office.Interop.Excel.Application xlApp,
                                  Microsoft.Office.Interop.Excel.Workbook oWB)
        {
            // Either argument can be null when the export stopped early.
            if (oWB != null && Marshal.IsComObject(oWB))
            {
                Marshal.ReleaseComObject(oWB);
            }

            if (xlApp != null && Marshal.IsComObject(xlApp))
            {
                Marshal.ReleaseComObject(xlApp);
            }

            // Force garbage collector cleaning
            GC.Collect();
            // Calls garbage collector and waits it to do its job
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Checks that the workbook exists and that Excel trusts access to its VBA project, telling
        /// the user otherwise, and with the predefined macro reloads syteria_macro.xlam. Returns false
        /// when the export has to stop.
        /// </summary>
        private bool prepareWorkbook(Microsoft.Office.Interop.Excel.Application xlApp,
                                     Microsoft.Office.Interop.Excel.Workbook oWB)
        {
            // oWB is null only when no workbook could be obtained; the user is told and the export
            // stops.
            if (oWB == null)
            {
                System.Windows.Forms.MessageBox.Show("Error: To get Excel workbook. Please enable Excel-Macro.",
                                                    "SYTERIA-Client Info.",
                                                    System.Windows.Forms.MessageBoxButtons.OK,
                                                    System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            //Test whether trust to VBA is enabled
            try
            {
                // Reading VBProject throws when Excel does not trust access to the VBA project
                // object model; the value itself is not used.
                object vbProject = oWB.VBProject;
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Excel-Macros have been disabled. Please enable and export again.");
                return false;
            }

            // Only the predefined-macro mode depends on the add-in being installed in this Excel
            // session.
            if (s_predefinedmacro == 1)
            {
                //Find AddIn syteria_macro
                foreach (Excel.AddIn oAddin in xlApp.AddIns)
                {
                    // Switching Installed off and on again makes Excel reload syteria_macro.xlam,
                    // so the predefined click macro is loaded in this Excel session.
                    if (oAddin.Name.Equals("syteria_macro.xlam", StringComparison.CurrentCultureIgnoreCase))
                    {
                        oAddin.Installed = false;
                        oAddin.Installed = true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Puts the refresh button over the cell c3, with its name, caption, font and OnAction.
        /// randomNumber is the suffix of the button name (predefined macro) or of the macro that
        /// OnAction names, which buttonMacro generates with the same number.
        /// </summary>
        private Excel.Button addButton(Microsoft.Office.Interop.Excel.Application xlApp,
                                        Microsoft.Office.Interop.Excel.Worksheet oSheet,
                                        Excel.Range c3,
                                        out int randomNumber)
        {
            // The sheet's collection of form-control buttons, to which the refresh button is
            // added.
            Excel.Buttons myButtons = oSheet.Buttons(Type.Missing);


            double mytL = c3.Left;
            double mytT = c3.Top;
            double mytWidth = c3.Width;
            // Same position and size as the target cell, which the callers have enlarged to width
            // 14 and height 32.
            Excel.Button tmpButton = myButtons.Add(mytL,
                                                    mytT,
                                                    mytWidth,
                                                    (double)c3.Height);
            // Excel is maximised and shown as soon as the button exists, before any macro is
            // generated.
            xlApp.WindowState = Microsoft.Office.Interop.Excel.XlWindowState.xlMaximized;
            xlApp.DisplayFullScreen = false;
            xlApp.Visible = true;
            Random rnd = new Random();
            // Random suffix from 0 to 99999. The same number ties the button's OnAction to the
            // name of the Sub generated for it.
            randomNumber = rnd.Next(0, 100000);
            tmpButton.AutoScaleFont = true;
            tmpButton.HorizontalAlignment = true;
            tmpButton.VerticalAlignment = true;
            // The button name and its OnAction must agree with the macro that
            // exists in Excel. With the predefined macro, the name gets a random
            // suffix and every button calls SYTERIAClientInExcel_Click from the
            // add-in. Otherwise the name is fixed and OnAction points to
            // SYTERIAClientInExcel_Click_<n>, which buttonMacro generates with the
            // same random number.
            if (s_predefinedmacro == 1)
            {
                tmpButton.Name = "SYTERIAClientInExcel_" + randomNumber.ToString();
            }
            else
            {
                tmpButton.Name = "SYTERIAClientInExcel";
            }
            // The caption contains a line break, which is why the row is made taller.
            tmpButton.Text = "BRAROLIX \nDaten-System";
            tmpButton.Font.Bold = true;
            tmpButton.Font.Color = System.Drawing.Color.White;
            tmpButton.Font.Size = 10;
            tmpButton.PrintObject = true;

            //>>For differences in office 12 and office 15 and office 16 
            RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application\\CurVer");
            // The default value of CurVer names the registered Excel version, for example
            // "Excel.Application.16". Its last two characters are parsed: 16 > 12 turns the
            // caption dark red. "Excel.Application.12", or text that does not parse, keeps it
            // white.
            if (key != null)
            {
                string curver = "";
                try
                {
                    curver = (String)key.GetValue(string.Empty);
                }
                catch
                {
                    curver = "";
                }

                if (curver.IndexOf("Excel.Application.") != -1)
                {
                    string pureVersion = curver.Substring(curver.Length - 2);
                    int versionNumber = 0;
                    try
                    {
                        versionNumber = Int32.Parse(pureVersion);
                    }
                    catch
                    {
                        versionNumber = 0;
                    }
                    if (versionNumber > 12)
                    {
                        tmpButton.Font.Color = System.Drawing.Color.DarkRed;
                    }
                }
            }

            // OnAction names the macro Excel runs on a click: either the add-in's fixed macro, or
            // the per-export Sub that buttonMacro creates.
            if (s_predefinedmacro == 1)
            {
                tmpButton.OnAction = "SYTERIAClientInExcel_Click";
            }
            else
            {
                tmpButton.OnAction = "SYTERIAClientInExcel_Click_" + randomNumber.ToString();
            }
            return tmpButton;
        }

        /// <summary>
        /// Generates a VBA Sub named SYTERIAClientInExcel_Click_&lt;p_randomNumber&gt; with every
        /// argument baked in as a string literal, and adds it as a new standard module to wrkBook.
        /// The name must match the OnAction set by writeToPivot. If the VBA project cannot be
        /// accessed, the module is saved as a .bas file in the user's Documents folder instead.
        /// </summary>
        private void buttonMacro(string buttonName,
                                List<string> p_labels_list,
                                string p_periodFromStr,
                                string p_periodToStr,
                                int p_button_rownum,
                                int p_button_columnnum,
                                int p_randomNumber,
                                string p_exportType,
                                string p_odbc_name,
                                Microsoft.Office.Interop.Excel.Application xlApp,
                                Microsoft.Office.Interop.Excel.Workbook wrkBook,
                                Microsoft.Office.Interop.Excel.Worksheet wrkSheet)
        {
            StringBuilder macroCode = new StringBuilder(); ;
            // The same name that addButton put into OnAction, so the button calls exactly this
            // Sub.
            string macroName = "SYTERIAClientInExcel_Click_" + p_randomNumber.ToString();
            macroCode.Append("Sub " + macroName + " \n");
            // Errors anywhere in the Sub, including in the add-in call, jump to ErrHandler at the
            // end.
            macroCode.Append("On Error GoTo ErrHandler: \n");
            macroCode.Append("Dim syteria_addIn As COMAddIn \n");
            macroCode.Append("Dim automationObject As Object \n");

            // Looks up the COM add-in by name. If its automation object is not available yet, the
            // add-in is connected and the Sub ends. The first click after Excel starts therefore
            // only loads the add-in, and a second click makes the call.
            macroCode.Append("Set syteria_addIn = Application.COMAddIns(\"TorvaZa\") \n");


            macroCode.Append("If (syteria_addIn.Object Is Nothing) Then \n");
            macroCode.Append("    syteria_addIn.Connect = True \n");
            macroCode.Append("    Exit Sub \n");
            macroCode.Append("End If \n");

            macroCode.Append("Set automationObject = syteria_addIn.Object \n");


            // VBA arrays start at index 0 by default, and Dim a(n) creates n + 1 elements. With 3
            // labels, indexes 0 to 2 hold the labels and index 3 stays an empty string.
            macroCode.Append("Dim labels_list("
                                    + p_labels_list.Count + ") As String \n");
            for (int i = 0; i < p_labels_list.Count; i++)
            {
                // Each label is written into the VBA source as a string literal between double
                // quotes.
                macroCode.Append("labels_list(" + i + ") = \"" + p_labels_list[i] + "\" \n");
            }

            macroCode.Append("Dim periodFrom As String \n");
            macroCode.Append("periodFrom = \"" + p_periodFromStr + "\" \n");

            macroCode.Append("Dim periodTo As String \n");
            macroCode.Append("periodTo = \"" + p_periodToStr + "\" \n");

            macroCode.Append("Dim buttonRowNum As String \n");
            // Row and column of the button's cell, passed to the add-in as text.
            macroCode.Append("buttonRowNum = \"" + p_button_rownum + "\" \n");



            macroCode.Append("Dim buttonColNum As String \n");
            macroCode.Append("buttonColNum = \"" + p_button_columnnum + "\" \n");

            //meta|pivot|data
            macroCode.Append("Dim exportType As String \n");
            // "data", "meta" or "pivot", as chosen by the caller.
            macroCode.Append("exportType = \"" + p_exportType + "\" \n");

            macroCode.Append("Dim odbc_name As String \n");
            macroCode.Append("odbc_name = \"" + p_odbc_name + "\" \n");

            macroCode.Append("Dim oWB_name As String \n");
            // Workbook and sheet names are read when the button is clicked, so a later rename or
            // save of the workbook is reflected in the call.
            macroCode.Append("oWB_name = Activeworkbook.FullName \n");

            macroCode.Append("Dim oSheet_name As String \n");
            macroCode.Append("oSheet_name = Activesheet.name \n");


            macroCode.Append("If (syteria_addIn.Object Is Nothing) Then \n");
            macroCode.Append("    MsgBox \"TorvaZa is not available. Please close the SYTERIAClient.exe, dann try it again.\" \n");
            macroCode.Append("    Exit Sub \n");
            macroCode.Append("End If \n");

            // Nine arguments in a fixed order; the add-in's CallAddIn has to accept exactly this
            // order.
            macroCode.Append("automationObject.CallAddIn labels_list, periodFrom, periodTo, "
                                        + "buttonRowNum, buttonColNum, exportType, odbc_name, "
                                        + "oWB_name, oSheet_name \n");

            macroCode.Append("Exit Sub \n");

            // Reached on any runtime error: it shows a hint and opens Excel's macro security
            // dialog.
            macroCode.Append("ErrHandler: \n");
            macroCode.Append("   oWB_name = Activeworkbook.Name \n");
            macroCode.Append("   msg = oWB_name + \" has no fullname. Please enable Excel-Macro and export again.\" \n");
            macroCode.Append("   Application.CommandBars.ExecuteMso(\"MacroSecurity\") \n");
            macroCode.Append("   MsgBox msg \n");
            macroCode.Append("End Sub \n");

            try
            {
                // Same trust test as in prepareWorkbook, made again before the module is added.
                object vbProject = wrkBook.VBProject;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Without VBA access, the module is saved as a .bas file: a VB_Name attribute line
                // followed by the Sub. The file carries the Sub's name, so each export writes a
                // new file to the user's Documents folder.
                string[] modules = { "Attribute VB_Name = \"Modul1\"", macroCode.ToString() };
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                using (StreamWriter writer = new StreamWriter(path + @"\" + macroName + ".bas"))
                {
                    foreach (var item in modules)
                    {
                        writer.WriteLine(item);
                    }
                    writer.Close();
                }
                // The hint about importing the .bas file is shown only when s_predefinedmacro is
                // 1.
                if (s_predefinedmacro == 1)
                {
                    System.Windows.Forms.MessageBox.Show("\"Trust access to the VBA project object model\" has been disabled.\n" +
                        "Please enable and export again\nOR import the macro stored in " + path + "\\" + macroName + ".bas", "SYTERIA-Client Info.");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("\"Trust access to the VBA project object model\" has been disabled.\n"
                            + "Please enable and export again\n", "SYTERIA-Client Info.");
                }
                return;
            }

            // Every export adds another standard module holding one uniquely named Sub, so
            // repeated exports into the same workbook accumulate modules.
            wrkBook.VBProject
                .VBComponents.Add(Microsoft.Vbe.Interop.vbext_ComponentType.vbext_ct_StdModule)
                .CodeModule.AddFromString(macroCode.ToString());

            // Collects the COM wrappers created by the VBProject call chain.
            System.GC.Collect();
        }

        /// <summary>
        /// Generates the generic SYTERIAClientInExcel_Click macro. At click time it reads everything
        /// from the sheet: it finds the calling button through Application.Caller, works out from
        /// the sheet's content whether it is a data, pivot or meta export, and collects the labels
        /// and dates from the cells. The ODBC name is fixed to "syteria".
        /// </summary>
        private void buttonMacro_user(string buttonName,
                               List<string> p_labels_list,
                               string p_periodFromStr,
                               string p_periodToStr,
                               int p_button_rownum,
                               int p_button_columnnum,
                               int p_randomNumber,
                               string p_exportType,
                               string p_odbc_name,
                               Microsoft.Office.Interop.Excel.Application xlApp,
                               Microsoft.Office.Interop.Excel.Workbook wrkBook,
                               Microsoft.Office.Interop.Excel.Worksheet wrkSheet)
        {
            StringBuilder macroCode = new StringBuilder(); ;
            // A fixed name, the same one addButton sets as OnAction with the predefined macro, so
            // one module serves every button in the workbook.
            string macroName = "SYTERIAClientInExcel_Click";
            macroCode.Append("Sub " + macroName + " \n");
            macroCode.Append("On Error GoTo ErrHandler: \n");
            macroCode.Append("Dim syteria_addIn As COMAddIn \n");
            macroCode.Append("Dim automationObject As Object \n");

            macroCode.Append("Set syteria_addIn = Application.COMAddIns(\"TorvaZa\") \n");
            macroCode.Append("Set automationObject = syteria_addIn.Object \n");

            // Declared without bounds; one of the label functions below fills it once the export
            // type is known.
            macroCode.Append("Dim labels_list() As String \n");

            macroCode.Append("Dim periodFrom As String \n");
            macroCode.Append("periodFrom = \"\" \n");

            macroCode.Append("Dim periodTo As String \n");
            macroCode.Append("periodTo = \"\" \n");

            macroCode.Append("Dim buttonRowNum As String \n");
            macroCode.Append("Dim b As Object, rowNumber As Integer, ColumnNumber As Integer \n");
            // Application.Caller holds the name of the clicked button. Row and column therefore
            // come from the cell under the button's top-left corner, not from values fixed at
            // export time.
            macroCode.Append("Set b = ActiveSheet.Buttons(Application.Caller) \n");
            macroCode.Append("With b.TopLeftCell \n");
            macroCode.Append("rowNumber    = .Row \n");
            macroCode.Append("ColumnNumber = .Column \n");
            macroCode.Append("End With \n");
            macroCode.Append("buttonRowNum = CStr(rowNumber) \n");

            macroCode.Append("Dim buttonColNum As String \n");
            macroCode.Append("buttonColNum = CStr(ColumnNumber) \n");

            macroCode.Append("Dim exportType As String \n");
            macroCode.Append("exportType = \"\" \n");

            macroCode.Append("Dim odbc_name As String \n");
            // The DSN is fixed in the macro text, whatever source the export came from.
            macroCode.Append("odbc_name = \"syteria\" \n");

            macroCode.Append("Dim oWB_name As String \n");
            macroCode.Append("oWB_name = Activeworkbook.FullName \n");

            macroCode.Append("Dim oSheet_name As String \n");
            macroCode.Append("oSheet_name = Activesheet.name \n");

            macroCode.Append("Dim data_type As String \n");
            // Find_Type decides the layout from the sheet's contents, searched relative to the
            // button.
            macroCode.Append("data_type = Find_Type(rowNumber, columnNumber) \n");

            macroCode.Append("If Trim(data_type) <> \"\" Then \n");
            macroCode.Append("   exportType = data_type \n");
            macroCode.Append("Else  \n");
            macroCode.Append("   MsgBox \"Active sheet is not syteria data sheet!\" \n");
            macroCode.Append("   Exit Sub \n");
            macroCode.Append("End If \n");

            macroCode.Append("Dim validDate() As String \n");
            macroCode.Append("Dim labelArray() As String \n");


            // Data layout: dates from DataGetValidDate and labels from the header row to the right
            // of the button.
            macroCode.Append("If data_type = \"data\" Then \n");
            macroCode.Append("   validDate = DataGetValidDate(columnNumber) \n");
            macroCode.Append("   periodFrom = validDate(0) \n");
            macroCode.Append("   periodTo = validDate(1) \n");

            macroCode.Append("   labelArray = DataGetTSLabel(rowNumber,columnNumber) \n");
            macroCode.Append("   labels_list = labelArray \n");
            macroCode.Append("End If \n");



            macroCode.Append("If data_type = \"pivot\" Then \n");
            // Pivot layout: year and month columns one and three to the right of the button. With
            // the button in column A these are B and D, where writeToPivot places columns 0 and 2
            // of its rows.
            macroCode.Append("   validDate = PivotGetValidDate(columnNumber+1,columnNumber+3) \n");
            macroCode.Append("   periodFrom = validDate(0) \n");
            macroCode.Append("   periodTo = validDate(1) \n");

            macroCode.Append("   labelArray = PivotGetTSLabel() \n");
            macroCode.Append("   labels_list = labelArray \n");
            macroCode.Append("End If \n");

            // Metadata exports have no period, so periodFrom and periodTo stay empty.
            macroCode.Append("If data_type = \"meta\" Then \n");
            macroCode.Append("   labelArray = MetaGetTSLabel(rowNumber,columnNumber) \n");
            macroCode.Append("   labels_list = labelArray \n");
            macroCode.Append("End If \n");

            macroCode.Append("If (syteria_addIn.Object Is Nothing) Then \n");
            macroCode.Append("    MsgBox \"TorvaZa is not available. Please close the SYTERIAClient.exe, dann try it again.\" \n");
            macroCode.Append("    Exit Sub \n");
            macroCode.Append("End If \n");

            macroCode.Append("automationObject.CallAddIn labels_list, periodFrom, periodTo, "
                                        + "buttonRowNum, buttonColNum, exportType, odbc_name, "
                                        + "oWB_name, oSheet_name \n");

            macroCode.Append("Exit Sub \n");

            macroCode.Append("ErrHandler: \n");
            macroCode.Append("   oWB_name = Activeworkbook.Name \n");
            macroCode.Append("   msg = oWB_name + \" has no fullname. Please enable Excel-Macro and export again.\" \n");
            macroCode.Append("   Application.CommandBars.ExecuteMso(\"MacroSecurity\") \n");
            macroCode.Append("   MsgBox msg \n");
            macroCode.Append("End Sub \n");

            // Returns "data", "pivot" or "meta", trying them in that order. It looks for a
            // "Period" cell in the 101-by-101 block starting at the button cell, then for the
            // series header anywhere in row 1, then for an "identifier" cell in the block. The
            // first hit wins, so a sheet with both "Period" and "identifier" counts as data. If
            // nothing is found, the result is "".
            macroCode.Append("Function Find_Type(rowNumber, columnNumber) As String \n");
            macroCode.Append("   Dim data_type As String \n");
            macroCode.Append("   Dim FindString As String \n");
            macroCode.Append("   Dim Rng As Range \n");
            macroCode.Append("   Dim searchWidth As Integer \n");
            macroCode.Append("   searchWidth = 100 \n");

            macroCode.Append("   FindString = \"Period\" \n");
            macroCode.Append("   If Trim(FindString) <> \"\" Then \n");
            // The block reaches from the button cell 100 rows down and 100 columns to the right.
            macroCode.Append("      With ActiveSheet.Range(Cells(rowNumber, columnNumber), Cells(rowNumber + searchWidth, columnNumber + searchWidth)) \n");
            macroCode.Append("           Set Rng = .Find(What:=FindString, _ \n");
            // Starting after the last cell makes Find wrap around, so the first cell of the block
            // is examined first.
            macroCode.Append("                           After:=.Cells(.Cells.Count), _ \n");
            macroCode.Append("                           LookIn:=xlValues, _ \n");
            // Whole-cell, case-sensitive match on the cell values: "period" or "Period 1" does not
            // count.
            macroCode.Append("                           LookAt:=xlWhole, _ \n");
            macroCode.Append("                           SearchOrder:=xlByRows, _ \n");
            macroCode.Append("                           SearchDirection:=xlNext, _ \n");
            macroCode.Append("                           MatchCase:=True) \n");
            macroCode.Append("           If Not Rng Is Nothing Then \n");
            macroCode.Append("              data_type = \"data\" \n");
            macroCode.Append("              Find_Type = data_type \n");
            macroCode.Append("              Exit Function \n");
            macroCode.Append("           End If \n");
            macroCode.Append("       End With \n");
            macroCode.Append("   End If \n");

            macroCode.Append("   FindString = \"macrobondtimeseries\" \n");
            macroCode.Append("   If Trim(FindString) <> \"\" Then \n");
            // The pivot test searches only row 1, where writeToPivot writes its header.
            macroCode.Append("      With Activesheet.Cells(1, 1).EntireRow \n");
            macroCode.Append("           Set Rng = .Find(What:=FindString, _ \n");
            macroCode.Append("                           After:=.Cells(.Cells.Count), _ \n");
            macroCode.Append("                           LookIn:=xlValues, _ \n");
            macroCode.Append("                           LookAt:=xlWhole, _ \n");
            macroCode.Append("                           SearchOrder:=xlByRows, _ \n");
            macroCode.Append("                           SearchDirection:=xlNext, _ \n");
            macroCode.Append("                           MatchCase:=True) \n");
            macroCode.Append("           If Not Rng Is Nothing Then \n");
            macroCode.Append("              data_type = \"pivot\" \n");
            macroCode.Append("              Find_Type = data_type \n");
            macroCode.Append("              Exit Function \n");
            macroCode.Append("           End If \n");
            macroCode.Append("       End With \n");
            macroCode.Append("   End If \n");

            macroCode.Append("   FindString = \"identifier\" \n");
            macroCode.Append("   If Trim(FindString) <> \"\" Then \n");
            macroCode.Append("       With ActiveSheet.Range(Cells(rowNumber, columnNumber), Cells(rowNumber + searchWidth, columnNumber + searchWidth)) \n");
            macroCode.Append("           Set Rng = .Find(What:=FindString, _ \n");
            macroCode.Append("                           After:=.Cells(.Cells.Count), _ \n");
            macroCode.Append("                           LookIn:=xlValues, _ \n");
            macroCode.Append("                           LookAt:=xlWhole, _ \n");
            macroCode.Append("                           SearchOrder:=xlByRows, _ \n");
            macroCode.Append("                           SearchDirection:=xlNext, _ \n");
            macroCode.Append("                           MatchCase:=True) \n");
            macroCode.Append("           If Not Rng Is Nothing Then \n");
            macroCode.Append("              data_type = \"meta\" \n");
            macroCode.Append("              Find_Type = data_type \n");
            macroCode.Append("              Exit Function \n");
            macroCode.Append("           End If \n");
            macroCode.Append("       End With \n");
            macroCode.Append("   End If \n");
            macroCode.Append("Find_Type = \"\" \n");
            macroCode.Append("End Function \n");

            // Scans column number columnNumber of the sheet's used range, counted from the used
            // range's first column; VarType 7 marks date values. The first date found becomes the
            // start and each later one the end, both formatted yyyy-mm-dd, so a column 2020-01-01
            // … 2020-12-01 gives ["2020-01-01","2020-12-01"]. Dates are taken in sheet order, not
            // sorted.
            macroCode.Append("Function DataGetValidDate(columnNumber As Integer) As String() \n");
            macroCode.Append("   Dim validDate(2) As String \n");
            macroCode.Append("   validDate(0) = \"\"  \n");
            macroCode.Append("   validDate(1) = \"\"  \n");
            macroCode.Append("   For Each c In ActiveSheet.UsedRange.Columns(columnNumber).Cells \n");
            macroCode.Append("       If VarType(c) = 7 Then \n");
            macroCode.Append("          If Len(validDate(0)) = 0 Then \n");
            macroCode.Append("             validDate(0) = Format(c.Value, \"yyyy-mm-dd\")  \n");
            macroCode.Append("          End If \n");
            macroCode.Append("          validDate(1) = Format(c.Value, \"yyyy-mm-dd\") \n");
            macroCode.Append("       End If \n");
            macroCode.Append("   Next c \n");
            macroCode.Append("   DataGetValidDate = validDate \n");
            macroCode.Append("End Function \n");

            // Scans every row down to the last filled cell of column B. A row forms a date when
            // both columns hold numbers (VarType 5), the year has four characters and the month
            // one or two: 2021 and 3 give "2021-03-01". The smallest and largest of these dates
            // are returned.
            macroCode.Append("Function PivotGetValidDate(columnNumber1 As Integer, columnNumber2 As Integer) As String() \n");
            macroCode.Append("   Dim validDate(2) As String \n");
            macroCode.Append("   validDate(0) = \"\" \n");
            macroCode.Append("   validDate(1) = \"\" \n");
            macroCode.Append("   Dim i As Long \n");
            macroCode.Append("   Dim c1, c2 As Excel.Range \n");
            macroCode.Append("   Dim v1 As String \n");
            macroCode.Append("   Dim v2 As String \n");
            macroCode.Append("   Dim d1 As String \n");
            macroCode.Append("   Dim TestComp As Integer \n");
            macroCode.Append("   Column1LastRow = ActiveSheet.Range(\"B\" & Rows.Count).End(xlUp).Row \n");
            macroCode.Append("   For i = 1 To Column1LastRow \n");
            macroCode.Append("       Set c1 = ActiveSheet.Cells(i, columnNumber1) \n");
            macroCode.Append("       Set c2 = ActiveSheet.Cells(i, columnNumber2) \n");
            macroCode.Append("       If VarType(c1) = 5 And VarType(c2) = 5 Then \n");
            macroCode.Append("          v1 = c1.Value \n");
            macroCode.Append("          v2 = c2.Value \n");
            // Accepts only a four-character year and a one- or two-character month, so a month
            // value such as 12.5 is rejected.
            macroCode.Append("          If Not (Len(v1) <> 4 Or Len(v2) < 1 Or Len(v2) > 2) Then \n");
            macroCode.Append("             If Len(v2) = 1 Then \n");
            macroCode.Append("                v2 = \"0\" & v2 \n");
            macroCode.Append("             End If \n");
            macroCode.Append("             d1 = v1 & \"-\" & v2 & \"-01\" \n");
            macroCode.Append("             If Len(validDate(0)) = 0 Then \n");
            macroCode.Append("                validDate(0) = d1 \n");
            macroCode.Append("             End If \n");
            macroCode.Append("             If Len(validDate(1)) = 0 Then \n");
            macroCode.Append("                validDate(1) = d1 \n");
            macroCode.Append("             End If \n");
            // A plain text comparison is enough, because every date has the fixed form yyyy-mm-dd,
            // which sorts in the same order as the dates.
            macroCode.Append("             TestComp = StrComp(d1, validDate(0)) \n");
            macroCode.Append("             If TestComp = -1 Then \n");
            macroCode.Append("                validDate(0) = d1 \n");
            macroCode.Append("             End If \n");
            macroCode.Append("             TestComp = StrComp(d1, validDate(1)) \n");
            macroCode.Append("             If TestComp = 1 Then \n");
            macroCode.Append("                validDate(1) = d1 \n");
            macroCode.Append("             End If \n");
            macroCode.Append("          End If \n");
            macroCode.Append("       End If \n");
            macroCode.Append("   Next i \n");
            macroCode.Append("PivotGetValidDate = validDate \n");
            macroCode.Append("End Function \n");


            // Collects series labels from the header row of a data export. It finds "Period" near
            // the button, then walks that row from the button's column to the right, and each text
            // cell other than "Period" becomes a label. The walk stops at a second "Period" or
            // after two empty or non-text cells in a row. For example, Period, A, B, empty, empty
            // gives "A,B".
            macroCode.Append("Function DataGetTSLabel(rowNumber,columnNumber) As String() \n");
            macroCode.Append("   Dim tsLabel() As String \n");
            macroCode.Append("   Dim label As String \n");
            macroCode.Append("   Dim label_str As String \n");
            macroCode.Append("   Dim v As String \n");
            macroCode.Append("   Dim emptyColumnCount As Integer \n");
            macroCode.Append("   Dim periodColumnCount As Integer \n");
            macroCode.Append("   Dim searchWidth As Integer \n");
            macroCode.Append("    searchWidth = 100 \n");

            macroCode.Append("   ' \n");

            macroCode.Append("   label_str = \"\" \n");

            macroCode.Append("   ' \n");
            macroCode.Append("   Dim FindString As String \n");
            macroCode.Append("   Dim Rng As Range \n");
            macroCode.Append("   FindString = \"Period\" \n");
            macroCode.Append("   If Trim(FindString) <> \"\" Then \n");
            macroCode.Append("      With ActiveSheet.Range(Cells(rowNumber, columnNumber), Cells(rowNumber + searchWidth, columnNumber + searchWidth)) \n");
            macroCode.Append("            Set Rng = .Find(What:=FindString, _ \n");
            macroCode.Append("                           After:=.Cells(.Cells.Count), _ \n");
            macroCode.Append("                           LookIn:=xlValues, _ \n");
            macroCode.Append("                           LookAt:=xlWhole, _ \n");
            macroCode.Append("                           SearchOrder:=xlByRows, _ \n");
            macroCode.Append("                           SearchDirection:=xlNext, _ \n");
            macroCode.Append("                           MatchCase:=True) \n");
            macroCode.Append("       End With \n");
            macroCode.Append("   End If \n");

            macroCode.Append("   ' \n");

            macroCode.Append("   emptyColumnCount = 0 \n");
            macroCode.Append("   periodColumnCount = 0 \n");
            macroCode.Append("   'rowNumber = Rng.EntireRow.Row \n");
            macroCode.Append("   ' \n");
            // Rng is the "Period" cell; Find_Type has already shown that one exists in this block.
            macroCode.Append("   For Each c In Rng.EntireRow.Cells \n");
            macroCode.Append("       If c.Column >= columnNumber Then \n");
            macroCode.Append("          If VarType(c) = 8 Then \n");
            macroCode.Append("              v = c.Value \n");
            macroCode.Append("              If v = \"Period\" Then \n");
            macroCode.Append("                 periodColumnCount = periodColumnCount + 1 \n");
            macroCode.Append("                 If periodColumnCount > 1 Then \n");
            macroCode.Append("                    Exit For \n");
            macroCode.Append("                 End If \n");
            macroCode.Append("              End If \n");
            macroCode.Append("              If v <> \"Period\" And Trim(v) <> \"\" Then \n");
            // Each label resets the count, so a single empty column between labels does not end
            // the walk.
            macroCode.Append("                 emptyColumnCount = 0 \n");
            macroCode.Append("                 label = v \n");
            macroCode.Append("                 If Len(label_str) = 0 Then \n");
            macroCode.Append("                    label_str = v \n");
            macroCode.Append("                 Else \n");
            macroCode.Append("                    label_str = label_str & \",\" & v \n");
            macroCode.Append("                 End If \n");
            macroCode.Append("              Else \n");
            macroCode.Append("                 If  Trim(v) = \"\" Then \n");
            macroCode.Append("                     emptyColumnCount = emptyColumnCount + 1 \n");
            macroCode.Append("                 End If \n");
            macroCode.Append("              End If \n");
            macroCode.Append("           Else \n");
            macroCode.Append("              emptyColumnCount = emptyColumnCount + 1 \n");
            macroCode.Append("           End If \n");
            macroCode.Append("           If emptyColumnCount >= 2 Then \n");
            macroCode.Append("              Exit For \n");
            macroCode.Append("           End If \n");
            macroCode.Append("       End If \n");
            macroCode.Append("   Next c \n");
            // Split on an empty string returns an empty array, so a header row without labels
            // passes no labels on.
            macroCode.Append("   tsLabel = Split(label_str, \",\") \n");
            macroCode.Append("   DataGetTSLabel = tsLabel \n");
            macroCode.Append("End Function \n");

            // Collects distinct series labels from the pivot's series column, which is found by
            // its header in row 1. Each text cell in that column, except the header, is added
            // once, compared without regard to case. The list is kept as ",A,B," so that InStr can
            // test a whole label together with its commas; the outer commas are stripped at the
            // end. For example, A, a, B gives "A,B".
            macroCode.Append("Function PivotGetTSLabel() As String() \n");
            macroCode.Append("   Dim tsLabel() As String \n");
            macroCode.Append("   Dim label As String \n");
            macroCode.Append("   Dim label_str As String \n");
            macroCode.Append("   Dim colNumber As Integer \n");
            macroCode.Append("   Dim v As String \n");
            macroCode.Append("   ' \n");

            macroCode.Append("   label_str = \"\" \n");

            macroCode.Append("   ' \n");
            macroCode.Append("   Dim FindString As String \n");
            macroCode.Append("   Dim Rng As Range \n");
            macroCode.Append("   FindString = \"macrobondtimeseries\" \n");
            macroCode.Append("   If Trim(FindString) <> \"\" Then \n");
            macroCode.Append("       With ActiveSheet.Cells(1, 1).EntireRow \n");
            macroCode.Append("           Set Rng = .Find(What:=FindString, _ \n");
            macroCode.Append("                           After:=.Cells(.Cells.Count), _ \n");
            macroCode.Append("                           LookIn:=xlValues, _ \n");
            macroCode.Append("                           LookAt:=xlWhole, _ \n");
            macroCode.Append("                           SearchOrder:=xlByRows, _ \n");
            macroCode.Append("                           SearchDirection:=xlNext, _ \n");
            macroCode.Append("                           MatchCase:=True) \n");
            macroCode.Append("       End With \n");
            macroCode.Append("   End If \n");

            macroCode.Append("   ' \n");

            macroCode.Append("   colNumber = Rng.EntireColumn.Column \n");

            macroCode.Append("   ' \n");

            macroCode.Append("   For Each c In ActiveSheet.UsedRange.Columns(colNumber).Cells \n");
            macroCode.Append("       If VarType(c) = 8 Then \n");
            macroCode.Append("          v = c.Value \n");
            macroCode.Append("          If v <> \"macrobondtimeseries\" And Trim(v) <> \"\" Then \n");
            macroCode.Append("             label = \",\" & v & \",\" \n");
            // Searching for ",v," instead of v keeps a label like "AB" from counting as present
            // just because "XAB" is.
            macroCode.Append("             If InStr(1, label_str, label, vbTextCompare) = 0 Then \n");
            macroCode.Append("             ' \n");
            macroCode.Append("                If Len(label_str) = 0 Then \n");
            macroCode.Append("                   label_str = \",\" & v & \",\" \n");
            macroCode.Append("                Else \n");
            macroCode.Append("                   label_str = label_str & v & \",\" \n");
            macroCode.Append("                End If \n");
            macroCode.Append("             End If \n");
            macroCode.Append("          End If \n");
            macroCode.Append("       End If \n");
            macroCode.Append("   Next c \n");
            macroCode.Append("   'MsgBox label_str \n");
            macroCode.Append("   If Len(label_str) > 1 Then \n");
            macroCode.Append("      If Left(label_str, 1) = \",\" Then \n");
            macroCode.Append("         label_str = Right(label_str, Len(label_str) - 1) \n");
            macroCode.Append("      End If \n");
            macroCode.Append("      If Right(label_str, 1) = \",\" Then \n");
            macroCode.Append("         label_str = Left(label_str, Len(label_str) - 1) \n");
            macroCode.Append("      End If \n");
            macroCode.Append("   End If \n");
            macroCode.Append("   tsLabel = Split(label_str, \",\") \n");
            macroCode.Append("   PivotGetTSLabel = tsLabel \n");
            macroCode.Append("End Function \n");

            // Same walk as DataGetTSLabel, anchored on "identifier" instead of "Period": the
            // labels are the text cells to the right of "identifier" in the metadata header row.
            macroCode.Append("Function MetaGetTSLabel(rowNumber,columnNumber) As String() \n");
            macroCode.Append("   Dim tsLabel() As String \n");
            macroCode.Append("   Dim label As String \n");
            macroCode.Append("   Dim label_str As String \n");
            macroCode.Append("   Dim v As String \n");
            macroCode.Append("   Dim emptyColumnCount As Integer \n");
            macroCode.Append("   Dim identifierColumnCount As Integer \n");
            macroCode.Append("   Dim searchWidth As Integer \n");
            macroCode.Append("   searchWidth = 100 \n");

            macroCode.Append("   ' \n");

            macroCode.Append("   label_str = \"\" \n");

            macroCode.Append("   ' \n");
            macroCode.Append("   Dim FindString As String \n");
            macroCode.Append("   Dim Rng As Range \n");
            macroCode.Append("   FindString = \"identifier\" \n");
            macroCode.Append("   If Trim(FindString) <> \"\" Then \n");
            macroCode.Append("      With  ActiveSheet.Range(Cells(rowNumber, columnNumber), Cells(rowNumber + searchWidth, columnNumber + searchWidth)) \n");
            macroCode.Append("            Set Rng = .Find(What:=FindString, _ \n");
            macroCode.Append("                           After:=.Cells(.Cells.Count), _ \n");
            macroCode.Append("                           LookIn:=xlValues, _ \n");
            macroCode.Append("                           LookAt:=xlWhole, _ \n");
            macroCode.Append("                           SearchOrder:=xlByRows, _ \n");
            macroCode.Append("                           SearchDirection:=xlNext, _ \n");
            macroCode.Append("                           MatchCase:=True) \n");
            macroCode.Append("       End With \n");
            macroCode.Append("   End If \n");

            macroCode.Append("   ' \n");

            macroCode.Append("   emptyColumnCount = 0 \n");
            macroCode.Append("   identifierColumnCount = 0 \n");
            macroCode.Append("   'rowNumber = Rng.EntireRow.Row \n");
            macroCode.Append("   ' \n");
            macroCode.Append("   For Each c In Rng.EntireRow.Cells \n");
            macroCode.Append("       If c.Column >= columnNumber Then \n");
            macroCode.Append("          If VarType(c) = 8 Then \n");
            macroCode.Append("             v = c.Value \n");
            macroCode.Append("             If v = \"identifier\" Then \n");
            macroCode.Append("                identifierColumnCount = identifierColumnCount + 1 \n");
            macroCode.Append("                If identifierColumnCount > 1 Then \n");
            macroCode.Append("                   Exit For \n");
            macroCode.Append("                End If \n");
            macroCode.Append("             End If \n");
            macroCode.Append("             If v <> \"identifier\" And Trim(v) <> \"\" Then \n");
            macroCode.Append("                emptyColumnCount = 0 \n");
            macroCode.Append("                label = v \n");
            macroCode.Append("                If Len(label_str) = 0 Then \n");
            macroCode.Append("                   label_str = v \n");
            macroCode.Append("                Else \n");
            macroCode.Append("                   label_str = label_str & \",\" & v \n");
            macroCode.Append("                End If \n");
            macroCode.Append("             Else \n");
            macroCode.Append("                If  Trim(v) = \"\" Then \n");
            macroCode.Append("                    emptyColumnCount = emptyColumnCount + 1 \n");
            macroCode.Append("                End If \n");
            macroCode.Append("             End If \n");
            macroCode.Append("          Else \n");
            macroCode.Append("             emptyColumnCount = emptyColumnCount + 1 \n");
            macroCode.Append("          End If \n");
            macroCode.Append("          If emptyColumnCount >= 2 Then \n");
            macroCode.Append("             Exit For \n");
            macroCode.Append("          End If \n");
            macroCode.Append("       End If \n");
            macroCode.Append("   Next c \n");
            macroCode.Append("   'MsgBox label_str \n");
            macroCode.Append("   tsLabel = Split(label_str, \",\") \n");
            macroCode.Append("   MetaGetTSLabel = tsLabel \n");
            macroCode.Append("End Function \n");


            // Same fallback as in buttonMacro; here the hint about importing the .bas file is
            // shown only when s_predefinedmacro is 0.
            try
            {
                object vbProject = wrkBook.VBProject;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                string[] modules = { "Attribute VB_Name = \"Modul1\"", macroCode.ToString() };
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                using (StreamWriter writer = new StreamWriter(path + @"\" + macroName + ".bas"))
                {
                    foreach (var item in modules)
                    {
                        writer.WriteLine(item);
                    }
                    writer.Close();
                }
                if (s_predefinedmacro == 1)
                {
                    System.Windows.Forms.MessageBox.Show("\"Trust access to the VBA project object model\" has been disabled.\n"
                                                    + "Please enable and export again\n", "SYTERIA-Client Info.");
                }
                else
                {
                    //For legacy wdsclient version with vba-code
                    System.Windows.Forms.MessageBox.Show("\"Trust access to the VBA project object model\" has been disabled.\n" +
                        "Please enable and export again\nOR import the macro stored in " + path + "\\" + macroName + ".bas", "SYTERIA-Client Info.");
                }
                return;
            }

            // Adds the module with the click Sub and its helper functions to the workbook.
            wrkBook.VBProject.VBComponents.Add(Microsoft.Vbe.Interop.vbext_ComponentType.vbext_ct_StdModule)
            .CodeModule.AddFromString(macroCode.ToString());
            System.GC.Collect();
        }

        /// <summary>
        /// Fills listView_label from a result table, where row 0 holds column names and each
        /// further row is a series with its identifier in column 0. Items already visible in the
        /// grid under the current DSN are checked again. The status text reports the count, and the
        /// grid is redrawn when any item was checked again.
        /// </summary>
        public void listView_label_show(List<List<string>> p_showResultList_list,
                                        string p_callfrom_str)
        {
            // Clearing the sort first keeps the items in result-table order while they are added.
            ClearSortInListView_label();
            this.listView_label.Items.Clear();
            this.listView_label.ShowItemToolTips = true;
            this.selectAll.Checked = false;

            if (p_callfrom_str.Equals("search", StringComparison.CurrentCultureIgnoreCase))
            {
                // The count includes the header row, so more than 1000 rows means more than 999
                // series.
                if (p_showResultList_list.Count > 1000)
                {
                    statusPanel.Text = " More than 1000 time series have been found, "
                                                 + "Please narrow down your search!";
                }
                else
                {
                    // Count minus the header row: 13 rows are reported as 12 series.
                    statusPanel.Text = (p_showResultList_list.Count - 1)
                                                    + " time series have been found!";
                }
            }
            else
            {
                statusPanel.Text = (p_showResultList_list.Count - 1)
                                                + " time series.";
            }
            // Items that were already visible in the grid; compared with the result size below to
            // decide on select-all.
            int lastSelected_num = 0;

            // A table with only a header row adds no items.
            if (p_showResultList_list.Count > 1)
            {
                // Fixed display order of the ten list columns. listView_label_ItemChecked reads
                // sub-items 2 and 9 by position, so this order must not change.
                List<string> columnHeader_list
                    = new List<string>(new string[]
                                    {
                                        "identifier",
                                        "description",
                                        "frequency",
                                        "startdate",
                                        "enddate",
                                        "lastvalue",
                                        "unit",
                                        "updatets",
                                        "source",
                                        "ODBC"
                                    });
                List<int> columnWidth_list
                    = new List<int>(new int[]
                                    {
                                        180,
                                        200,
                                        70,
                                        80,
                                        80,
                                        80,
                                        100,
                                        100,
                                        100,
                                        80
                                    });
                // Maps each display column to the position of its name in the result header. A
                // name missing from the result keeps position 0, so that column shows the
                // identifier.
                List<int> columnIndex_list
                    = new List<int>(new int[10]);
                string columnHeaderStr = "";

                // Columns are created only once, and again after ListView.Clear (refresh or
                // "Delete all"). Otherwise only the mapping is recomputed.
                if (this.listView_label.Columns.Count == 0)
                {
                    int columnWidth = 0;
                    for (int columnHeader_list_index = 0; columnHeader_list_index < columnHeader_list.Count;
                        columnHeader_list_index++)
                    {
                        columnHeaderStr = columnHeader_list[columnHeader_list_index];
                        columnWidth = columnWidth_list[columnHeader_list_index];
                        int indexint = p_showResultList_list[0].IndexOf(columnHeaderStr);
                        if (indexint != -1)
                        {
                            columnIndex_list[columnHeader_list_index] = indexint;
                        }

                        // "updatets" is shown under the caption "lastupdate"; the mapping above
                        // still uses "updatets".
                        if (columnHeaderStr.Equals("updatets"))
                        {
                            columnHeaderStr = "lastupdate";
                        }

                        this.listView_label.Columns.Add(columnHeaderStr,
                                        columnWidth,
                                        HorizontalAlignment.Left);

                    }
                }
                else
                {
                    //Update the column indexes
                    for (int columnHeader_list_index = 0; columnHeader_list_index < columnHeader_list.Count;
                        columnHeader_list_index++)
                    {
                        columnHeaderStr = columnHeader_list[columnHeader_list_index];
                        int indexint = p_showResultList_list[0].IndexOf(columnHeaderStr);
                        if (indexint != -1)
                        {
                            columnIndex_list[columnHeader_list_index] = indexint;
                        }
                    }
                }

                List<List<string>> resultList_list =
                    new List<List<string>>();
                // The data rows, without the header.
                resultList_list.AddRange(p_showResultList_list.GetRange(1, p_showResultList_list.Count - 1));

                // Suppresses a grid redraw for each item checked below; reset at the end of this
                // method.
                s_cache_current_select_all_clicked = true;

                List<int> lastSelected_index_List
                    = new List<int>();
                for (int resultList_list_index = 0;
                    resultList_list_index < resultList_list.Count;
                        resultList_list_index++)
                {
                    List<string> resultList =
                        new List<string>();
                    resultList = resultList_list[resultList_list_index];
                    string t_label = resultList[0];
                    ListViewItem itm = new ListViewItem(t_label,
                        resultList_list_index);

                    int indexint = -1;
                    // Name holds the identifier; listView_label_ItemChecked and the delete
                    // handlers find series by it.
                    itm.Name = t_label;
                    columnHeaderStr = "";
                    // Display columns 1 to 8, description to source, come from the result; column
                    // 9 is not read from it.
                    for (int indexheader_index = 1;
                        indexheader_index < columnHeader_list.Count - 1;
                        indexheader_index++)
                    {
                        indexint = columnIndex_list[indexheader_index];
                        columnHeaderStr = resultList[indexint];
                        if (indexheader_index == 1)
                        {
                            // Newlines in the description become spaces so the cell stays on one
                            // line; the same text serves as the tooltip.
                            columnHeaderStr = columnHeaderStr.Replace('\n', ' ');
                            itm.ToolTipText = columnHeaderStr;
                        }
                        itm.SubItems.Add(columnHeaderStr);
                    }
                    // Sub-item 9 holds the DSN selected now, which is read back when the item is
                    // checked.
                    itm.SubItems.Add(s_odbc_name);

                    //Look for match in cached labels and check selected items
                    indexint = -1;
                    // Only an entry visible in the grid ("v") under the current DSN counts as
                    // pre-selected; the match ignores case.
                    for (int i = 0; i < s_dataGridLabelList.Count; i++)
                    {
                        if (t_label.Equals(s_dataGridLabelList[i], StringComparison.InvariantCultureIgnoreCase)
                            && s_odbc_name.Equals(s_dataGridLabelODBCList[i], StringComparison.InvariantCultureIgnoreCase)
                            && s_dataGridLabelValidList[i] != "d")
                        {
                            indexint = i;
                            break;
                        }
                    }

                    if (indexint != -1)
                    {
                        lastSelected_index_List.Add(resultList_list_index);
                        lastSelected_num++;
                    }

                    this.listView_label.Items.Add(itm);
                }
                List<int> same_index_List
                    = new List<int>();
                //Record all the Matched label names
                for (int i = 0; i < s_dataGridLabelList.Count; i++)
                {
                    // Every grid entry that matches one of the pre-selected items gets flag "v",
                    // and the item's index is recorded.
                    string t_label = s_dataGridLabelList[i];
                    string t_odbc_name = s_dataGridLabelODBCList[i];
                    for (int j = 0; j < lastSelected_index_List.Count; j++)
                    {
                        if (listView_label.Items[lastSelected_index_List[j]].Name.Equals(t_label, StringComparison.InvariantCultureIgnoreCase)
                        && s_odbc_name.Equals(t_odbc_name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            same_index_List.Add(lastSelected_index_List[j]);
                            s_dataGridLabelValidList[i] = "v";
                            break;
                        }
                    }
                }

                if (same_index_List.Count != 0)
                {
                    for (int i = 0; i < same_index_List.Count; i++)
                    {
                        // Checking raises listView_label_ItemChecked, which moves each entry to
                        // the end of the grid lists. With the suppress flag set, the grid is not
                        // redrawn per item.
                        listView_label.Items[same_index_List[i]].Checked = true;
                    }
                }

            }

            // If every series of the result was already in the grid, for example 5 of 5 with a
            // table Count of 6, select-all is ticked and its handler redraws the grid. If only
            // some were, for example 3 of 5, the grid is redrawn directly. If none were, the grid
            // stays as it was.
            if (lastSelected_num != 0
                && lastSelected_num + 1 == p_showResultList_list.Count)
            {
                selectAll.Checked = true;
            }
            else if (lastSelected_num != 0)
            {
                //Show in datagrid
                dataGridView1_show(s_dataGridLabelList,
                                    s_dataGridLabelValidList,
                                    s_dataGridLabelODBCList,
                                    s_dataGridDataBlockList_list_list);
            }

            // Ends bulk mode, so single checks redraw the grid again.
            s_cache_current_select_all_clicked = false;
        }

        /// <summary>
        /// Full reset. It empties the label list with its columns, the grid and its four parallel
        /// lists, both catalog caches, the session data cache, and the Selection tree with its
        /// reference lists. Then it reloads the catalog tree for the source selected in the combo
        /// and restores both splitters. The font and macro options call it after every change.
        /// </summary>
        public void CRefresh_Btn_Click(object sender, EventArgs e)
        {
            ClearSortInListView_label();
            // Clear also removes the columns, so the next listView_label_show creates them again.
            this.listView_label.Clear();
            this.listView_label.Items.Clear();
            this.selectAll.Checked = false;
            this.s_cache_current_select_all_clicked = false;
            search_input.Text = "";
            // Emptying s_source makes the reload below run even for the same DSN.
            s_source = "";
            this.treeView_catalog.Nodes.Clear();

            this.dataGridView1.Rows.Clear();
            this.dataGridView1.Columns.Clear();
            // All four grid lists are replaced by new objects together, so they stay parallel.
            s_dataGridLabelList = new List<string>();
            s_dataGridLabelValidList = new List<string>();
            s_dataGridLabelODBCList = new List<string>(); //ODBC Name
            s_dataGridDataBlockList_list_list =
            new List<List<List<string>>>();
            this.treeView_selection.Nodes.Clear();

            //Save the datas which have been gotten from database for avoiding get agian, they will be refreshed when click the tree-node.
            s_cache_dataGridLabelList = new List<string>();
            // After this, checked series are fetched from the database again.
            s_cache_dataGridLabelODBCList = new List<string>(); //ODBC Name
            s_cache_dataGridDataBlockList_list_list =
                new List<List<List<string>>>();

            s_dispList_excel =
                new List<List<string>>();
            s_showResultList_list_list =
                new List<List<List<string>>>();
            s_idValuesStrList_list =
                new List<List<string>>();
            s_dim_text_list
                = new List<string>();
            s_dim_id_list
                = new List<string>();
            s_value_text_list_list =
                new List<List<string>>();
            s_value_id_list_list =
                new List<List<string>>();

            // Reloads the top level through the parameterless variant. When the combo has a
            // selection, this also sets s_odbc_name back from the combo, replacing a DSN given on
            // the command line.
            comboBox_Source_SelectedIndexChanged();

            // Stored distances win; 300 and 600 are the fallbacks when nothing has been stored.
            if (this.s_splitContainer2_SplitterDistance != 0)
            {
                this.splitContainer2.SplitterDistance = this.s_splitContainer2_SplitterDistance;
            }
            else
            {
                this.splitContainer2.SplitterDistance = 300;
            }
            s_search_results_up = false;

            if (this.s_splitContainer1_SplitterDistance != 0)
            {
                this.splitContainer1.SplitterDistance = this.s_splitContainer1_SplitterDistance;
            }
            else
            {
                this.splitContainer1.SplitterDistance = 600;
            }
            // Set in every case, including when the reload returned no topics.
            statusPanel.Text = "Application connected to " + this.s_odbc_name + ".";
        }

        /// <summary>
        /// Starts a background search for the trimmed text in search_input. Results arrive in
        /// myWorker_RunWorkerCompleted, which fills the list.
        /// </summary>
        public void simple_search_go_Btn_Click(object sender, EventArgs e)
        {
            string input_Str = this.search_input.Text.Trim();
            // Input made only of whitespace counts as empty.
            if (input_Str.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("No input is available!",
                                "Information", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                search_input.Focus();
                return;
            }

            // The untrimmed text goes into the suggestions, whether or not a search starts.
            autoComplete.Add(search_input.Text);

            // The worker receives its argument packed in an object array; myWorker_DoWork unpacks
            // element 0.
            Object[] arguments = new Object[1];
            arguments[0] = input_Str;
            // A click while a search is running does nothing; the go button is disabled meanwhile
            // anyway.
            if (!myWorker.IsBusy)
            {
                // Cleared before each run; getSimpleSearchFromDB sets them again once its
                // connection is open.
                s_simple_search_DbCommand = null;
                s_simple_search_DbConnection = null;
                statusPanel.Text = "Simple search is running...";

                // Enabled again by the stop button or when the worker completes.
                simple_search_go.Enabled = false;

                myWorker.RunWorkerAsync(arguments);
            }
        }

        /// <summary>
        /// Stops a running search from the UI thread. It sets the cancellation flag, cancels the
        /// command and closes the connection. The blocked query in getSimpleSearchFromDB then
        /// fails, and that method reports it as a cancel when the error text contains "safehandle".
        /// </summary>
        public void simple_search_stop_Btn_Click(object sender, EventArgs e)
        {
            simple_search_go.Enabled = true;
            myWorker.CancelAsync();

            if (this.s_simple_search_DbCommand != null)
            {
                this.s_simple_search_DbCommand.Cancel();
                this.s_simple_search_DbCommand.Dispose();
                s_simple_search_DbCommand = null;
            }

            if (this.s_simple_search_DbConnection != null)
            {
                this.s_simple_search_DbConnection.Close();
                s_simple_search_DbConnection = null;
            }

            // myWorker_RunWorkerCompleted later writes its own status text.
            statusPanel.Text = "Simple search is cancelled!";
        }

        /// <summary>
        /// Runs on the worker thread via myWorker_DoWork. It opens its own connection to the
        /// current DSN, calls the server's search function with the text as its parameter, and
        /// returns a table of strings: a header row of column names, then one row per hit. A failed
        /// query returns the single row ["Cancel"], which myWorker_RunWorkerCompleted treats as
        /// cancelled; an unreachable database returns an empty table.
        /// </summary>
        public List<List<string>> getSimpleSearchFromDB(string p_searchStr)
        {
            List<List<string>> resultList4_list =
                new List<List<string>>();
            List<string> resultList4_line = new List<string>();
            // Empty input gives an empty table without opening a connection.
            if (p_searchStr == null || p_searchStr.Length == 0)
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
                return resultList4_list;
            }

            // The connection string names only the DSN; server, database and login come from the
            // DSN's own settings.
            OdbcConnection myDbConnection =
            new OdbcConnection("DSN=" + s_odbc_name);
            try
            {
                myDbConnection.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show("No Database is available!\n\n" + ex.Message,
                                "SYTERIA-Client Info.", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return new List<List<string>>();
            }

            OdbcCommand myDbCommand = myDbConnection.CreateCommand();

            // PostgreSQL's statement_timeout for this session, in milliseconds. 299000 ms is just
            // under five minutes, after which the server aborts the search.
            myDbCommand.CommandText = "set statement_timeout=299000;";
            try
            {
                // The SET returns no rows, so its reader is closed at once. On failure the
                // connection is closed and the exception rethrown, and the worker completes with
                // an error.
                myDbCommand.ExecuteReader().Close();
            }
            catch
            {
                myDbConnection.Close();
                throw;
            }
            finally
            {
                myDbCommand.Dispose();
            }

            myDbCommand = myDbConnection.CreateCommand();
            // Stored before the query runs, so the stop button can reach them while ExecuteReader
            // blocks.
            this.s_simple_search_DbConnection = myDbConnection;
            // ODBC parameters are positional: the "?" is bound to the first parameter, and the
            // name given to AddWithValue is not used for matching.
            myDbCommand.CommandText = "select * from mb_search_zmq(?);";
            myDbCommand.Parameters.AddWithValue("searchStr", p_searchStr);
            this.s_simple_search_DbCommand = myDbCommand;

            OdbcDataReader myDbReader = null;
            try
            {
                // Blocks until the server returns the result or the stop button cancels the
                // command.
                myDbReader = myDbCommand.ExecuteReader();
            }
            catch (Exception ex)
            {
                string errorMessage = ex.Message;
                // A text match on the message decides between a user cancel and a real error; both
                // paths return the "Cancel" marker.
                if (errorMessage.ToLower().IndexOf("safehandle") != -1)
                {
                    errorMessage = "Search cancelled by user";
                    MessageBox.Show(errorMessage,
                            "SYTERIA-Client Info.", MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                }
                else
                {
                    errorMessage = "Search returned error:\n\n" + errorMessage;
                    MessageBox.Show(errorMessage,
                            "SYTERIA-Client Info.", MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                }

                myDbCommand.Dispose();
                myDbConnection.Close();
                // Also flags the worker as cancelled; RunWorkerCompleted recognises the marker
                // either way.
                this.myWorker.CancelAsync();

                List<string> cancelFeedback_List = new List<string>();
                cancelFeedback_List.Add("Cancel");
                resultList4_list.Add(cancelFeedback_List);
                return resultList4_list;
            }
            if (myDbReader == null)
            {
                myDbCommand.Dispose();
                myDbConnection.Close();
                return resultList4_list;
            }

            Application.DoEvents();

            // Checked once, after the query returned and before reading rows; a stop during the
            // row loop is not seen here.
            if (this.myWorker.CancellationPending)
            {
                myDbReader.Close();
                myDbCommand.Dispose();
                myDbConnection.Close();
                return resultList4_list;
            }

            try
            {
                int numberOfColumns = myDbReader.FieldCount;
                List<string> dbReaderRow_list =
                    new List<string>();
                for (int col_index = 0; col_index < numberOfColumns; col_index++)
                {
                    // First row: the result's column names, which listView_label_show maps onto
                    // its fixed list columns.
                    dbReaderRow_list.Add(myDbReader.GetName(col_index));
                }
                resultList4_list.Add(dbReaderRow_list);

                while (myDbReader.Read())
                {
                    resultList4_line =
                        new List<string>();
                    for (int col_index = 0; col_index < numberOfColumns; col_index++)
                    {
                        object value = null;
                        // NULL fields become "".
                        if (!myDbReader.IsDBNull(col_index))
                        {
                            value = myDbReader.GetValue(col_index);
                        }
                        string str = "";
                        if (value != null)
                        {
                            var type = value.GetType().ToString();

                            // Strings are kept as they are and dates become yyyy-MM-dd. Doubles
                            // use the current culture's format, for example "1,5" under a German
                            // culture. Values of any other type become "".
                            if (type.Equals("System.String"))
                            {
                                str = value.ToString();
                            }
                            else if (type.Equals("System.DateTime"))
                            {
                                var format = "yyyy-MM-dd";
                                str = ((DateTime)value).ToString(format);
                            }
                            else if (type.Equals("System.Double"))
                            {
                                str = ((Double)value).ToString();
                            }
                        }
                        // A row whose first column is empty is abandoned at once and left out, so
                        // hits without an identifier never reach the list.
                        if (col_index == 0 && str.Length == 0) { break; }
                        resultList4_line.Add(str);
                    }
                    if (resultList4_line.Count > 0)
                    {
                        resultList4_list.Add(resultList4_line);
                    }
                }
            }
            finally
            {
                // Also runs when reading throws; the exception then reaches the worker as e.Error.
                myDbReader.Close();
                myDbCommand.Dispose();
                myDbConnection.Close();
            }
            s_simple_search_DbCommand = null;
            return resultList4_list;
        }

        /// <summary>
        /// Loads one series' data block from the current DSN, records its period type and appends
        /// the block to the session cache. Every call appends, even for an identifier that is
        /// already cached; listView_label_ItemChecked looks in the cache before calling.
        /// </summary>
        public List<List<string>>
            getDataFromDB(string p_identifer, string p_periodType)
        {
            AccessDal myAccessDal = new AccessDal();
            List<List<string>> dataBlockList = new List<List<string>>();

            dataBlockList =
                myAccessDal.getDataFromDB(p_identifer, p_periodType, s_odbc_name);//ODBC

            // The first period type recorded for an identifier stays (see setPeriodTypeFromCache).
            setPeriodTypeFromCache(p_identifer, p_periodType);

            //Save Data in cache for quickly look up
            s_cache_dataGridLabelList.Add(p_identifer);
            // Each of the three cache lists receives one entry, so they stay parallel.
            s_cache_dataGridDataBlockList_list_list.Add(dataBlockList);
            s_cache_dataGridLabelODBCList.Add(s_odbc_name); //ODBC

            return dataBlockList;
        }

        /// <summary>
        /// Metadata for a comma-separated list of series headers, queried on the current DSN; used
        /// by the metadata export.
        /// </summary>
        private List<List<string>>
            getLabelMetaDataFromDB(string p_labelsStr)
        {
            AccessDal myAccessDal = new AccessDal();
            List<List<string>> dataBlockList = new List<List<string>>();
            dataBlockList =
                myAccessDal.getLabelMetaDataFromDB(p_labelsStr, s_odbc_name); //ODBC

            return dataBlockList;
        }

        //Right click on column header of datagrid
        private void dataGridView1_ColumnHeaderMouseClick(object sender,
                DataGridViewCellMouseEventArgs e)
        {
            // Only a right click opens the menu. A left click does nothing here, and since the
            // columns are NotSortable it does not sort either.
            if (e.Button == MouseButtons.Right)
            {
                string columnName
                    = this.dataGridView1.Columns[e.ColumnIndex].Name;
                if (columnName == null || columnName.Length == 0)
                {
                    return;
                }
                System.Windows.Forms.ContextMenu contextMenu_column
                    = new System.Windows.Forms.ContextMenu();
                // The caption format "Delete Column: <name>" is parsed by
                // dataGridView1Column_contexMenu_ItemClicked, which takes the text after the first
                // colon. The column name itself has the form "odbc:label".
                MenuItem columnMenuItem_sngle = new MenuItem("Delete Column: "
                                                + columnName);
                columnMenuItem_sngle.Click += new System.EventHandler(
                        this.dataGridView1Column_contexMenu_ItemClicked);
                contextMenu_column.MenuItems.Add(columnMenuItem_sngle);

                // The count leaves out the Period column.
                MenuItem columnMenuItem_all = new MenuItem("Delete all (" + (this.dataGridView1.Columns.Count - 1) + " columns)");
                columnMenuItem_all.Click += new System.EventHandler(
                        this.dataGridView1Column_contexMenu_ItemClicked);
                contextMenu_column.MenuItems.Add(columnMenuItem_all);
                // A new menu object is built on each right click, attached to the grid and shown
                // at the click point.
                this.dataGridView1.ContextMenu = contextMenu_column;
                this.dataGridView1.ContextMenu.Show(this.dataGridView1,
                                                    e.Location);
            }
        }

        /// <summary>
        /// Builds the merged date-by-series table from the parallel lists and shows it. Each
        /// visible ("v") series gives one column, and the union of their dates gives the rows. Gaps
        /// in each series' calendar between the first and the last data date are added as empty
        /// rows. Existing grid columns keep their order and widths. The result is also stored in
        /// s_dispList_excel for the exports.
        /// </summary>
        public void dataGridView1_show(List<string> p_labelList_sum,
                                        List<string> p_labelValidList,
                                        List<string> p_labelODBCList_sum,
                                        List<List<List<string>>>
                                            p_dataBlockList_list_list)
        {
            // Counts the entries not flagged "d".
            int notdeleted_num = 0;
            for (int i = 0; i < p_labelList_sum.Count; i++)
            {
                if (p_labelValidList[i] == "d")//it had been deleted
                {
                    continue;
                }
                notdeleted_num++;
            }

            // The list's sort is cleared on every redraw.
            ClearSortInListView_label();
            // With no visible series the grid is emptied, and s_dispList_excel keeps its previous
            // table.
            if (notdeleted_num == 0)
            {
                this.dataGridView1.Rows.Clear();
                this.dataGridView1.Columns.Clear();
                return;
            }

            // Brings the Data tab to the front.
            this.tabControl1.SelectedIndex = 0;

            List<List<string>> dataBlockList_two
                = new List<List<string>>();
            List<string> dataTimeStampStr_list
                    = new List<string>();
            string existingDataTimeStampStr = "";
            string periodType = "";

            for (int labelIndex = 0; labelIndex < p_labelList_sum.Count; labelIndex++)
            {
                //Cache is deleted.
                if (p_labelValidList[labelIndex] == "d")
                {
                    continue;
                }

                dataBlockList_two = p_dataBlockList_list_list[labelIndex];
                // A visible series without rows ends the redraw, and the grid keeps its previous
                // content.
                if (dataBlockList_two.Count == 0)
                {
                    return;
                }

                for (int dataBlockIndex = 0; dataBlockIndex < dataBlockList_two.Count; dataBlockIndex++)
                {
                    existingDataTimeStampStr = dataBlockList_two[dataBlockIndex][1];
                    // A date is used when it is 10 characters long or contains a hyphen, for
                    // example "2020-03-31".
                    if (!(existingDataTimeStampStr.Length == 10
                                            || existingDataTimeStampStr.IndexOf('-') != -1))
                    {
                        continue;
                    }
                    // Each distinct date once, across all visible series.
                    if (dataTimeStampStr_list.IndexOf(existingDataTimeStampStr) == -1)
                    {
                        dataTimeStampStr_list.Add(existingDataTimeStampStr);
                    }
                }
            }

            if (dataTimeStampStr_list.Count == 0)
            {
                return;
            }

            // Dates of the form yyyy-MM-dd sort in time order as strings.
            dataTimeStampStr_list.Sort();

            List<string> full_Year_list
                = new List<string>();
            List<string> less_Year_list
                        = new List<string>();


            // Distinct years, taken from the first four characters of each date.
            for (int i = 0; i < dataTimeStampStr_list.Count; i++)
            {
                existingDataTimeStampStr = dataTimeStampStr_list[i];
                string currentYear = existingDataTimeStampStr.Substring(0, 4);
                if (full_Year_list.IndexOf(currentYear) == -1)
                {
                    full_Year_list.Add(currentYear);
                }
            }


            // The year list becomes the full range from the first to the last year: 2019 and 2022
            // give 2019, 2020, 2021 and 2022.
            int minYear = Convert.ToInt32(full_Year_list[0]);
            int maxYear =
                Convert.ToInt32(full_Year_list[full_Year_list.Count - 1]);

            for (int yearValue = minYear; yearValue <= maxYear; yearValue++)
            {
                less_Year_list.Add(yearValue.ToString());
            }

            full_Year_list = less_Year_list;
            full_Year_list.Sort();

            List<string> day_list
                = new List<string>();
            List<string> month_list
                = new List<string>();

            //Full list
            List<string> loopAddedTimeStamp_list
                    = new List<string>();

            // Second pass: builds the calendar of expected dates for every visible series with a
            // known period type, across all years of the range.
            for (int labelIndex = 0; labelIndex < p_labelList_sum.Count; labelIndex++)
            {
                if (p_labelValidList[labelIndex] == "d")
                {
                    continue;
                }
                dataBlockList_two = p_dataBlockList_list_list[labelIndex];
                if (dataBlockList_two.Count == 0)
                {
                    return;
                }
                // "" for a series whose period type was never recorded; such a series adds no
                // calendar dates.
                periodType = getPeriodTypeFromCache(p_labelList_sum[labelIndex]);
                if (periodType.Length != 0)
                {
                    // The default gives one date per year, YYYY-01-01.
                    day_list = new List<string>(new string[] { "01" });
                    // Only the first character of the type is tested, in either case. A type
                    // starting with any letter other than S, Q, M, W or D keeps the yearly
                    // default.
                    month_list = new List<string>(new string[] { "01" });

                    //Semi-annual
                    if (periodType[0] == 'S' || periodType[0] == 's')
                    {
                        // Semi-annual: 01-01 and 07-01 of each year.
                        month_list = new List<string>(new string[] { "01", "07" });
                    }

                    //Quarter 
                    if (periodType[0] == 'Q' || periodType[0] == 'q')
                    {
                        // Quarterly: the first day of January, April, July and October.
                        month_list = new List<string>(new string[] { "01", "04", "07", "10" });
                    }

                    //Month
                    if (periodType[0] == 'M' || periodType[0] == 'm')
                    {
                        // Monthly: the first day of every month.
                        month_list = new List<string>(new string[] { "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12" });
                    }

                    //Week or Day
                    if (periodType[0] == 'W' || periodType[0] == 'w' || periodType[0] == 'D' || periodType[0] == 'd')
                    {
                        // Weekly and daily: every day from 1 to 31 of every month; impossible
                        // dates are dropped when the DateTime is built.
                        month_list = new List<string>(new string[] { "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12" });
                        day_list = new List<string>();
                        for (int k = 1; k <= 31; k++)
                        {
                            if (k < 10)
                            {
                                day_list.Add("0" + k.ToString());
                            }
                            else
                            {
                                day_list.Add(k.ToString());
                            }
                        }
                    }

                    for (int i = 0; i < full_Year_list.Count; i++)
                    {
                        for (int j = 0; j < month_list.Count; j++)
                        {
                            for (int k = 0; k < day_list.Count; k++)
                            {
                                DateTime time;
                                try
                                {
                                    // Combinations such as February 30 or April 31 make the
                                    // constructor throw, and the catch skips them.
                                    time = new DateTime(
                                    Int32.Parse(full_Year_list[i]), Int32.Parse(month_list[j]), Int32.Parse(day_list[k]));
                                }
                                catch
                                {
                                    continue;
                                }

                                existingDataTimeStampStr =
                                full_Year_list[i] + "-" + month_list[j] + "-"
                                    + day_list[k];

                                // Weekly series keep only Mondays. DayOfWeek.ToString gives the
                                // enum name, such as "Monday".
                                if (periodType[0] == 'W' || periodType[0] == 'w')
                                {
                                    if (!time.DayOfWeek.ToString().Equals("Monday")
                                        && !time.DayOfWeek.ToString().Equals("Montag"))
                                    {
                                        continue;
                                    }
                                }

                                // Each calendar date is collected once across all series.
                                if (loopAddedTimeStamp_list.IndexOf(existingDataTimeStampStr) == -1)
                                {
                                    loopAddedTimeStamp_list.Add(existingDataTimeStampStr);
                                }
                            }
                        }
                    }
                }
            }
            loopAddedTimeStamp_list.Sort();

            // The calendar is limited to the span of the real data dates.
            string minTimeStampStr = dataTimeStampStr_list[0];
            string maxTimeStampStr =
                dataTimeStampStr_list[dataTimeStampStr_list.Count - 1];
            // Calendar dates are taken only from the first one equal to the earliest data date
            // onward, and none after the latest. If the earliest data date is not on the calendar,
            // for example monthly data dated the 15th, no date is added. Quarterly data for
            // 2020-01-01 and 2020-10-01 gets empty rows for 2020-04-01 and 2020-07-01.
            bool set = false;
            for (int i = 0; i < loopAddedTimeStamp_list.Count; i++)
            {
                existingDataTimeStampStr = loopAddedTimeStamp_list[i];
                if (existingDataTimeStampStr.Equals(minTimeStampStr))
                {
                    set = true;
                }
                if (string.Compare(existingDataTimeStampStr, maxTimeStampStr) > 0)
                {
                    continue;
                }

                if (set)
                {
                    if (dataTimeStampStr_list.IndexOf(existingDataTimeStampStr) == -1)
                    {
                        dataTimeStampStr_list.Add(existingDataTimeStampStr);
                    }
                }
            }

            dataTimeStampStr_list.Sort();
            // The header row starts with "Period"; the export code and the generated macros search
            // for this word.
            dataTimeStampStr_list.Insert(0, "Period");

            //define something
            List<List<string>> dispList_two = new List<List<string>>();
            List<string> dispList_one = new List<string>();
            List<string> emptyDispList_one = new List<string>();
            //new column : row
            for (int dataTimeStampIndex = 0;
                    dataTimeStampIndex < dataTimeStampStr_list.Count;
                        dataTimeStampIndex++)
            {
                // One row per date, with the date as its first cell; a column per series is
                // appended below.
                dispList_one = new List<string>();
                dispList_one.Add(dataTimeStampStr_list[dataTimeStampIndex]);
                dispList_two.Add(dispList_one);
            }

            // Column position among the visible series only; hidden entries do not take a column.
            int labelIndex_disp = -1;

            for (int labelIndex = 0; labelIndex < p_labelList_sum.Count; labelIndex++)
            {
                if (p_labelValidList[labelIndex] == "d")
                {
                    continue;
                }

                labelIndex_disp++;

                dataBlockList_two = p_dataBlockList_list_list[labelIndex];
                //Column Header
                for (int i = 0; i < dispList_two.Count; i++)
                {
                    // Header "odbc:label" in row 0, and "" in every other row of the new column.
                    string odbcaddseries = p_labelODBCList_sum[labelIndex];
                    if (i == 0)
                    {
                        dispList_two[i].Add(odbcaddseries + ":" + p_labelList_sum[labelIndex]);
                    }
                    else
                    {
                        dispList_two[i].Add("");
                    }
                }

                for (int dataBlockIndex = 0; dataBlockIndex < dataBlockList_two.Count;
                        dataBlockIndex++)
                {
                    existingDataTimeStampStr = dataBlockList_two[dataBlockIndex][1];

                    // The value at index 2 goes into the row of its date; a value whose date was
                    // filtered out above is dropped.
                    int indexint = dataTimeStampStr_list.IndexOf(existingDataTimeStampStr);
                    if (indexint != -1)
                    {
                        //the rows as timestampindex, the column is the row count
                        dispList_two[indexint][labelIndex_disp + 1] =
                            dataBlockList_two[dataBlockIndex][2];

                    }
                }
            }

            if (dispList_two.Count != 0)
            {
                List<string> columnNameList = new List<string>();
                // The grid's current columns, read before it is cleared, supply the order and
                // widths to keep.
                int columnCount = this.dataGridView1.Columns.Count;

                int[] columnWidthList = new int[columnCount + 1];

                for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    columnWidthList[columnIndex]
                        = this.dataGridView1.Columns[columnIndex].Width;
                    columnNameList.Add(this.dataGridView1.Columns[columnIndex].Name);
                }

                // Stored here as well, so the early return below still leaves the new table for
                // the exports.
                s_dispList_excel = dispList_two;

                List<string> columnHeaderNameList = dispList_two[0];
                List<int> columnHeaderIndex_int_sort = new List<int>();
                for (int i = 0; i < columnHeaderNameList.Count; i++)
                {
                    columnHeaderIndex_int_sort.Add(-1);
                }
                int columnHeaderIndex = 0;
                // For each current grid column found in the new header, its position there is
                // written into the next slot; the remaining slots stay −1.
                for (int i = 0; i < columnNameList.Count; i++)
                {
                    int index_ints = columnHeaderNameList.IndexOf(columnNameList[i]);
                    if (index_ints != -1)
                    {
                        columnHeaderIndex_int_sort[columnHeaderIndex++] =
                            index_ints;
                    }
                }

                // When every slot is filled and the counts match, the grid has the same columns,
                // so it is left as it is and only made visible.
                if (columnHeaderIndex_int_sort.IndexOf(-1) == -1)
                {
                    if (columnNameList.Count == columnHeaderNameList.Count)//columns has changed, data must refresh
                    {
                        this.dataGridView1.Visible = true;
                        return;
                    }
                }

                List<List<string>> dispList_two_sort
                    =
                    new List<List<string>>();


                List<string> dataRowList = new List<string>();
                // New column order: first the current grid columns in their grid order, then, for
                // each slot still at −1, the new table's column at that slot's position. Grid
                // Period, s:A, s:B and new header Period, s:A, s:B, s:C give slots [0,1,2,−1] and
                // the order Period, s:A, s:B, s:C.
                for (int rowDataIndex = 0; rowDataIndex < dispList_two.Count;
                    rowDataIndex++)
                {
                    dataRowList = dispList_two[rowDataIndex];
                    dispList_one = new List<string>();
                    for (int columnHeaderIndex2 = 0;
                            columnHeaderIndex2 < columnHeaderIndex_int_sort.Count;
                                columnHeaderIndex2++)
                    {
                        if (columnHeaderIndex_int_sort[columnHeaderIndex2] != -1)
                        {
                            dispList_one.Add(dataRowList[
                                columnHeaderIndex_int_sort[columnHeaderIndex2]]);
                        }
                    }

                    for (int columnHeaderIndex2 = 0;
                            columnHeaderIndex2 < columnHeaderIndex_int_sort.Count;
                                columnHeaderIndex2++)
                    {
                        if (columnHeaderIndex_int_sort[columnHeaderIndex2] == -1)
                        {
                            dispList_one.Add(dataRowList[columnHeaderIndex2]);
                        }

                    }
                    dispList_two_sort.Add(dispList_one);
                }

                dispList_two = dispList_two_sort;
                // The exports see the table in the same column order as the grid.
                s_dispList_excel = dispList_two;

                //Find the max number of values
                columnHeaderNameList = dispList_two[0];
                int max_total_len = 0;
                int max_length_of_list = 0;
                bool log = false;
                // Counts columns up to a cap. On the 652nd column the count is 651 and log becomes
                // true, so at most 651 columns (Period plus 650 series) are displayed.
                for (int i = 0; i < columnHeaderNameList.Count; i++)
                {
                    int max_len = 0;//sum len of value
                    for (int j = 0; j < dispList_two.Count; j++)
                    {
                        max_len += dispList_two[j][i].Length;
                    }
                    max_total_len += max_len;


                    if (max_length_of_list > 650)
                    {
                        log = true; break;
                    }
                    else { max_length_of_list++; }
                }


                // The grid is rebuilt from scratch on every redraw that changes its columns.
                this.dataGridView1.Rows.Clear();
                this.dataGridView1.Columns.Clear();

                // Columns are created through ColumnCount and named below, not generated from a
                // data source.
                this.dataGridView1.AutoGenerateColumns = false;

                //Modified for visulization
                int columnCount_new = columnHeaderNameList.Count;
                // Without the cap, the grid gets as many columns as the last row has cells. That
                // equals the header length, because every row received one cell per series.
                if (!log) { this.dataGridView1.ColumnCount = dataRowList.Count; } else { this.dataGridView1.ColumnCount = max_length_of_list; columnCount_new = max_length_of_list; }

                for (int columnIndex = 0; columnIndex < columnCount_new; columnIndex++)
                {
                    string columnName = columnHeaderNameList[columnIndex];
                    this.dataGridView1.Columns[columnIndex].Name = columnName;
                    // Each column's Tag records the DSN selected at the time of drawing.
                    this.dataGridView1.Columns[columnIndex].Tag = s_odbc_name;
                    // Columns are not sortable, so a header click never reorders the dates.
                    this.dataGridView1.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
                    // Old widths are reapplied by position, so a column takes the width of
                    // whichever column stood there before.
                    if (columnIndex < columnCount)
                    {
                        this.dataGridView1.Columns[columnIndex].Width =
                        columnWidthList[columnIndex];
                    }
                    // Value columns are right-aligned; the Period column keeps the default
                    // alignment.
                    if (columnIndex != 0)
                    {
                        this.dataGridView1.Columns[columnName]
                            .DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleRight;
                    }
                }
                // Hiding the grid and switching off column auto-sizing while rows are added avoids
                // a relayout after every row.
                dataGridView1.SuspendLayout();
                this.dataGridView1.Visible = false;
                foreach (DataGridViewColumn c in dataGridView1.Columns)
                    c.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

                for (int i = 1; i < dispList_two.Count; i++)
                {
                    string[] dataValueStr_array = dispList_two[i].ToArray();
                    // Rows are cut to the capped column count; the exports still use the full
                    // table in s_dispList_excel.
                    if (log)
                    {
                        string[] dataValueStr_array_log = new string[max_length_of_list];
                        int counter = 0;
                        for (counter = 0; counter < max_length_of_list; counter++)
                        {
                            dataValueStr_array_log[counter] = dataValueStr_array[counter];
                        }
                        dataValueStr_array = dataValueStr_array_log;
                    }
                    this.dataGridView1.Rows.Add(dataValueStr_array);
                }
                // Appended to the current status text on every capped redraw.
                if (log)
                {
                    this.statusPanel.Text = this.statusPanel.Text +
                    " Attention: only " + (max_length_of_list - 1) + " time series are displayed. Any export includes all selected time series.";
                }

                this.dataGridView1.Visible = true;
                dataGridView1.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Parses the menu text. "Delete Column: syteria:ABC" gives odbc "syteria" and label "ABC". The
        /// series is unchecked in the list if it appears there; otherwise it is marked "d"
        /// directly. Then the grid is redrawn.
        /// </summary>
        private void dataGridView1Column_contexMenu_ItemClicked(
                                    object sender, EventArgs e)
        {
            string choice = ((System.Windows.Forms.MenuItem)sender).Text;

            if (choice == null || choice.Length == 0)
            {
                return;
            }
            if (choice.Equals("Cancel"))
            {
                return;
            }
            //choose single  "Delete Column: " +columnName
            string single_selectedColunmnStr = "";

            // "Delete all" asks once, then unchecks every checked list item and empties the four
            // grid lists and the grid.
            if (choice.StartsWith("Delete all"))
            {
                DialogResult result = MessageBox.Show("Really delete all columns?",
                                    "Confirm delete",
                                    MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)
                {
                    // Each uncheck runs listView_label_ItemChecked, which flags the entry "d" and
                    // redraws, before the lists are emptied below.
                    for (int i = 0; i < this.listView_label.Items.Count; i++)
                    {
                        if (this.listView_label.Items[i].Checked)
                        {
                            this.listView_label.Items[i].Checked = false;
                        }
                    }
                    //delete cache
                    this.s_dataGridLabelList.Clear();
                    // Because the lists are cleared as a whole, series that are not in the current
                    // list, for example from another source, go as well.
                    this.s_dataGridLabelValidList.Clear();
                    this.s_dataGridLabelODBCList.Clear();
                    this.s_dataGridDataBlockList_list_list.Clear();
                    this.dataGridView1.Rows.Clear();
                    this.dataGridView1.Columns.Clear();
                    return;
                }
            }
            else
            {
                // The first colon ends the "Delete Column" prefix: "Delete Column: db2:XYZ" leaves
                // "db2:XYZ".
                int indexint = choice.IndexOf(':');
                if (indexint != -1)
                {
                    single_selectedColunmnStr = choice.Substring(indexint + 1).Trim();
                }
                if (single_selectedColunmnStr.Length == 0)
                {
                    return;//cancel
                }

                DialogResult result = MessageBox.Show("Really delete column: "
                                        + single_selectedColunmnStr + "?",
                                        "Confirm delete",
                                        MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)//delete it now...
                {
                    bool hadDeleted = false;
                    string odbcName = "";
                    string columnHeaderStr = single_selectedColunmnStr;
                    int startint = 0;
                    indexint = 0;

                    // The second split separates DSN from label. A name without a colon keeps the
                    // whole text as the label and an empty DSN.
                    indexint = columnHeaderStr.IndexOf(':', startint);
                    if (indexint >= 0)
                    {
                        columnHeaderStr = single_selectedColunmnStr.Substring(indexint - startint + 1).Trim();
                        odbcName = single_selectedColunmnStr.Substring(startint, indexint - startint).Trim();
                    }

                    for (int i = 0; i < this.listView_label.Items.Count; i++)
                    {
                        // Case-sensitive match on the item's Name; only a checked item counts.
                        if (this.listView_label.Items[i].Name.Equals(columnHeaderStr))
                        {
                            if (this.listView_label.Items[i].Checked)
                            {
                                // Unchecking runs listView_label_ItemChecked, which flags the
                                // entry and redraws; the redraw below repeats that.
                                this.listView_label.Items[i].Checked = false;
                                hadDeleted = true;
                                break;
                            }

                        }
                    }
                    if (!hadDeleted)
                    {
                        // The series is not checked in the current list, for example it came from
                        // another search or source. The entry is flagged directly, by label and by
                        // the DSN taken from the column header.
                        indexint = getIndexOfMultiList(this.s_dataGridLabelList, columnHeaderStr,
                                                       this.s_dataGridLabelODBCList, odbcName);
                        if (indexint != -1)
                        {
                            this.s_dataGridLabelValidList[indexint] = "d";
                        }
                    }

                    this.dataGridView1_show(s_dataGridLabelList,
                                    s_dataGridLabelValidList,
                                    s_dataGridLabelODBCList,
                                    s_dataGridDataBlockList_list_list);
                    return;
                }
            }
        }

        public void search_input_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts the search as if the go button were clicked; focus moves to the button
            // first.
            if (e.KeyCode == Keys.Return)
            {
                this.simple_search_go.Focus();
                this.simple_search_go_Btn_Click(sender, e);
            }
        }

        public void SYTERIAClientUserInterface_Resize(object sender,
                                                    EventArgs e)
        {
        }

        /// <summary>
        /// Builds a new right-click menu each time, with the current item count in each caption.
        /// listView_label_contexMenu_ItemClicked tells the items apart by the start of their text.
        /// </summary>
        private void listView_label_MouseClick(object sender,
                    System.Windows.Forms.MouseEventArgs e)
        {
            var list = sender as ListView;
            if (e.Button == MouseButtons.Right)
            {
                System.Windows.Forms.ContextMenu contextMenu_column
                    = new System.Windows.Forms.ContextMenu();
                MenuItem seleclALLItem = new MenuItem("Select all ("
                            + this.listView_label.Items.Count + " time series)");
                seleclALLItem.Click += new System.EventHandler(
                        this.listView_label_contexMenu_ItemClicked);
                contextMenu_column.MenuItems.Add(seleclALLItem);

                MenuItem deseleclALLItem = new MenuItem("Deselect all ("
                            + this.listView_label.Items.Count + " time series)");
                deseleclALLItem.Click += new System.EventHandler(
                        this.listView_label_contexMenu_ItemClicked);
                contextMenu_column.MenuItems.Add(deseleclALLItem);


                MenuItem deleAllItem = new MenuItem("Delete all ("
                + this.listView_label.Items.Count + " time series)");
                deleAllItem.Click += new System.EventHandler(
                        this.listView_label_contexMenu_ItemClicked);
                contextMenu_column.MenuItems.Add(deleAllItem);

                // The menu is attached and shown at the click point; listView_label_MouseDown
                // detaches it at the next mouse press.
                this.listView_label.ContextMenu = contextMenu_column;
                this.listView_label.ContextMenu.Show(list,
                                                    e.Location);
            }
        }

        /// <summary>
        /// Carries out a choice from the list's right-click menu, then replaces the menu with an
        /// empty one.
        /// </summary>
        private void listView_label_contexMenu_ItemClicked(object sender, EventArgs e)
        {
            string choice = ((System.Windows.Forms.MenuItem)sender).Text;
            if (choice == null || choice.Length == 0)
            {
                this.listView_label.ContextMenu = new ContextMenu();
                return;
            }
            if (!choice.Equals("Cancel"))
            {
                if (choice.StartsWith("Select all"))
                {
                    // Ticking select-all runs selectAll_CheckedChanged, which checks every item;
                    // nothing happens if the box was already ticked.
                    this.selectAll.Checked = true;
                }
                else if (choice.StartsWith("Deselect all"))
                {
                    this.selectAll.Checked = false;
                }
                else if (choice.StartsWith("Delete all"))
                {
                    // Removes only the list's items and columns; the grid and its parallel lists
                    // stay unchanged.
                    ClearSortInListView_label();
                    this.listView_label.Clear();
                }
            }
            // An empty ContextMenu shows nothing, so the old menu with its stale counts cannot
            // appear on its own.
            this.listView_label.ContextMenu = new ContextMenu();
        }

        /// <summary>
        /// Sorts the list by the clicked column, reversing the direction on repeated clicks, while
        /// leaving check states and the horizontal scroll position unchanged.
        /// </summary>
        private void listView_label_ColumnClick(object sender,
                                ColumnClickEventArgs e)
        {
            this.sort_in_progress = true;

            // Saved before sorting, because the re-sort scrolls the list.
            this._hScrollValue = GetScrollPos(this.listView_label.Handle, SB_HORZ);

            // Scrolls to the first item before sorting.
            if (listView_label.Items.Count > 0)
            {
                this.listView_label.TopItem = listView_label.Items[0];
            }

            // The header text is passed to the comparer together with the column index and the
            // direction.
            string columnHeader = this.listView_label.Columns[e.Column].Text;

            if (e.Column != sortColumn)
            {
                // Set the sort column to the new column.
                sortColumn = e.Column;
                // Set the sort order to ascending by default.
                this.listView_label.Sorting = SortOrder.Ascending;
            }
            else
            {
                // Determine what the last sort order was and change it.
                if (this.listView_label.Sorting == SortOrder.Ascending)
                    this.listView_label.Sorting = SortOrder.Descending;
                else
                    this.listView_label.Sorting = SortOrder.Ascending;
            }

            // Call the sort method to manually sort.
            this.listView_label.ListViewItemSorter = new ListViewItemComparer(e.Column, columnHeader, this.listView_label.Sorting);
            // Setting ListViewItemSorter sorts the list at once; afterwards the header gets the
            // sort-direction icon.
            ListViewExtensions.SetSortIcon(this.listView_label, e.Column, listView_label.Sorting);

            // Scrolls back by the difference between the saved and the current position.
            RecoverHorizontalScroll();
            this.sort_in_progress = false;
        }


        /// <summary>
        /// Ends the application's message loop. The designer also makes this button the form's
        /// CancelButton, but ProcessDialogKey keeps Escape from triggering it.
        /// </summary>
        private void SYTERIAClient_exit_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Detaches the last right-click menu on any mouse press; listView_label_MouseClick
        /// attaches a new one for right clicks.
        /// </summary>
        private void listView_label_MouseDown(object sender, MouseEventArgs e)
        {
            this.listView_label.ContextMenu = new ContextMenu();
        }


        /// <summary>
        /// Checks or unchecks every list item to match the box, with a progress bar, and redraws
        /// the grid once at the end. The item changes go through listView_label_ItemChecked with
        /// s_cache_current_select_all_clicked set, so they only update the parallel lists.
        /// </summary>
        private void selectAll_CheckedChanged(object sender, EventArgs e)
        {


            if (this.selectAll.Checked)
            {
                // Ticking the box with an empty list is refused. The box is unticked again, which
                // re-enters this handler with the box off.
                if (this.listView_label.Items.Count == 0)
                {
                    MessageBox.Show("No item is availabe to select!",
                                    "SYTERIA-Client Info.",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.selectAll.Checked = false;
                    return;
                }
            }

            this.progressBar.Visible = true;
            this.progressBar.Value = 0;
            // Step per item: with 3 items each adds 33.3, so the rounded-up values 34, 67 and 100
            // are shown.
            float progressPart2 = 100f / this.listView_label.Items.Count;
            float progressPart1 = 0f;
            int progress = 0;

            this.s_cache_current_select_all_clicked = true;
            for (int i = 0; i < this.listView_label.Items.Count; i++)
            {
                // Only items whose state differs are changed, so items already in the right state
                // raise no ItemChecked event.
                if (this.selectAll.Checked)
                {
                    if (!this.listView_label.Items[i].Checked)
                    {
                        this.listView_label.Items[i].Checked = true;
                    }
                }
                else
                {
                    if (this.listView_label.Items[i].Checked)
                    {
                        this.listView_label.Items[i].Checked = false;
                    }
                }

                progressPart1 += progressPart2;
                int progress_new = (int)System.Math.Ceiling(progressPart1);
                // Keeps the window responsive and painting during long runs; each newly checked
                // item can cause a database query.
                Application.DoEvents();
                if (progress_new != progress)
                {
                    progress = progress_new;
                    // Rounding up a float sum can exceed 100 on the last item; such a value is not
                    // assigned to the bar.
                    if (progress <= 100)
                    {
                        this.progressBar.Value = progress;
                    }
                }
                progressBar_Click(sender, e);
            }

            this.progressBar.Value = 100;
            progressBar_Click(sender, e);
            // One redraw covers all the changes made above.
            dataGridView1_show(s_dataGridLabelList,
                                    s_dataGridLabelValidList,
                                    s_dataGridLabelODBCList,
                                    s_dataGridDataBlockList_list_list);

            this.s_cache_current_select_all_clicked = false;

            this.progressBar.Value = 0;
            this.progressBar.Visible = false;
        }

        /// <summary>
        /// DoDragDrop blocks until the drop ends, so privateDrag is true exactly while an item of
        /// this list is being dragged.
        /// </summary>
        private void listView_label_ItemDrag(object sender, ItemDragEventArgs e)
        {
            privateDrag = true;
            DoDragDrop(e.Item, DragDropEffects.Copy);
            privateDrag = false;
        }

        /// <summary>
        /// Only drags started in this list are accepted; a drag from outside gets no effect and
        /// cannot be dropped.
        /// </summary>
        private void listView_label_DragEnter(object sender, DragEventArgs e)
        {
            if (privateDrag)
            {
                e.Effect = e.AllowedEffect;
            }
        }

        /// <summary>
        /// Moves the dragged item to the position of the item under the cursor; dropping on empty
        /// space does nothing.
        /// </summary>
        private void listView_label_DragDrop(object sender, DragEventArgs e)
        {
            Point cp = listView_label.PointToClient(new Point(e.X, e.Y));
            ListViewHitTestInfo hit = listView_label.HitTest(cp);
            if (hit.Item != null)
            {
                ListViewItem dragitem = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
                MoveInListView(dragitem.Index, hit.Item.Index);
            }

        }
        /// <summary>
        /// Moves the item from indexA to indexB.
        /// </summary>
        private void MoveInListView(int indexA, int indexB)
        {
            // Remove, then insert. Moving an item down places it after the target, since the items
            // behind the removed one shift up: [a,b,c,d] with indexA 1 and indexB 3 gives
            // [a,c,d,b]. Moving it up places it before the target.
            ListViewItem movedItem = listView_label.Items[indexA];
            listView_label.Items.Remove(movedItem);
            listView_label.Items.Insert(indexB, movedItem);
        }

        private void tabControl1_Selected(object sender, TabControlEventArgs e)
        {
        }

        //20180704 Contextmenu items clicked > new implementation
        private void meta_contextMenuStrip_writeToExcel_ItemClicked(
                                    object sender,
                                        ToolStripItemClickedEventArgs e)
        {
            // Exports metadata for the grid's series. The series headers are sent to the database,
            // and the returned table is turned so that each metadata field becomes a row and each
            // series a column. Source prefixes are handled as for data, a time-stamp trailer is
            // added, and writeToExcel writes the result with export type "meta".
            string choice = e.ClickedItem.Text;
            // The menu is closed before the long-running export starts.
            this.meta_contextMenuStrip_writeToExcel.Close();

            int data_dispList_excel_Count = s_dispList_excel.Count;
            List<string> dataHeaderStr_list = new List<string>();
            string odbcName = s_odbc_name;
            string columnHeader_single = "";
            // Joins the grid headers after "Period" with commas: Period, s:A, s:B gives "s:A,s:B".
            if (data_dispList_excel_Count > 0)
            {
                dataHeaderStr_list = s_dispList_excel[0];
                if (dataHeaderStr_list.Count > 1)
                {
                    for (int i = 1; i < dataHeaderStr_list.Count; i++)
                    {
                        if (columnHeader_single.Length == 0)
                        {
                            columnHeader_single = dataHeaderStr_list[i];
                        }
                        else
                        {
                            columnHeader_single = columnHeader_single + "," + dataHeaderStr_list[i];
                        }
                    }
                }
            }

            List<List<string>> p_distList = new List<List<string>>();
            List<List<string>> metaResult_list = new List<List<string>>();
            {
                //retrieves the metadata for relevant time series identifer by user from syteria
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                metaResult_list = getLabelMetaDataFromDB(columnHeader_single);
                // An empty result ends the export with a message.
                if (metaResult_list.Count == 0)
                {
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    MessageBox.Show("No meta is available!",
                        "SYTERIA-Client Info.",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            dataHeaderStr_list = new List<string>();
            // The number of fields in the first result row sets how many output rows there are;
            // every result row has to have at least that many fields.
            int countAll = metaResult_list[0].Count;
            List<string> odbc_name_all_list = new List<string>();
            // Collects the source prefix from the first field of each result row after the first.
            for (int i = 0; i < metaResult_list.Count; i++)
            {
                string headerTitle_long = metaResult_list[i][0];
                if (i > 0)
                {
                    // look for colon in string. 
                    int colonPos = -1;
                    int startPos = 0;
                    colonPos = headerTitle_long.IndexOf(':', startPos);
                    if (colonPos >= 0)
                    {
                        // everything from startPos until colonPos is the name 
                        // everything after colonPos is the identifier we are about to label
                        // get name and trim any trailing spaces
                        string odbcany = headerTitle_long.Substring(startPos, colonPos - startPos).Trim();
                        odbc_name_all_list.Add(odbcany);
                    }
                }
            }
            // One entry per source. Fewer than two entries means all series share one source, or
            // none has a prefix.
            odbc_name_all_list = odbc_name_all_list.Distinct().ToList();

            // Transpose: output row k holds field k of every result row. A result of 3 rows with 5
            // fields becomes 5 rows of 3 cells, and field 0, the series header, forms the first
            // output row.
            for (int metadataLabel_index = 0; metadataLabel_index < countAll; metadataLabel_index++)
            {
                dataHeaderStr_list = new List<string>();
                for (int metadataRowLabel_index = 0; metadataRowLabel_index < metaResult_list.Count; metadataRowLabel_index++)
                {
                    string headerTitle = metaResult_list[
                                            metadataRowLabel_index][metadataLabel_index];

                    // Only the first output row, and only its series cells, carry "odbc:label"
                    // text to split.
                    if (metadataLabel_index == 0 && metadataRowLabel_index > 0)
                    {
                        // look for colon in string. 
                        int colonPos = -1;
                        int startPos = 0;
                        colonPos = headerTitle.IndexOf(':', startPos);
                        if (colonPos >= 0)
                        {
                            // everything from startPos until colonPos is the name 
                            // everything after colonPos is the identifier we are about to label
                            // get name and trim any trailing spaces
                            string headerTitleuc = headerTitle.Substring(startPos, colonPos - startPos).Trim();

                            // The "odbc:" prefix is removed only when all series come from fewer
                            // than two sources. With the predefined macro, only a "syteria" prefix is
                            // removed. The last prefix seen becomes the ODBC name passed to
                            // writeToExcel.
                            if (odbc_name_all_list.Count < 2)
                            {
                                if (s_predefinedmacro == 1)
                                {
                                    if (headerTitleuc.Equals("syteria", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        headerTitle = headerTitle.Substring(colonPos - startPos + 1).Trim();
                                    }
                                }
                                else
                                {
                                    headerTitle = headerTitle.Substring(colonPos - startPos + 1).Trim();
                                }

                            }
                            // Any non-empty prefix becomes the DSN passed on; with several series
                            // the last one wins.
                            if (headerTitleuc != null && headerTitleuc.Length != 0)
                            {
                                odbcName = headerTitleuc;
                            }

                        }
                    }
                    dataHeaderStr_list.Add(headerTitle);
                }
                p_distList.Add(dataHeaderStr_list);
            }

            // Trailer rows: empty, time stamp, empty. writeToExcel relies on these three rows when
            // it derives the period of a data export.
            p_distList.Add(new List<string>());
            dataHeaderStr_list = new List<string>();
            string time_stamp = s_SystemDateFormatShort + "  "
                                    + s_SystemDateFormatLang;
            // The time stamp uses the fixed format yyyy-MM-dd, HH:mm:ss.
            time_stamp = "Extracted from SYTERIA - "
                            + "BRAROLIX Data System, "
                            + DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss");
            dataHeaderStr_list.Add(time_stamp);
            p_distList.Add(dataHeaderStr_list);
            p_distList.Add(new List<string>());

            writeToExcel(p_distList,
                            "meta",
                            choice,
                            odbcName,
                            sender, e);



            // The wait cursor set above is reset after writeToExcel returns, including after it
            // has reported an error.
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }

        //20180704 Contextmenu items clicked > new implementation
        private void data_contextMenuStrip_writeToExcel_ItemClicked(
                                    object sender,
                                        ToolStripItemClickedEventArgs e)
        {
            // Exports the table held in s_dispList_excel, after adjusting its header row, followed
            // by the three trailer rows.
            string choice = e.ClickedItem.Text;
            this.data_contextMenuStrip_writeToExcel.Close();

            List<List<string>> p_distList = new List<List<string>>();
            List<string> p_distList_consider = new List<string>();

            int data_dispList_excel_Count = s_dispList_excel.Count;
            string odbcName = s_odbc_name;
            // The rows added to p_distList are the same list objects held in s_dispList_excel. The
            // header rewrites below therefore also change the table kept for later exports.
            for (int i = 0; i < data_dispList_excel_Count; i++)
            {
                p_distList_consider = new List<string>();
                p_distList_consider = s_dispList_excel[i];
                if (i == 0 && p_distList_consider.Count > 1)
                {
                    List<string> listofheader = new List<string>();
                    for (int j = 1; j < p_distList_consider.Count; j++)
                    {
                        // The distinct prefixes of the header cells decide whether prefixes can be
                        // stripped.
                        if (p_distList_consider[j] != null && p_distList_consider[j].Length > 0)
                        {

                            //COlon, appended ODBC ID, ts id
                            string cachedLongString = p_distList_consider[j];

                            // look for colon in string. 
                            int colonPos = -1;
                            int startPos = 0;
                            colonPos = cachedLongString.IndexOf(':', startPos);
                            if (colonPos >= 0)
                            {
                                // everything from startPos until colonPos is the name 
                                // everything after colonPos is the identifier we are about to label
                                // get name and trim any trailing spaces
                                string cachedLongStringuc = p_distList_consider[j].Substring(startPos, colonPos - startPos).Trim();
                                listofheader.Add(cachedLongStringuc);
                            }
                        }
                    }

                    // Fewer than two distinct prefixes means one common source, or none.
                    listofheader = listofheader.Distinct().ToList();
                    for (int j = 1; j < p_distList_consider.Count; j++)
                    {
                        string headerString = p_distList_consider[j];
                        // A header without a colon keeps the current DSN as its source.
                        string singleODBCName = s_odbc_name;
                        int indexint = 0;
                        int lastindexint = 0;

                        indexint = headerString.IndexOf(':', lastindexint);
                        if (indexint >= 0)
                        {
                            // "db2:XYZ" splits into source "db2" and label "XYZ".
                            singleODBCName = headerString.Substring(lastindexint, indexint - lastindexint).Trim();
                            headerString = headerString.Substring(indexint - lastindexint + 1).Trim();
                            // Same prefix rule as the metadata export: strip only when there are
                            // fewer than two sources, and with the predefined macro only a "syteria"
                            // prefix.
                            if (listofheader.Count < 2)
                            {
                                if (s_predefinedmacro == 1)
                                {
                                    if (singleODBCName.Equals("syteria", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        p_distList_consider[j] = headerString;
                                    }
                                }
                                else
                                {
                                    p_distList_consider[j] = headerString;
                                }

                            }
                            // The last non-empty prefix becomes the DSN passed to writeToExcel and
                            // into a generated macro.
                            if (singleODBCName != null && singleODBCName.Length != 0)
                            {
                                odbcName = singleODBCName;
                            }
                        }
                        else
                        {
                            // With the predefined macro and a current source other than "syteria", a
                            // header without a prefix gets the source prefix.
                            if (s_predefinedmacro == 1 && !singleODBCName.Equals("syteria", StringComparison.CurrentCultureIgnoreCase))
                            {
                                p_distList_consider[j] = singleODBCName + ":" + headerString;

                            }
                        }

                    }
                }
                p_distList.Add(p_distList_consider);
            }

            // Same three trailer rows as the metadata export; writeToExcel reads the last data row
            // four rows from the end.
            p_distList.Add(new List<string>());
            p_distList_consider = new List<string>();
            string time_stamp = s_SystemDateFormatShort + "  "
                                    + s_SystemDateFormatLang;
            time_stamp = "Extracted from SYTERIA - "
                            + "BRAROLIX Data System, "
                            + DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss");
            p_distList_consider.Add(time_stamp);
            p_distList.Add(p_distList_consider);
            p_distList.Add(new List<string>());


            // "data" makes writeToExcel take the period from the first and the last date rows.
            writeToExcel(p_distList,
                            "data",
                            choice,
                            odbcName,
                            sender, e);
        }

        //20180704 Contextmenu items clicked > new implementation
        private void pivot_contextMenuStrip_writeToExcel_ItemClicked(
                                    object sender,
                                        ToolStripItemClickedEventArgs e)
        {
            // Builds a pivot export. For each series column of s_dispList_excel it queries pivot
            // rows and collects them under one header. It then removes the day column when no
            // series needs it, optionally moves the value column to the end, and strips source
            // prefixes when all series come from one source. Finally it appends the trailer and
            // calls writeToPivot.
            string choice = e.ClickedItem.Text;
            this.pivot_contextMenuStrip_writeToExcel.Close();

            // Same guard as DatatoPivot_Click, checked again when the menu item is clicked.
            int columnNumber = this.dataGridView1.ColumnCount;
            int rowNumber = this.dataGridView1.RowCount;
            if (columnNumber == 0 || rowNumber == 0)
            {
                MessageBox.Show("No data selected!\n\n",
                                    "SYTERIA-Client Info.",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                return;
            }

            List<List<string>> dataAll_list =
                new List<List<string>>();
            List<string> dataHeaderStr_list_inner =
                new List<string>();
            List<string> dataHeaderStr_list_pivot =
                new List<string>();
            List<string> dataHeaderStr_list_local =
                new List<string>();

            if (columnNumber != 0 && rowNumber != 0)
            {
                dataHeaderStr_list_local =
                    s_dispList_excel[0];
                columnNumber = dataHeaderStr_list_local.Count;
                for (int headerStr_list_index = 1;
                        headerStr_list_index < columnNumber;
                            headerStr_list_index++)
                {
                    string headerString =
                        dataHeaderStr_list_local[
                            headerStr_list_index];
                    dataHeaderStr_list_inner.Add(headerString);
                }

                if (dataHeaderStr_list_inner.Count == 0)
                {
                    return;
                }

                progressBar.Visible = true;
                progressBar.Value = 0;
                float progressPart2 = 50f / dataHeaderStr_list_inner.Count;
                float progressPart1 = 0f;
                int progress = 0;
                bool periodNameNeedsReplace = false;
                for (int headerStr_list_index = 0;
                        headerStr_list_index < dataHeaderStr_list_inner.Count;
                            headerStr_list_index++)
                {
                    string headerString =
                        dataHeaderStr_list_inner[headerStr_list_index];

                    dataHeaderStr_list_local =
                        new List<string>();

                    Application.DoEvents();
                    string odbcName = s_odbc_name;
                    string identifierStr = headerString;
                    int indexint = 0;
                    int lastindexint = 0;

                    indexint = identifierStr.IndexOf(':', lastindexint);
                    if (indexint >= 0)
                    {
                        odbcName = headerString.Substring(lastindexint, indexint - lastindexint).Trim();
                        identifierStr = headerString.Substring(indexint - lastindexint + 1).Trim();
                    }


                    AccessDal myAccessDal = new AccessDal();
                    List<object> dataResult_list = new List<object>();

                    dataResult_list
                        = myAccessDal.getPivotDataFromDB(
                                    identifierStr,
                                    headerString,
                                    dataHeaderStr_list_pivot, odbcName);

                    if (dataResult_list.Count >= 3)
                    {
                        dataHeaderStr_list_pivot
                                = (List<string>)dataResult_list[0];
                        dataAll_list.AddRange((List<List<string>>)dataResult_list[1]);

                        string periodType = (string)dataResult_list[2];
                        //Check Tag and replace Wert in columns name. 
                        //Pivot must be filter phrase:Tag
                        //First character has to be 't', 'T','w', 'W','d','D'
                        if (periodType.Length != 0 && (periodType[0] == 'W' || periodType[0] == 'w' || periodType[0] == 'D' || periodType[0] == 'd' || periodType[0] == 'T' || periodType[0] == 't'))
                        {
                            periodNameNeedsReplace = true;
                        }

                        progressPart1 += progressPart2;
                        int progress_new = (int)progressPart1;
                        if (progress_new != progress)
                        {
                            progress = progress_new;
                            if (progress <= 100)
                            {
                                this.progressBar.Value = progress;
                            }
                        }
                        progressBar_Click(sender, e);
                    }
                }

                //Replace columns name based on retrieved pivot data:append "values" to "macrobondtimeseries"
                dataAll_list.Insert(0, dataHeaderStr_list_pivot);

                if (dataAll_list.Count > 0)
                {
                    //Check tag
                    if (!periodNameNeedsReplace)
                    {
                        int tagColumnNumber = -1;
                        for (int i = 0; i < dataAll_list.Count; i++)
                        {
                            dataHeaderStr_list_inner = dataAll_list[i];
                            //Find "Tag" and delete it. Should exist only once
                            if (i == 0)
                            {
                                tagColumnNumber = dataHeaderStr_list_inner.IndexOf("Tag");
                            }

                            if (tagColumnNumber != -1)
                            {
                                dataHeaderStr_list_inner.RemoveAt(tagColumnNumber);
                                dataAll_list[i] = dataHeaderStr_list_inner;
                            }
                        }
                    }
                    int containsWertcolumnIndex = dataHeaderStr_list_pivot.IndexOf("Wert");
                    int columnheaderidxcache = dataHeaderStr_list_pivot.IndexOf("macrobondtimeseries");

                    string dbcheck = s_odbc_name;
                    string udbc = "";
                    // Prefixes are compared against the current source name first. Any different
                    // prefix, or with the predefined macro any prefix other than "syteria", keeps the
                    // "odbc:" prefixes in the series column.
                    bool odbcSame = true;
                    if (containsWertcolumnIndex != -1 && columnheaderidxcache != -1)
                    {
                        for (int i = 0; i < dataAll_list.Count; i++)
                        {
                            dataHeaderStr_list_inner = dataAll_list[i];
                            udbc = dataHeaderStr_list_inner[columnheaderidxcache];
                            int tmpidx = udbc.IndexOf(':');
                            if (tmpidx != -1)
                            {
                                if (s_predefinedmacro == 1 && !udbc.Substring(0, tmpidx).Equals("syteria", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    odbcSame = false;
                                    break;
                                }

                                if (dbcheck.Length == 0)
                                {
                                    dbcheck = udbc.Substring(0, tmpidx);
                                }
                                else if (!dbcheck.Equals(udbc.Substring(0, tmpidx), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    odbcSame = false;
                                    break;
                                }
                            }
                        }

                        if (choice.Equals("Value column as last column", StringComparison.OrdinalIgnoreCase))
                        {
                            int linelength = dataAll_list[0].Count;
                            for (int i = 0; i < dataAll_list.Count; i++)
                            {
                                dataHeaderStr_list_inner = dataAll_list[i];
                                string columnvalue = dataHeaderStr_list_inner[containsWertcolumnIndex];
                                for (int j = dataHeaderStr_list_inner.Count; j < linelength; j++)
                                {
                                    dataHeaderStr_list_inner.Add("");
                                }
                                dataHeaderStr_list_inner.Add(columnvalue);
                                dataHeaderStr_list_inner.RemoveAt(containsWertcolumnIndex);
                                dataAll_list[i] = dataHeaderStr_list_inner;
                            }
                        }

                        //Replace columns name if there are more than 2 same odbcs
                        if (odbcSame && dbcheck.Length != 0)
                        {
                            //Wert, "macrobondtimeseries"
                            columnheaderidxcache = -1;
                            columnheaderidxcache = dataHeaderStr_list_pivot.IndexOf("macrobondtimeseries");
                            for (int i = 0; i < dataAll_list.Count; i++)
                            {
                                dataHeaderStr_list_inner = dataAll_list[i];
                                udbc = dataHeaderStr_list_inner[columnheaderidxcache];
                                int tmpidx = udbc.IndexOf(':');
                                if (tmpidx != -1)
                                {
                                    udbc = udbc.Substring(tmpidx + 1);
                                    dataHeaderStr_list_inner[columnheaderidxcache] = udbc;
                                    dataAll_list[i] = dataHeaderStr_list_inner;
                                }
                            }
                        }
                    }
                }

                dataHeaderStr_list_inner = new List<string>();
                dataAll_list.Add(dataHeaderStr_list_inner);

                dataHeaderStr_list_inner = new List<string>();
                string time_stamp = s_SystemDateFormatShort + "  "
                                + s_SystemDateFormatLang;
                time_stamp = "Extracted from SYTERIA - "
                                + "BRAROLIX Data System, "
                                + DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss");
                dataHeaderStr_list_inner.Add(time_stamp);
                dataAll_list.Add(dataHeaderStr_list_inner);
                dataAll_list.Add(new List<string>());

                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                writeToPivot(dataAll_list,
                    sender, e);

                progressBar.Value = 0;
                progressBar.Visible = false;
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }


        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((ModifierKeys == Keys.None) && (keyData == Keys.Escape))
            {
                //We want to prevent the modal dialogue from closing when we press 'Esc'
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void opt_font_big_small_Click(object sender, EventArgs e)
        {
            //deactive all menuitems
            MenuItem selected = (MenuItem)sender;
            // Clears the check marks of every item in the Options menu; Use Predefined Macro
            // keeps the one its setting gives.
            for (int i = 0; i < Menu.MenuItems[0].MenuItems.Count; i++)
            {
                Menu.MenuItems[0].MenuItems[i].Checked = false;
            }
            Menu.MenuItems[0].MenuItems[2].Checked = (s_predefinedmacro == 1);
            if (selected.Text.StartsWith("&Bigger"))
            {
                float size = this.search_input.Font.Size;
                size += 2.0F;
                this.search_input.Font =
                        new Font(search_input.Font.Name, size,
                             search_input.Font.Style,
                             search_input.Font.Unit);

                size = this.treeView_catalog.Font.Size;
                size += 2.0F;
                treeView_catalog.Font =
                        new Font(treeView_catalog.Font.Name, size,
                             treeView_catalog.Font.Style,
                             treeView_catalog.Font.Unit);

                size = this.listView_label.Font.Size;
                size += 2.0F;
                listView_label.Font =
                        new Font(listView_label.Font.Name, size,
                             listView_label.Font.Style,
                             listView_label.Font.Unit);

                size = this.dataGridView1.Font.Size;
                size += 2.0F;
                dataGridView1.Font =
                        new Font(dataGridView1.Font.Name, size,
                             dataGridView1.Font.Style,
                             dataGridView1.Font.Unit);

                size = this.treeView_selection.Font.Size;
                size += 2.0F;
                treeView_selection.Font =
                        new Font(treeView_selection.Font.Name, size,
                             treeView_selection.Font.Style,
                             treeView_selection.Font.Unit);
            }

            // A font of 2 points or less is not made smaller; its size would drop to zero or below.
            if (selected.Text.StartsWith("&Smaller") && this.search_input.Font.SizeInPoints > 2.0F)
            {
                float size = this.search_input.Font.SizeInPoints;
                size -= 2.0F;
                search_input.Font =
                        new Font(search_input.Font.Name, size,
                             search_input.Font.Style);

                size = this.treeView_catalog.Font.SizeInPoints;
                size -= 2.0F;
                treeView_catalog.Font =
                        new Font(treeView_catalog.Font.Name, size,
                             treeView_catalog.Font.Style);

                size = this.listView_label.Font.SizeInPoints;
                size -= 2.0F;
                listView_label.Font =
                        new Font(listView_label.Font.Name, size,
                             listView_label.Font.Style);

                size = this.dataGridView1.Font.SizeInPoints;
                size -= 2.0F;
                dataGridView1.Font =
                        new Font(dataGridView1.Font.Name, size,
                             dataGridView1.Font.Style);

                size = this.treeView_selection.Font.SizeInPoints;
                size -= 2.0F;
                treeView_selection.Font =
                        new Font(treeView_selection.Font.Name, size,
                             treeView_selection.Font.Style);
            }
            this.CRefresh_Btn_Click(sender, e);
        }
        /// <summary>
        /// Turning the option on first asks the user to copy syteria_macro.xlam to the add-ins folder,
        /// then writes DWORD 1; turning it off writes 0. Both end with a full refresh.
        /// </summary>
        private void opt_predefined_macro_Click(object sender, EventArgs e)
        {

            MenuItem selected = (MenuItem)sender;

            String keyName = @"HKEY_CURRENT_USER\SOFTWARE";
            String valueName = "Wdsclient";
            String fullname = keyName + "\\" + valueName;

            if (!selected.Checked)
            {
                string userpath_office15 = Environment.GetEnvironmentVariable("APPDATA");
                string finalString = "Please copy syteria_macro.xlam in wdsclient to directory \\Microsoft Office\\Office12\\XLSTART.";
                if (userpath_office15 != null)
                {
                    finalString = "Please copy syteria_macro.xlam in wdsclient to directory " + userpath_office15 + "\\Microsoft\\AddIns.";
                }
                string caption = "SYTERIA-Client Info.";
                if (System.Windows.Forms.MessageBox.Show(finalString, caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Information) == DialogResult.OK)
                {

                    if (Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Wdsclient") == null)
                    {
                        Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Wdsclient");
                    }
                    Registry.SetValue(fullname, "predefinedmacro", 1, RegistryValueKind.DWord);
                    selected.Checked = true;
                    s_predefinedmacro = 1;
                }
            }
            else
            {
                try
                {
                    Registry.SetValue(fullname, "predefinedmacro", 0, RegistryValueKind.DWord);
                    selected.Checked = false;
                    s_predefinedmacro = 0;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            this.CRefresh_Btn_Click(sender, e);
        }

        private void help_about_Click(object sender, EventArgs e)
        {
            string picturePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase), "icon-xls-w-64.png");
            if (picturePath.StartsWith("file:\\"))
            {
                picturePath = picturePath.Substring(6);
            }

            if (File.Exists(picturePath))
            {
                Bitmap iconImage = new Bitmap(picturePath);
            }

            About myAboutDialog = new About();
            myAboutDialog.ShowDialog();
        }
        protected void myWorker_DoWork(Object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            string p_input_Str = (string)((Object[])e.Argument)[0];

            List<List<string>> dataFromSimpleSearch_list = new List<List<string>>();
            if (!worker.CancellationPending)
            {
                dataFromSimpleSearch_list
                                        = this.getSimpleSearchFromDB(p_input_Str);
            }
            else
            {
                e.Cancel = true;
            }

            e.Result = dataFromSimpleSearch_list;
        }

        private void dataGridView1_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            e.Column.FillWeight = 10.0F;
        }
        public static void colorListViewHeader(ref ListView list, Color backColor, Color foreColor)
        {
            list.OwnerDraw = true;
            list.DrawColumnHeader += (sender, e) => headerDraw(sender, e, backColor, foreColor);
            list.DrawItem += new DrawListViewItemEventHandler(bodyDraw);
        }

        private static void headerDraw(object sender, DrawListViewColumnHeaderEventArgs e, Color backColor, Color foreColor)
        {
            // Background
            e.Graphics.FillRectangle(new SolidBrush(backColor), e.Bounds);
            // Foreground
            e.Graphics.DrawString(e.Header.Text, e.Font, new SolidBrush(foreColor), e.Bounds);
        }

        private static void bodyDraw(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        protected void myWorker_RunWorkerCompleted(object sender,
                                        RunWorkerCompletedEventArgs e)
        {
            simple_search_go.Enabled = true;
            if ((e.Cancelled == true))
            {
                statusPanel.Text = "Simple search is cancelled!";
            }
            else if (!(e.Error == null))
            {
                statusPanel.Text = "Simple search has an error!";
            }
            else
            {
                List<List<string>> resultList =
                            (List<List<string>>)e.Result;
                if (resultList.Count == 1 && resultList[0].Count == 1
                        && resultList[0][0].Equals("Cancel",
                            StringComparison.OrdinalIgnoreCase))
                {
                    statusPanel.Text = "Simple search is cancelled!";
                }
                else if (resultList.Count > 0)
                {
                    ClearSortInListView_label();
                    this.listView_label.Items.Clear();
                    this.selectAll.Checked = false;

                    string p_callfrom_str = "search";
                    this.listView_label_show(resultList,
                                                p_callfrom_str);
                    if (resultList.Count > 20)
                    {
                        this.s_splitContainer2_SplitterDistance
                            = this.splitContainer2.SplitterDistance;
                        this.splitContainer2.SplitterDistance = 0;
                        this.s_search_results_up = true;
                    }
                    else
                    {
                        if (this.s_splitContainer2_SplitterDistance != 0)
                        {
                            this.splitContainer2.SplitterDistance
                                = this.s_splitContainer2_SplitterDistance;
                        }
                        s_search_results_up = false;
                    }
                }
                else
                {
                    statusPanel.Text = "No time series have been found!";
                }
            }
        }

        protected int getIndexOfMultiList(List<string> p_str_list1, string p_key1,
                                            List<string> p_str_list2, string p_key2)
        {
            int retint = -1;
            if (p_str_list1.Count != p_str_list2.Count)
            {
                return retint;
            }

            for (int i = 0; i < p_str_list1.Count; i++)
            {
                if (p_key1.Equals(p_str_list1[i], StringComparison.InvariantCultureIgnoreCase) &&
                        p_key2.Equals(p_str_list2[i], StringComparison.InvariantCultureIgnoreCase))
                {
                    retint = i; break;
                }
            }
            return retint;
        }

        private void ClearSortInListView_label()
        {
            listView_label.Sorting = SortOrder.None;
            _hScrollValue = _hScrollValue_init;
            RecoverHorizontalScroll();
            string str = "";
            for (int i = 0; i < listView_label.Columns.Count; i++)
            {
                str = listView_label.Columns[i].Text;
                int indexint = str.IndexOf(' ');
                if (indexint != -1)
                {
                    listView_label.Columns[i].Text = str.Substring(0, indexint);
                }
            }
        }

        private void StoreHScrollValue()
        {
            this._hScrollValue = GetScrollPos(this.listView_label.Handle, SB_HORZ);
        }

        private void RecoverHorizontalScroll()
        {
            LockWindowUpdate(this.listView_label.Handle);
            int moveto = this._hScrollValue - GetScrollPos(this.listView_label.Handle, SB_HORZ);
            SendMessage(this.listView_label.Handle, LVM_SCROLL, moveto, 0);
            LockWindowUpdate(IntPtr.Zero);
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetScrollPos(IntPtr hWnd, int nBar);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        private static extern bool LockWindowUpdate(IntPtr Handle);

    }
}
