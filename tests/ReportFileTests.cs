/*
 * xUnit tests of DesignerForm's file commands: New, Open, Save and Save As, Exit, reports named on
 * the command line, and the helpers that build and search for report file names. Results are read
 * from the designer's layout text, the window title, files under the reports folder and the record
 * that regFORM reads, and the answers each test sets decide which way each prompt goes.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ActiveReports_Designer.Views;
using Xunit;

namespace ActiveReports_Designer.Tests
{
    public class ReportFileTests
    {
        [Fact]
        public void NewAsksAboutChangesAndClearsTheDesigner()
        {
            String report = Ui.Report("new.rpx", "Old");
            using (DesignerForm form = Ui.Start())
            {
                Ui.Designer(form).LoadReport(new FileInfo(report));
                // Any edit to the layout text marks the report dirty, so one added space is enough
                // to make New prompt.
                Ui.Layout(form).Text += " ";
                var seen = Ui.Answer("Cancel", "No");
                Ui.MenuItem(form, "&New").PerformClick();
                // The first answer, Cancel, should leave the old report in place; the toolbar's
                // New then gets No, which discards it.
                Assert.Contains("Old", Ui.Layout(form).Text);
                Ui.Button(form, "fileStrip", "&New").PerformClick();
                // One prompt per New gives two in all. After the second prompt the default layout
                // is back, clean, and the title carries no file name.
                Assert.Equal(2, seen.Count);
                Assert.DoesNotContain("Old", Ui.Layout(form).Text);
                Assert.False(Ui.Designer(form).IsDirty);
                Assert.Equal("ActiveReports Designer", form.Text);
            }
        }

        [Fact]
        public void OpenLoadsTheChosenReport()
        {
            String report = Ui.Report("open.rpx", "Opened");
            using (DesignerForm form = Ui.Start())
            {
                var seen = Ui.Answer("Open:" + report);
                Ui.MenuItem(form, "&Open").PerformClick();
                // The unchanged report should bring only the file dialog and no save prompt, and
                // the dialog's filter offers rpx files.
                Assert.Contains("RPX Files (*.rpx)", seen.Single());
                Assert.Contains("Opened", Ui.Layout(form).Text);
                Assert.Equal("ActiveReports Designer - " + report, form.Text);
                // Slot 1 of the recent list is the newest, so the opened file is expected there.
                Assert.Equal(report, new regFORM().m_data.rf[1]);

                // Cancel at the save prompt keeps the changed report in place of the chosen one.
                Ui.Layout(form).Text += "<!-- changed -->";
                seen = Ui.Answer("Open:" + Ui.Report("other.rpx", "Other"), "Cancel");
                Ui.MenuItem(form, "&Open").PerformClick();
                // Two dialogs are expected: the file dialog and the save prompt. Cancel keeps both
                // the edited text and the old title.
                Assert.Equal(2, seen.Count);
                Assert.Contains("changed", Ui.Layout(form).Text);
                Assert.Equal("ActiveReports Designer - " + report, form.Text);
            }
        }

        [Fact]
        public void SaveWritesTheChangeAndSaveAsWritesWhereTheUserSays()
        {
            String unnamed = Path.Combine(Ui.Reports, "t.rpx");
            String copy = Path.Combine(Ui.Reports, "copy" + DateTime.Now.Ticks + ".rpx");
            // Deleting t.rpx first means the content check can only pass on what this save writes.
            File.Delete(unnamed);
            using (DesignerForm form = Ui.Start())
            {
                TextBox layout = Ui.Layout(form);
                // The default layout writes its Detail section as a self-closing element, so this
                // replace gives it one control whose text is Saved.
                layout.Text = layout.Text.Replace("Detail\" />", "Detail\"><Control Name=\"A\" Text=\"Saved\" /></Section>");
                Ui.Button(form, "fileStrip", "&Save").PerformClick();
                Assert.Contains("Saved", File.ReadAllText(unnamed));
                Assert.EndsWith("t.rpx", form.Text);

                // Save on an unchanged report asks where, as Save As does.
                var seen = Ui.Answer("Save:" + copy);
                Ui.MenuItem(form, "&Save").PerformClick();
                Assert.Single(seen);
                // Clearing the designer and then loading the copy from disk shows the save wrote
                // the edited layout to the chosen path.
                Ui.Designer(form).NewReport();
                Ui.Designer(form).LoadReport(new FileInfo(copy));
                Assert.Contains("Saved", Ui.Layout(form).Text);
                Assert.Equal("ActiveReports Designer - " + copy, form.Text);
            }
        }

        [Fact]
        public void ExitAsksAboutChangesAndClearsTheRecoveryCopy()
        {
            String tempName = Path.Combine(Ui.Reports, "TMP", "DTEMP.RPX");
            // Exit ends the message loop of its thread, so it gets a thread of its own.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    // The form is not put in a using block, because Exit itself is expected to
                    // dispose it.
                    DesignerForm form = Ui.Start();
                    Ui.Layout(form).Text += " ";
                    Ui.Call(form, "Timer_Tick", form, EventArgs.Empty);
                    Assert.True(File.Exists(tempName));
                    Ui.Answer("No");
                    Ui.MenuItem(form, "E&xit").PerformClick();
                    Assert.True(form.IsDisposed);
                }
                catch (Exception e)
                {
                    // Any failure is kept and checked on the test thread after Join, since an
                    // exception thrown on this thread would not be reported as this test's
                    // failure.
                    failure = e;
                }
            });
            // WinForms controls and dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Assert.Null(failure);
            // After Exit with No, the recovery copy made by the timer is gone and the recovery
            // status in the registry is back to 0.
            Assert.False(File.Exists(tempName));
            Assert.Equal(0, new regFORM().m_data.rd.status);
        }

        [Fact]
        public void CommandLineOpensAReportFromItsSubfolderOrWarns()
        {
            Ui.Report(Path.Combine("NST", "cmdline.rpx"), "From NST");
            using (DesignerForm form = Ui.Start())
            {
                // A bare name, with neither folder nor extension, is expected to be found in the
                // NST subfolder with .rpx added.
                Ui.Get<ArrayList>(form, "m_argList").Add("cmdline");
                form.CommandLineReports();
                Assert.Contains("From NST", Ui.Layout(form).Text);
                Assert.EndsWith("NST\\cmdline.rpx", form.Text);
            }
            using (DesignerForm form = Ui.Start())
            {
                Ui.Get<ArrayList>(form, "m_argList").Add("nowhere");
                var seen = Ui.Answer("OK");
                form.CommandLineReports();
                Assert.StartsWith("Warning|", seen.Single());
                // The default layout has no Control elements, so this shows that nothing was
                // loaded after the warning.
                Assert.DoesNotContain("Control", Ui.Layout(form).Text);
                Assert.Equal("ActiveReports Designer", form.Text);
            }
        }

        [Fact]
        public void AddPrefixSuffixAddsAFolderOnlyToABareNameAndAnExtensionOnlyWhenMissing()
        {
            using (DesignerForm form = Ui.Start())
            {
                // A bare name gets the folder, joined by a backslash, and the extension. A name
                // that already has a folder gets just the extension, a.xml keeps its own
                // extension, and an empty folder leaves name plus extension.
                Assert.Equal("/r/TMP\\DTEMP.RPX", form.Add_Prefix_Suffix("DTEMP", "/r/TMP", ".RPX"));
                Assert.Equal("/d/a.rpx", form.Add_Prefix_Suffix("/d/a", "/r", ".rpx"));
                Assert.Equal("/d/a.xml", form.Add_Prefix_Suffix("/d/a.xml", "/r", ".rpx"));
                Assert.Equal("a.rpx", form.Add_Prefix_Suffix("a", "", ".rpx"));
            }
        }

        [Fact]
        public void ReportFileExistsSearchesTheSubfoldersThatTheMarkerAllows()
        {
            Ui.Report(Path.Combine("NPL", "pers [p].rpx"), "P");
            Ui.Report(Path.Combine("NST", "wrong [p].rpx"), "P");
            Ui.Report(Path.Combine("MSC", "misc.rpx"), "M");
            using (DesignerForm form = Ui.Start())
            {
                // The [p] marker limits the search: the file in NPL is found, the same marker in
                // NST gives an empty string, and a name without a marker is found in MSC.
                Assert.EndsWith("NPL\\pers [p].rpx", (String)Ui.Call(form, "ReportFileExists", "pers [p]", ""));
                Assert.Equal("", Ui.Call(form, "ReportFileExists", "wrong [p]", ""));
                Assert.EndsWith("MSC\\misc.rpx", (String)Ui.Call(form, "ReportFileExists", "misc", ""));
            }
        }
    }
}
