// Stand-in for the VSTO runtime's add-in base class (Microsoft.Office.Tools.AddInBase). A VSTO host
// creates the add-in, runs its startup and hands out its COM automation object; here the host is
// whoever calls FinishInitialization and ComAddInObject.
using System;
using System.Windows.Forms;

namespace Microsoft.Office.Tools
{
    public class AddInBase
    {
        public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();

        public event EventHandler Startup;

        /// <summary>
        /// What the host calls once the add-in is created: raises Startup.
        /// </summary>
        public void FinishInitialization()
        {
            if (Startup != null)
            {
                Startup(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// What COMAddIn.Object gives a macro: the add-in's automation object.
        /// </summary>
        public object ComAddInObject
        {
            get { return RequestComAddInAutomationService(); }
        }

        protected virtual object RequestComAddInAutomationService()
        {
            return null;
        }
    }

    public class CustomTaskPane
    {
        public CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Title = title;
        }

        public UserControl Control { get; }

        public string Title { get; }

        public bool Visible { get; set; }
    }

    public class CustomTaskPaneCollection
    {
        public CustomTaskPane Add(UserControl control, string title)
        {
            return new CustomTaskPane(control, title);
        }
    }
}
