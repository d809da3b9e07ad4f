using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports;

namespace ActiveReports_Designer.Views
{
    /// <summary>
    /// A dialog that runs a report and shows it in the report library's viewer
    /// </summary>
    public class rpxViewer : System.Windows.Forms.Form
    {
        private readonly Viewer viewer = new Viewer();

        public SectionReport Report { get; set; }

        public rpxViewer(String reportsDirectory)
        {
            this.Text = "Preview";
            this.ClientSize = new Size(640, 480);
            this.StartPosition = FormStartPosition.CenterParent;
            viewer.Dock = DockStyle.Fill;
            this.Controls.Add(viewer);
        }

        /// <summary>
        /// Runs the report into the viewer; a report that fails to run shows why and gives false
        /// </summary>
        /// <returns></returns>
        public bool preLoad()
        {
            try
            {
                Report.Run();
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            viewer.LoadDocument(Report);
            return true;
        }
    }
}
