using System.Collections.Generic;
using System.Windows.Forms;

namespace TorvaZa
{
    /// <summary>
    /// The task pane's control: the "Saison" check box that adds a season column to pivot rows,
    /// and the metadata lists that AccessDal fills.
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        public List<List<string>> s_metaDataResultsListList = new List<List<string>>();
        public List<string> s_metaDataResultsIdentifierList = new List<string>();

        private CheckBox checkBox_saison;

        public UserControl1()
        {
            this.checkBox_saison = new CheckBox();
            this.checkBox_saison.Text = "Saison";
            this.checkBox_saison.AutoSize = true;
            this.Controls.Add(this.checkBox_saison);
        }

        public bool GetSaisonCheckBoxValue()
        {
            return this.checkBox_saison.Checked;
        }
    }
}
