using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ActiveReports_Designer.Help
{
    /// <summary>
    /// A window that shows a page of the program's help folder
    /// </summary>
    public class HelpBrowser : System.Windows.Forms.Form
    {
        private readonly WebBrowser browser = new WebBrowser();

        /// <summary>
        /// Opens a help window on a topic, a page's path in the Help folder beside the program
        /// </summary>
        /// <param name="topic"></param>
        public static void Show(String topic)
        {
            String page = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help"), topic);
            HelpBrowser f = new HelpBrowser();
            f.Text = page;
            f.ClientSize = new Size(800, 600);
            f.browser.Dock = DockStyle.Fill;
            f.Controls.Add(f.browser);
            f.browser.Navigate(new Uri(page));
            f.Show();
        }
    }
}
