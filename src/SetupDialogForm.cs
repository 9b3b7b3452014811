using System;
using System.Windows.Forms;

namespace ASCOM.SkyAlert
{
    /// <summary>
    /// Edits what ReadProfile and WriteProfile keep: the trace flag and the weather data file path.
    /// </summary>
    public partial class SetupDialogForm : Form
    {
        public SetupDialogForm()
        {
            InitializeComponent();
            chkTrace.Checked = ObservingConditions.tl.Enabled;
            textBoxFile.Text = ObservingConditions.bwf;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // parseData opens wFile; WriteProfile saves both names under the one key.
            ObservingConditions.tl.Enabled = chkTrace.Checked;
            ObservingConditions.bwf = textBoxFile.Text;
            ObservingConditions.wFile = textBoxFile.Text;
        }
    }
}
