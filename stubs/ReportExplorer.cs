// Stand-in for the report library's report explorer: not the real one. It lists the sections and
// controls of the designer's report in a tree, anew each time a report is loaded or cleared.
using System.Windows.Forms;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    public class ReportExplorer : TreeView
    {
        private Designer reportDesigner;

        public Designer ReportDesigner
        {
            get { return reportDesigner; }
            set
            {
                reportDesigner = value;
                if (reportDesigner != null)
                    reportDesigner.LayoutChanged += OnLayoutChanged;
            }
        }

        private void OnLayoutChanged(object sender, LayoutChangedArgs e)
        {
            Nodes.Clear();
            TreeNode report = Nodes.Add(reportDesigner.Report.Layout.DocumentElement.Name);
            foreach (XmlElement section in reportDesigner.Report.Layout.DocumentElement.SelectNodes("Section"))
            {
                TreeNode node = report.Nodes.Add(section.GetAttribute("Name"));
                foreach (XmlElement control in section.SelectNodes("Control"))
                    node.Nodes.Add(control.GetAttribute("Name"));
            }
            report.ExpandAll();
        }
    }
}
