/*
 * Runs UI tests that each start a designer form with Ui.Start and dispose of it through using.
 * They check the strips and panes, the options, preview, help and about windows, and the toolbox
 * after New and Open. Before each click that opens a modal dialog, the tests call Ui.Answer so the
 * dialog is answered and its texts are recorded for the assertions. Tests that need a report write
 * one with Ui.Report into the shared reports directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiveReports_Designer.Help;
using ActiveReports_Designer.Views;
using Xunit;

namespace ActiveReports_Designer.Tests
{
    public class WindowTests
    {
        [Fact]
        public void StartShowsTheDesignerWithItsStripsAndPanes()
        {
            using (DesignerForm form = Ui.Start())
            {
                Assert.Equal("ActiveReports Designer", form.Text);
                ToolStripPanelRow[] rows = Ui.Get<ToolStripContainer>(form, "toolStripContainer").TopToolStripPanel.Rows;
                // The menu strip alone fills the first row of the top panel, and the file and mcam
                // strips share the second row.
                Assert.Equal(new Control[] { Ui.Get<ToolStrip>(form, "menuStrip") }, rows[0].Controls);
                Assert.Contains(Ui.Get<ToolStrip>(form, "fileStrip"), rows[1].Controls);
                Assert.Contains(Ui.Get<ToolStrip>(form, "mcamStrip"), rows[1].Controls);
                // The second row must end within its panel's height and not be clipped.
                Assert.True(rows[1].Bounds.Bottom <= rows[1].ToolStripPanel.Height);
                // A section report shows its explorer without the Layers tab.
                var explorerPanel = Ui.Get<SplitContainer>(form, "explorerPropertyGridContainer").Panel1;
                // Single throws unless the explorer panel holds exactly one control.
                Assert.Same(Ui.Get<Control>(form, "reportExplorer"), explorerPanel.Controls.Cast<Control>().Single());
                // The empty text is the separator between Save As and Exit.
                Assert.Equal(new[] { "&New", "&Open", "&Save", "Save As...", "", "E&xit" },
                    ((ToolStripDropDownItem)Ui.Get<ToolStrip>(form, "menuStrip").Items[0]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void SettingsOpensTheOptionsDialog()
        {
            using (DesignerForm form = Ui.Start())
            {
                // The click blocks in the Options dialog's modal loop until the timer closes it,
                // so seen already holds the record when the next assertion runs.
                var seen = Ui.Answer("close");
                Ui.Button(form, "mcamStrip", "Confi&g...").PerformClick();
                Assert.StartsWith("Options|", seen.Single());
                Assert.True(form.m_Timer.Enabled);
            }
        }

        [Fact]
        public void ToolboxKeepsTheDataComponentsAfterNewAndOpen()
        {
            String report = Ui.Report("toolbox.rpx", "T");
            using (DesignerForm form = Ui.Start())
            {
                // New is clicked first so that the check covers a report opened after a new one.
                Ui.MenuItem(form, "&New").PerformClick();
                // The Open dialog gets the report path typed in, and then its Open button is
                // clicked.
                Ui.Answer("Open:" + report);
                Ui.Button(form, "fileStrip", "&Open").PerformClick();
                TreeNode data = Ui.Get<TreeView>(form, "reportToolbox").Nodes["Data"];
                // The Data node must hold exactly these children, in this order.
                Assert.Equal(new[] { "DataSet", "DataView", "OdbcConnection", "OdbcDataAdapter", "OleDbConnection", "OleDbDataAdapter", "SqlConnection", "SqlDataAdapter" },
                    data.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void PreviewShowsTheReportAsItIsInTheDesigner()
        {
            String report = Ui.Report("preview.rpx", "Saved text");
            using (DesignerForm form = Ui.Start())
            {
                Ui.Designer(form).LoadReport(new FileInfo(report));
                TextBox layout = Ui.Layout(form);
                // The edit is left unsaved, so the preview has to read the layout text as it is
                // now.
                layout.Text = layout.Text.Replace("Saved text", "Edited text");
                var seen = Ui.Answer("close");
                Ui.Button(form, "mcamStrip", "&Preview...").PerformClick();
                Assert.Contains("[Detail]", seen.Single());
                // In the preview dialog the label text appears under the section, indented by four
                // spaces.
                Assert.Contains("    Edited text", seen.Single());
                // After the preview the layout keeps the edit, and the designer still reports
                // unsaved changes.
                Assert.Contains("Edited text", layout.Text);
                Assert.True(Ui.Designer(form).IsDirty);
            }
        }

        [Fact]
        public void PreviewOfALayoutThatIsNoReportWarnsAndShowsNoViewer()
        {
            using (DesignerForm form = Ui.Start())
            {
                // The root element here is a Page and not a Report.
                Ui.Layout(form).Text = "<Page />";
                // The warning is answered with OK, and its title starts with Preview.
                var seen = Ui.Answer("OK");
                Ui.Button(form, "mcamStrip", "&Preview...").PerformClick();
                Assert.StartsWith("Preview|", seen.Single());
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is rpxViewer);
            }
        }

        [Fact]
        public void HelpOpensTheShippedPage()
        {
            using (DesignerForm form = Ui.Start())
            {
                Ui.Button(form, "mcamStrip", "&Help").PerformClick();
                // The help browser is not modal, so no Answer is needed; the last one opened is
                // taken and then disposed.
                using (Form help = Application.OpenForms.OfType<HelpBrowser>().Last())
                {
                    Assert.EndsWith("Help/Machine/ActiveReports_Designer.htm", help.Text);
                    // The window title holds a file path, and that file must exist.
                    Assert.True(File.Exists(help.Text));
                }
            }
        }

        [Fact]
        public void AboutOpensAndItsButtonClosesIt()
        {
            using (DesignerForm form = Ui.Start())
            {
                Ui.Button(form, "mcamStrip", "&About...").PerformClick();
                About about = Application.OpenForms.OfType<About>().Single();
                Assert.Contains("Version 1.0.0.0", Ui.All(about).Select(c => c.Text).First());
                // The About window has exactly one button, and because the window was shown
                // modeless, closing it also disposes it.
                Ui.All(about).OfType<Button>().Single().PerformClick();
                Assert.True(about.IsDisposed);
            }
        }
    }
}
