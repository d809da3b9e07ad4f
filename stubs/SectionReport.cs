// Stand-in for the report library's section report and viewer: not the real report engine. A
// report's layout is the rpx file's XML: a Report element holding Section elements, each holding
// Control elements. A run lists each section and the text of its controls, and the viewer shows
// that list.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace GrapeCity.ActiveReports
{
    public class SectionReport
    {
        internal XmlDocument Layout = new XmlDocument();

        public SectionReport()
        {
            Layout.LoadXml("<Report><Section Name=\"PageHeader\" /><Section Name=\"Detail\" /><Section Name=\"PageFooter\" /></Report>");
        }

        /// <summary>
        /// What the last run made of the layout, one line a section or control
        /// </summary>
        public String[] Document { get; private set; }

        public void LoadLayout(XmlReader reader)
        {
            var layout = new XmlDocument();
            layout.Load(reader);
            Layout = layout;
        }

        public void SaveLayout(XmlWriter writer)
        {
            Layout.Save(writer);
        }

        public void Run()
        {
            XmlElement root = Layout.DocumentElement;
            if (root.Name != "Report")
                throw new InvalidOperationException("The layout is not a report: its root element is <" + root.Name + ">.");

            var lines = new List<String>();
            foreach (XmlElement section in root.SelectNodes("Section"))
            {
                lines.Add("[" + section.GetAttribute("Name") + "]");
                foreach (XmlElement control in section.SelectNodes("Control"))
                    lines.Add("    " + control.GetAttribute("Text"));
            }
            Document = lines.ToArray();
        }
    }

    public class Viewer : TextBox
    {
        public Viewer()
        {
            Multiline = true;
            ReadOnly = true;
            TabStop = false;
            ScrollBars = ScrollBars.Both;
        }

        public void LoadDocument(SectionReport report)
        {
            Lines = report.Document;
        }
    }
}
