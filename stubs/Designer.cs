// Stand-in for the report library's designer: not the real designer. It shows the report's
// layout as its XML text, which the user edits; each edit that is well-formed XML becomes the
// report's layout, and any edit marks the report dirty. The strips hold the items that the form
// replaces with its own handlers; the layer list holds nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace GrapeCity.ActiveReports.Design
{
    public enum DesignerReportType { Section }

    public enum DesignerAction { Options }

    public enum DesignerToolStrips { Menu, Report }

    public enum LayoutChangeType { ReportLoad, ReportClear }

    public class LayoutChangedArgs : EventArgs
    {
        public LayoutChangedArgs(LayoutChangeType type)
        {
            Type = type;
        }

        public LayoutChangeType Type { get; private set; }
    }

    public class Designer : UserControl
    {
        private readonly TextBox layoutBox = new TextBox { Multiline = true, AcceptsTab = true, WordWrap = false, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
        private readonly Label errorLabel = new Label { AutoSize = true, ForeColor = Color.Red, Dock = DockStyle.Bottom };
        private readonly DesignerSettings settings = new DesignerSettings();
        private bool loading;

        public Designer()
        {
            Controls.Add(layoutBox);
            Controls.Add(errorLabel);
            layoutBox.TextChanged += OnLayoutEdited;
            NewReport();
        }

        public event EventHandler<LayoutChangedArgs> LayoutChanged;

        public bool EnablePreview { get { return settings.EnablePreview; } set { settings.EnablePreview = value; } }
        public int PreviewPages { get { return settings.PreviewPages; } set { settings.PreviewPages = value; } }
        public bool PromptUser { get { return settings.PromptUser; } set { settings.PromptUser = value; } }
        public bool ReportTabsVisible { get { return settings.ReportTabsVisible; } set { settings.ReportTabsVisible = value; } }
        public bool ShowDataSourceIcon { get { return settings.ShowDataSourceIcon; } set { settings.ShowDataSourceIcon = value; } }
        public bool LockControls { get { return settings.LockControls; } set { settings.LockControls = layoutBox.ReadOnly = value; } }
        public bool IsDirty { get; set; }
        /// <summary>
        /// PropertyGrid, Toolbox and ToolBoxItem are only stored here and nothing in this class
        /// reads them, whereas the library's designer attaches the toolbox and property grid it is
        /// given.
        /// </summary>
        public PropertyGrid PropertyGrid { get; set; }
        public Toolbox.Toolbox Toolbox { get; set; }
        public ToolboxItem ToolBoxItem { get; set; }
        public SectionReport Report { get; private set; }
        /// <summary>
        /// This is always Section here, whereas the library's designer reports the type of the
        /// report it holds, which can also be a page or RDL report.
        /// </summary>
        public DesignerReportType ReportType { get { return DesignerReportType.Section; } }

        public void NewReport()
        {
            Display(new SectionReport(), LayoutChangeType.ReportClear);
        }

        public void LoadReport(FileInfo file)
        {
            var report = new SectionReport();
            using (Stream stream = file.OpenRead())
                report.LoadLayout(XmlReader.Create(stream));
            Display(report, LayoutChangeType.ReportLoad);
        }

        public void SaveReport(FileInfo file)
        {
            using (Stream stream = file.Create())
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
                Report.SaveLayout(writer);
        }

        /// <summary>
        /// Shows the options dialog, the only action there is
        /// </summary>
        public void ExecuteAction(DesignerAction action)
        {
            // The action argument is not read here, so every call opens this options dialog over
            // the settings, whereas the library's designer carries out whichever action it is
            // given.
            using (var dialog = new Form { Text = "Options", StartPosition = FormStartPosition.CenterParent })
            {
                dialog.Controls.Add(new PropertyGrid { SelectedObject = settings, Dock = DockStyle.Fill });
                dialog.ShowDialog(this);
                layoutBox.ReadOnly = settings.LockControls;
            }
        }

        public IList<ToolStrip> CreateToolStrips(DesignerToolStrips strips)
        {
            if (strips == DesignerToolStrips.Report)
                return new[] { new ToolStrip(new ToolStripButton("&New"), new ToolStripButton("&Open"), new ToolStripButton("&Save")) };

            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(new ToolStripMenuItem("&New", null, null, Keys.Control | Keys.N));
            file.DropDownItems.Add(new ToolStripMenuItem("&Open", null, null, Keys.Control | Keys.O));
            file.DropDownItems.Add(new ToolStripMenuItem("&Save", null, null, Keys.Control | Keys.S));
            var menu = new MenuStrip();
            menu.Items.Add(file);
            menu.Items.Add(new ToolStripMenuItem("&Data Source"));
            return new ToolStrip[] { menu };
        }

        private void Display(SectionReport report, LayoutChangeType change)
        {
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                report.SaveLayout(writer);
            Report = report;
            loading = true;
            layoutBox.Text = text.ToString();
            loading = false;
            errorLabel.Text = "";
            if (LayoutChanged != null)
                LayoutChanged(this, new LayoutChangedArgs(change));
        }

        private void OnLayoutEdited(object sender, EventArgs e)
        {
            if (loading)
                return;
            IsDirty = true;
            try
            {
                Report.LoadLayout(XmlReader.Create(new StringReader(layoutBox.Text)));
                errorLabel.Text = "";
            }
            catch (XmlException ex)
            {
                errorLabel.Text = ex.Message;
            }
        }
    }

    /// <summary>
    /// The designer's own settings, which its options dialog shows
    /// </summary>
    internal class DesignerSettings
    {
        public bool EnablePreview { get; set; }
        public bool LockControls { get; set; }
        public int PreviewPages { get; set; }
        public bool PromptUser { get; set; }
        public bool ReportTabsVisible { get; set; }
        public bool ShowDataSourceIcon { get; set; }
    }

    public class LayerList : Control
    {
        public Designer ReportDesigner { get; set; }
    }
}
