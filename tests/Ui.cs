/*
 * Drives the designer form from tests the way a user would. Start shows the form and pumps its
 * messages. Get and Call reach private instance members by reflection, and the menu, button,
 * designer and layout helpers build on Get with field names. Report writes a small report file
 * under the reports directory. Answer starts a timer that finds each new modal dialog, records its
 * texts and answers it, so it must be called before the click that opens the dialog. Parallel test
 * runs are turned off because every test shares the one application's open forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ActiveReports_Designer.Views;
using GrapeCity.ActiveReports.Design;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActiveReports_Designer.Tests
{
    /// <summary>
    /// Reaches the designer form's parts and answers its dialogs, as a user would
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// This is resolved once, when the class is first used, and every file written by Report
        /// goes under it.
        /// </summary>
        public static readonly String Reports = new regFORM().GetReportsDirectory();

        public static DesignerForm Start()
        {
            var form = new DesignerForm();
            form.Show();
            // DoEvents lets the form's load and layout messages run before the test reads its
            // controls.
            Application.DoEvents();
            return form;
        }

        public static T Get<T>(object owner, String field)
        {
            // Only non-public instance fields of the owner's runtime type are searched, so a
            // misspelled name makes GetField return null and the call throw.
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, String method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        public static ToolStripItem MenuItem(DesignerForm form, String text)
        {
            // The first item of the menu strip is taken as the File menu, and texts are matched
            // with their mnemonics, such as "&New".
            var file = (ToolStripDropDownItem)Get<ToolStrip>(form, "menuStrip").Items[0];
            return file.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        public static ToolStripItem Button(DesignerForm form, String strip, String text)
        {
            // First throws if no item has exactly that text.
            return Get<ToolStrip>(form, strip).Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        public static Designer Designer(DesignerForm form)
        {
            return Get<Designer>(form, "reportDesigner");
        }

        /// <summary>
        /// The designer's layout text, which the user edits
        /// </summary>
        public static TextBox Layout(DesignerForm form)
        {
            // This takes the first TextBox among the designer's direct child controls only.
            return Designer(form).Controls.OfType<TextBox>().First();
        }

        public static String Report(String name, String text)
        {
            String path = Path.Combine(Reports, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // For example, Report("preview.rpx", "Saved text") writes one Detail section that
            // holds Label1 with that text, and returns the full path.
            File.WriteAllText(path, "<Report><Section Name=\"Detail\"><Control Name=\"Label1\" Text=\"" + text + "\" /></Section></Report>");
            return path;
        }

        public static IEnumerable<Control> All(Control control)
        {
            // The walk is depth-first, and each child comes before its own descendants.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Answers the modal dialogs that open from now on, one step each: "Button", "Button:file
        /// name" (typed into a file dialog first), or "close". Each dialog's title and texts are
        /// recorded in the list returned.
        /// </summary>
        public static List<String> Answer(params String[] steps)
        {
            var seen = new List<String>();
            var handled = new HashSet<Form>();
            // A Windows Forms timer ticks on the UI thread, so it runs inside the modal loop that
            // a dialog opened by PerformClick pumps.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                // The handled set keeps a dialog that is still closing from being answered twice
                // on a later tick.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !handled.Contains(f));
                // A dialog that is not yet visible is left for the next tick.
                if (dialog == null || !dialog.Visible)
                    return;
                handled.Add(dialog);
                seen.Add(dialog.Text + "|" + String.Join("|", All(dialog).Select(c => c.Text)));
                // The step is chosen by how many dialogs have been seen, so the third dialog takes
                // steps[2]. Splitting at the first colon only keeps a drive colon, as in
                // "Open:C:\r\a.rpx".
                String[] step = steps[seen.Count - 1].Split(new[] { ':' }, 2);
                // After the last step the timer is disposed, so it answers no further dialogs.
                if (seen.Count == steps.Length)
                    timer.Dispose();
                if (step.Length > 1)
                    All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = step[1];
                if (step[0] == "close")
                    dialog.Close();
                else
                    All(dialog).OfType<System.Windows.Forms.Button>().First(b => b.Text == step[0]).PerformClick();
            };
            timer.Start();
            return seen;
        }
    }
}
