/*
 * Builds a fixed-size dialog in code that shows the executing assembly's title and version above
 * an OK button that closes it. The title is also used as the window caption.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ActiveReports_Designer.Views
{
    /// <summary>
    /// Shows the program's title and version
    /// </summary>
    public class About : System.Windows.Forms.Form
    {
        public About()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The assembly must carry an AssemblyTitleAttribute, because the result of the cast is
            // dereferenced at once.
            String title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute))).Title;

            Label label = new Label();
            label.Text = title + "\n" + "Version " + assembly.GetName().Version.ToString();
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Dock = DockStyle.Fill;
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.Click += new System.EventHandler((sender, e) => this.Close());

            this.Text = title;
            this.ClientSize = new Size(300, 120);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(label);
            this.Controls.Add(ok);
            // Pressing Enter clicks OK, so it also closes the dialog.
            this.AcceptButton = ok;
        }
    }
}
