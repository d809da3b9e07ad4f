/*
 * xUnit tests that drive DesignerForm and check what regFORM keeps under the current user's
 * registry key: the recent files, the recovery record left by autosave, and the last path. After
 * the first form, each test starts a fresh one, so a pass shows the state outlives the form that
 * wrote it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiveReports_Designer.Views;
using Xunit;

namespace ActiveReports_Designer.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void RecentFilesAreListedNewestFirstAndOpenFromTheFileMenu()
        {
            String a = Ui.Report("recent_a.rpx", "A"), b = Ui.Report("recent_b.rpx", "B"), c = Ui.Report("recent_c.rpx", "C");
            using (DesignerForm form = Ui.Start())
            {
                // Saving a, b, c and then a again should move a to the front without a second
                // entry, so RF1 to RF3 read a, c, b.
                foreach (String report in new[] { a, b, c, a })
                    Ui.Call(form, "RecentFileSave", report);
            }
            using (DesignerForm form = Ui.Start())
            {
                var file = (ToolStripMenuItem)Ui.Get<ToolStrip>(form, "menuStrip").Items[0];
                file.PerformClick();
                Assert.Equal(new[] { a, c, b }, file.DropDownItems.Cast<ToolStripItem>().Where(i => i.Name.StartsWith("RF")).Take(3).Select(i => i.Text));

                // With c deleted, its entry RF2 is expected to give one message beginning
                // "Warning|" instead of opening anything.
                File.Delete(c);
                var seen = Ui.Answer("OK");
                file.DropDownItems["RF2"].PerformClick();
                Assert.StartsWith("Warning|", seen.Single());

                file.DropDownItems["RF3"].PerformClick();
                Assert.Equal("ActiveReports Designer - " + b, form.Text);
                Assert.Contains("\"B\"", Ui.Layout(form).Text);

                // Cancel at the save prompt keeps the changed report.
                Ui.Layout(form).Text += "<!-- changed -->";
                seen = Ui.Answer("Cancel");
                file.DropDownItems["RF2"].PerformClick();
                Assert.Single(seen);
                Assert.Contains("changed", Ui.Layout(form).Text);
            }
        }

        [Fact]
        public void AutosaveKeepsAChangedReportThatTheNextStartRecovers()
        {
            String report = Ui.Report("recover.rpx", "Before");
            using (DesignerForm form = Ui.Start())
            {
                Ui.Answer("Open:" + report);
                Ui.MenuItem(form, "&Open").PerformClick();
                TextBox layout = Ui.Layout(form);
                layout.Text = layout.Text.Replace("Before", "After");
                // Timer_Tick is called directly so the autosave happens now, and the changed text
                // must reach DTEMP.RPX in the TMP subfolder of the reports folder.
                Ui.Call(form, "Timer_Tick", form, EventArgs.Empty);
                Assert.Contains("After", File.ReadAllText(Path.Combine(Ui.Reports, "TMP", "DTEMP.RPX")));
            }
            // The form above was never closed, as if the program had been killed.
            using (DesignerForm form = Ui.Start())
            {
                Ui.Answer("Yes");
                // With Yes as the answer, the recovered text and the title come from the record
                // left above, which names the original report.
                Assert.True(form.CheckForRecovery());
                Assert.Contains("After", Ui.Layout(form).Text);
                Assert.Equal("ActiveReports Designer - " + report, form.Text);
            }
            // A third start finds nothing to recover, so recovering once clears the record.
            using (DesignerForm form = Ui.Start())
                Assert.False(form.CheckForRecovery());
        }

        [Fact]
        public void LastPathIsKeptForTheNextStart()
        {
            // The tick count makes the path new on each run, so a value left by an earlier run
            // cannot pass the check.
            String path = Path.Combine(Ui.Reports, "last" + DateTime.Now.Ticks);
            using (DesignerForm form = Ui.Start())
                Assert.True(form.SetLastPath(path));
            Assert.Equal(path, new regFORM().GetLastPath());
        }
    }
}
