/*
 * Hosts an ActiveReports section-report designer in a Windows Forms window, with the library's
 * toolbox, report explorer, layer list and property grid around it. The designer's own New, Open
 * and Save commands are replaced by handlers that track the current file, the last folder and a
 * five-entry recent files list kept in m_regForm. A one-minute timer writes a recovery copy of a
 * changed report to a TMP folder and records it in m_regForm, so the next start can offer to
 * restore it through CheckForRecovery. Main builds the form, groups command-line tokens into
 * report names, tries recovery before opening a command-line report, then starts the timer and the
 * message loop. Most handlers switch the timer off while a dialog or file operation runs and back
 * on afterwards, so a tick cannot autosave in the middle of it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ActiveReports_Designer.Help;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports;

namespace ActiveReports_Designer.Views
{
    /// <summary>
    /// An ActiveReports Designer form with its toolbox, report explorer, layers and property grid
    /// </summary>
    public class DesignerForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Owns imageList and m_Timer, which are created with it in InitializeComponent, so Dispose
        /// releases them with the form.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Path of the report last loaded or saved; OnLayoutChanged resets it to null when the
        /// designer reports that its report was cleared.
        /// </summary>
        private String _reportName;

        #region Init Report Globals

        /// <summary>
        /// Report names that Main assembles from the command line; CommandLineReports acts only
        /// when this holds exactly one entry.
        /// </summary>
        ArrayList m_argList = new ArrayList();
        /// <summary>
        /// Set once OnExit or DesignerForm_FormClosing has finished its save prompt and cleanup, so
        /// the FormClosing raised by Application.Exit returns at once instead of prompting a second
        /// time.
        /// </summary>
        bool m_exiting = false;
        /// <summary>
        /// InitializeComponent replaces both dialog instances with new ones set to the rpx default
        /// extension and the default name t.rpx.
        /// </summary>
        OpenFileDialog dlgOpenFile = new OpenFileDialog();
        SaveFileDialog dlgSaveFile = new SaveFileDialog();
        /// <summary>
        /// "t.rpx" after New, otherwise the full path of the report last opened or saved; it is the
        /// suggested name in the dialogs and its folder decides their starting directory.
        /// </summary>
        String m_CurrentFileName;
        /// <summary>
        /// These strings are filled by LoadResources from the resource file, each falling back to a
        /// built-in English text when its resource is missing or empty.
        /// </summary>
        String m_file_not_found;
        String m_warning;
        String m_rpx_filter;
        String m_open;
        String m_save;
        String m_save_chgs;
        String m_recovery;
        String m_settings;
        String m_exit;
        String m_help;
        String m_about;
        String m_title;
        String m_sel0;
        String m_sel1;
        String m_preview;
        String m_save_as;
        /// <summary>
        /// Last folder a report was loaded from or saved to; starts as the reports directory and is
        /// the dialogs' fallback starting folder when the current file has no existing folder.
        /// </summary>
        String m_folder;

        /// <summary>
        /// Holds the persisted state read and written through read_data and write_data: recent
        /// files in rf[1] to rf[5], and the recovery record rd with rpxName, tmpName and status (1
        /// while a recovery copy is pending).
        /// </summary>
        readonly regFORM m_regForm;
        private System.Windows.Forms.ImageList imageList;
        /// <summary>
        /// Public so Main can start it; the 60000 ms interval set in InitializeComponent gives one
        /// autosave check per minute.
        /// </summary>
        public System.Windows.Forms.Timer m_Timer;

        /// <summary>
        /// Neither strip is built by InitializeComponent; the designer creates them in
        /// OverrideMenuItems and OverrideFileItems, so they are null until the constructor calls
        /// those.
        /// </summary>
        private System.Windows.Forms.ToolStrip menuStrip, fileStrip;
        /// <summary>
        /// The form's own strip of Preview, Settings, Help and About buttons, placed on the second
        /// row beside fileStrip.
        /// </summary>
        private readonly ToolStrip mcamStrip;
        private System.Windows.Forms.SplitContainer mainContainer;
        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.SplitContainer bodyContainer;
        private GrapeCity.ActiveReports.Design.Toolbox.Toolbox reportToolbox;
        private System.Windows.Forms.SplitContainer designerExplorerPropertyGridContainer;
        private GrapeCity.ActiveReports.Design.Designer reportDesigner;
        private System.Windows.Forms.SplitContainer explorerPropertyGridContainer;
        private System.Windows.Forms.PropertyGrid reportPropertyGrid;
        private System.Windows.Forms.TabControl reportExplorerTabControl;
        private System.Windows.Forms.TabPage reportExplorerTabPage;
        private System.Windows.Forms.TabPage layersTabPage;
        private ReportExplorer reportExplorer;
        private LayerList layerList;
        #endregion

        /// <summary>
        /// Creates the designer form and joins its toolbox, strips and designer
        /// </summary>
        public DesignerForm()
        {
            // Controls must exist before anything below touches them, including the Text that
            // LoadResources sets.
            InitializeComponent();
            // m_regForm has to exist before LoadResources, which reads the reports directory
            // through it.
            m_regForm = new regFORM();
            LoadResources();

            // Attached before the first NewReport call below, so any layout event raised while
            // building the blank report reaches OnLayoutChanged.
            reportDesigner.LayoutChanged += new EventHandler<LayoutChangedArgs>(this.OnLayoutChanged);
            this.FormClosing += new FormClosingEventHandler(this.DesignerForm_FormClosing);
            // reportToolbox is passed as the IToolboxService that receives the data components.
            LoadTools(reportToolbox);
            // Starts with a blank report; IsDirty is still false from InitializeComponent, so
            // SaveChgs returns without prompting.
            reportDesigner_New(this, EventArgs.Empty);

            // OverrideMenuItems must run before the lines below, which read menuStrip.Items[0] and
            // add its Exit item and recent files anchor.
            OverrideMenuItems();
            OverrideFileItems();
            // RF1 anchors the recent files list that reportDesigner_File builds above Exit.
            var menu = menuStrip.Items[0] as ToolStripDropDownItem;
            menu.DropDownItems.Add(new ToolStripSeparator() { Name = "RF1" });
            // Exit is added after the RF1 anchor so it stays the last item of the File menu while
            // recent files are inserted above it.
            menu.DropDownItems.Add(new ToolStripMenuItem(m_exit, null, new System.EventHandler(this.OnExit)));

            // Each button shows only its image, with the localized text as tooltip; the image keys
            // are the names given to imageList entries in InitializeComponent.
            mcamStrip = new ToolStrip(
                CreateToolStripButton(m_preview, imageList.Images["Preview.ico"], new System.EventHandler(this.OnPreview), m_preview),
                CreateToolStripButton(m_settings, imageList.Images["Settings.ico"], new System.EventHandler(this.OnSettings), m_settings),
                CreateToolStripButton(m_help, imageList.Images["Help.ico"], new System.EventHandler(this.OnHelp), m_help),
                CreateToolStripButton(m_about, imageList.Images["App.ico"], new System.EventHandler(this.OnAbout), m_about));
            // The designer menu takes row 0 alone, the file strip and mcamStrip share row 1.
            AppendToolStrip(0, menuStrip);
            AppendToolStrips(1, new ToolStrip[] { fileStrip, mcamStrip });
            // Mono sizes the strip panel for its first row only, so room is made for the second.
            toolStripContainer.TopToolStripPanel.MinimumSize = new Size(0, menuStrip.Height + fileStrip.Height);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds nested split containers: mainContainer holds the strip container above the body;
        /// bodyContainer puts the toolbox beside the rest; designerExplorerPropertyGridContainer
        /// puts the designer beside a side panel; explorerPropertyGridContainer stacks the explorer
        /// and layer tabs over the property grid. Sizes and texts come from the form's resources,
        /// and the timer's Tick is wired to Timer_Tick here.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignerForm));
			this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
			this.mainContainer = new System.Windows.Forms.SplitContainer();
			this.bodyContainer = new System.Windows.Forms.SplitContainer();
			this.reportToolbox = new GrapeCity.ActiveReports.Design.Toolbox.Toolbox();
			this.designerExplorerPropertyGridContainer = new System.Windows.Forms.SplitContainer();
			this.reportDesigner = new GrapeCity.ActiveReports.Design.Designer();
			this.explorerPropertyGridContainer = new System.Windows.Forms.SplitContainer();
			this.reportExplorerTabControl = new System.Windows.Forms.TabControl();
			this.reportExplorerTabPage = new System.Windows.Forms.TabPage();
			this.reportExplorer = new GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer();
			this.layersTabPage = new System.Windows.Forms.TabPage();
			this.layerList = new GrapeCity.ActiveReports.Design.LayerList();
			this.reportPropertyGrid = new System.Windows.Forms.PropertyGrid();
			this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
			this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.m_Timer = new System.Windows.Forms.Timer(this.components);
			this.toolStripContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mainContainer)).BeginInit();
			this.mainContainer.Panel1.SuspendLayout();
			this.mainContainer.Panel2.SuspendLayout();
			this.mainContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bodyContainer)).BeginInit();
			this.bodyContainer.Panel1.SuspendLayout();
			this.bodyContainer.Panel2.SuspendLayout();
			this.bodyContainer.SuspendLayout();
			((GrapeCity.ActiveReports.Design.Toolbox.GroupListbar)(this.reportToolbox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.designerExplorerPropertyGridContainer)).BeginInit();
			this.designerExplorerPropertyGridContainer.Panel1.SuspendLayout();
			this.designerExplorerPropertyGridContainer.Panel2.SuspendLayout();
			this.designerExplorerPropertyGridContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.explorerPropertyGridContainer)).BeginInit();
			this.explorerPropertyGridContainer.Panel1.SuspendLayout();
			this.explorerPropertyGridContainer.Panel2.SuspendLayout();
			this.explorerPropertyGridContainer.SuspendLayout();
			this.reportExplorerTabControl.SuspendLayout();
			this.reportExplorerTabPage.SuspendLayout();
			this.layersTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer
			// 
			resources.ApplyResources(this.toolStripContainer.ContentPanel, "toolStripContainer.ContentPanel");
			resources.ApplyResources(this.toolStripContainer, "toolStripContainer");
			this.toolStripContainer.Name = "toolStripContainer";
			// 
			// mainContainer
			// 
			resources.ApplyResources(this.mainContainer, "mainContainer");
			this.mainContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.mainContainer.Name = "mainContainer";
			// 
			// mainContainer.Panel1
			// 
			this.mainContainer.Panel1.Controls.Add(this.toolStripContainer);
			// 
			// mainContainer.Panel2
			// 
			this.mainContainer.Panel2.Controls.Add(this.bodyContainer);
			// 
			// bodyContainer
			// 
			resources.ApplyResources(this.bodyContainer, "bodyContainer");
			this.bodyContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.bodyContainer.Name = "bodyContainer";
			// 
			// bodyContainer.Panel1
			// 
			this.bodyContainer.Panel1.Controls.Add(this.reportToolbox);
			// 
			// bodyContainer.Panel2
			// 
			this.bodyContainer.Panel2.Controls.Add(this.designerExplorerPropertyGridContainer);
			// 
			// reportToolbox
			// 
			this.reportToolbox.DesignerHost = null;
			resources.ApplyResources(this.reportToolbox, "reportToolbox");
			this.reportToolbox.Name = "reportToolbox";
			// 
			// designerExplorerPropertyGridContainer
			// 
			resources.ApplyResources(this.designerExplorerPropertyGridContainer, "designerExplorerPropertyGridContainer");
			this.designerExplorerPropertyGridContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.designerExplorerPropertyGridContainer.Name = "designerExplorerPropertyGridContainer";
			// 
			// designerExplorerPropertyGridContainer.Panel1
			// 
			this.designerExplorerPropertyGridContainer.Panel1.Controls.Add(this.reportDesigner);
			// 
			// designerExplorerPropertyGridContainer.Panel2
			// 
			this.designerExplorerPropertyGridContainer.Panel2.Controls.Add(this.explorerPropertyGridContainer);
			// 
			// reportDesigner
			// 
			resources.ApplyResources(this.reportDesigner, "reportDesigner");
			this.reportDesigner.EnablePreview = false;
			this.reportDesigner.IsDirty = false;
			this.reportDesigner.LockControls = false;
			this.reportDesigner.Name = "reportDesigner";
			this.reportDesigner.PreviewPages = 10;
			this.reportDesigner.PromptUser = true;
			this.reportDesigner.PropertyGrid = null;
			this.reportDesigner.ReportTabsVisible = true;
			this.reportDesigner.ShowDataSourceIcon = true;
			this.reportDesigner.Toolbox = null;
			this.reportDesigner.ToolBoxItem = null;
			// 
			// explorerPropertyGridContainer
			// 
			resources.ApplyResources(this.explorerPropertyGridContainer, "explorerPropertyGridContainer");
			this.explorerPropertyGridContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.explorerPropertyGridContainer.Name = "explorerPropertyGridContainer";
			// 
			// explorerPropertyGridContainer.Panel1
			// 
			this.explorerPropertyGridContainer.Panel1.Controls.Add(this.reportExplorerTabControl);
			// 
			// explorerPropertyGridContainer.Panel2
			// 
			this.explorerPropertyGridContainer.Panel2.Controls.Add(this.reportPropertyGrid);
			// 
			// reportExplorerTabControl
			// 
			this.reportExplorerTabControl.Controls.Add(this.reportExplorerTabPage);
			this.reportExplorerTabControl.Controls.Add(this.layersTabPage);
			resources.ApplyResources(this.reportExplorerTabControl, "reportExplorerTabControl");
			this.reportExplorerTabControl.Name = "reportExplorerTabControl";
			this.reportExplorerTabControl.SelectedIndex = 0;
			// 
			// reportExplorerTabPage
			// 
			this.reportExplorerTabPage.Controls.Add(this.reportExplorer);
			resources.ApplyResources(this.reportExplorerTabPage, "reportExplorerTabPage");
			this.reportExplorerTabPage.Name = "reportExplorerTabPage";
			this.reportExplorerTabPage.UseVisualStyleBackColor = true;
			// 
			// reportExplorer
			// 
			resources.ApplyResources(this.reportExplorer, "reportExplorer");
			this.reportExplorer.Name = "reportExplorer";
			this.reportExplorer.ReportDesigner = this.reportDesigner;
			// 
			// layersTabPage
			// 
			this.layersTabPage.Controls.Add(this.layerList);
			resources.ApplyResources(this.layersTabPage, "layersTabPage");
			this.layersTabPage.Name = "layersTabPage";
			this.layersTabPage.UseVisualStyleBackColor = true;
			// 
			// layerList
			// 
			resources.ApplyResources(this.layerList, "layerList");
			this.layerList.Name = "layerList";
			this.layerList.ReportDesigner = null;
			// 
			// reportPropertyGrid
			// 
			resources.ApplyResources(this.reportPropertyGrid, "reportPropertyGrid");
			this.reportPropertyGrid.Name = "reportPropertyGrid";
			// 
			// dlgSaveFile
			// 
			this.dlgSaveFile.DefaultExt = "rpx";
			this.dlgSaveFile.FileName = "t.rpx";
			this.dlgSaveFile.InitialDirectory = "\\";
			// 
			// dlgOpenFile
			// 
			this.dlgOpenFile.DefaultExt = "rpx";
			this.dlgOpenFile.FileName = "t.rpx";
			this.dlgOpenFile.InitialDirectory = "\\";
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "Preview.ico");
			this.imageList.Images.SetKeyName(1, "Help.ico");
			this.imageList.Images.SetKeyName(2, "App.ico");
			this.imageList.Images.SetKeyName(3, "Settings.ico");
			// 
			// m_Timer
			// 
			this.m_Timer.Interval = 60000;
			this.m_Timer.Tick += new System.EventHandler(this.Timer_Tick);
			// 
			// DesignerForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainContainer);
			this.Name = "DesignerForm";
			this.toolStripContainer.ResumeLayout(false);
			this.toolStripContainer.PerformLayout();
			this.mainContainer.Panel1.ResumeLayout(false);
			this.mainContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mainContainer)).EndInit();
			this.mainContainer.ResumeLayout(false);
			this.bodyContainer.Panel1.ResumeLayout(false);
			this.bodyContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.bodyContainer)).EndInit();
			this.bodyContainer.ResumeLayout(false);
			((GrapeCity.ActiveReports.Design.Toolbox.GroupListbar)(this.reportToolbox)).EndInit();
			this.designerExplorerPropertyGridContainer.Panel1.ResumeLayout(false);
			this.designerExplorerPropertyGridContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.designerExplorerPropertyGridContainer)).EndInit();
			this.designerExplorerPropertyGridContainer.ResumeLayout(false);
			this.explorerPropertyGridContainer.Panel1.ResumeLayout(false);
			this.explorerPropertyGridContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.explorerPropertyGridContainer)).EndInit();
			this.explorerPropertyGridContainer.ResumeLayout(false);
			this.reportExplorerTabControl.ResumeLayout(false);
			this.reportExplorerTabPage.ResumeLayout(false);
			this.layersTabPage.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        /// <summary>
        /// Appends a toolstrip to the container at a specified row
        /// </summary>
        /// <param name="row"></param>
        /// <param name="strip"></param>
        private void AppendToolStrip( int row, ToolStrip strip )
        {
            // Join places the strip on the given row of the top panel of toolStripContainer.
            toolStripContainer.TopToolStripPanel.Join( strip, row );
        }

        /// <summary>
        /// Appends toolstrips to the container at a specified row
        /// </summary>
        /// <param name="row"></param>
        /// <param name="toolStrips"></param>
        private void AppendToolStrips( int row, System.Collections.Generic.IList<ToolStrip> toolStrips )
		{
			// The strips are joined from the last list entry to the first; with fileStrip and
			// mcamStrip, i becomes 1 and joins mcamStrip, then 0 and joins fileStrip, then -1 ends
			// the loop.
			ToolStripPanel panel = toolStripContainer.TopToolStripPanel;

			// An empty list gives i = 0, so the loop body never runs.
			int i = toolStrips.Count;
			while ( --i >= 0 )
			{
				panel.Join( toolStrips[i], row );
			}
		}

        /// <summary>
        /// Creates a toolstrip button given text, image, and toolTip
        /// </summary>
        /// <param name="text"></param>
        /// <param name="image"></param>
        /// <param name="handler"></param>
        /// <param name="toolTip"></param>
        /// <returns></returns>
        private static ToolStripButton CreateToolStripButton( string text, Image image, System.EventHandler handler, string toolTip )
		{
			// Text is still set although only the image is drawn; DoubleClickEnabled lets the
			// button raise DoubleClick as well as Click.
			return new ToolStripButton( text, image, handler )
			{
				DisplayStyle = ToolStripItemDisplayStyle.Image,
				ToolTipText = toolTip,
				DoubleClickEnabled = true
			};
		}

        #endregion

        #region Public Methods
        /// <summary>
        /// Creates the report explorer if required
        /// </summary>
        private void CreateReportExplorer()
        {
            // Moves the single reportExplorer instance between two homes: section reports show it
            // alone in the side panel, other report types show the tab control with the explorer
            // and layers pages.
            if (reportDesigner.ReportType == DesignerReportType.Section)
            {
                // Acting only when the tab control is present makes repeated calls for the same
                // report type do nothing.
                if (explorerPropertyGridContainer.Panel1.Controls.Contains(reportExplorerTabControl))
                {
                    reportExplorerTabControl.TabPages[0].SuspendLayout();
                    explorerPropertyGridContainer.Panel1.SuspendLayout();
                    explorerPropertyGridContainer.Panel1.Controls.Remove(reportExplorerTabControl);
                    // Adding the explorer to the panel takes it out of the first tab page, since a
                    // Windows Forms control has only one parent.
                    explorerPropertyGridContainer.Panel1.Controls.Add(reportExplorer);
                    reportExplorerTabControl.TabPages[0].ResumeLayout();
                    explorerPropertyGridContainer.Panel1.ResumeLayout();
                }
            }
            else if (!explorerPropertyGridContainer.Panel1.Controls.Contains(reportExplorerTabControl))
            {
                reportExplorerTabControl.TabPages[0].SuspendLayout();
                explorerPropertyGridContainer.Panel1.SuspendLayout();
                explorerPropertyGridContainer.Panel1.Controls.Remove(reportExplorer);
                reportExplorerTabControl.TabPages[0].Controls.Add(reportExplorer);
                explorerPropertyGridContainer.Panel1.Controls.Add(reportExplorerTabControl);
                reportExplorerTabControl.TabPages[0].ResumeLayout();
                explorerPropertyGridContainer.Panel1.ResumeLayout();
            }
        }

        /// <summary>
        /// Enables the toolbox tabs
        /// </summary>
        private void EnableTabs()
        {
            // Same toolbox refresh as OnLayoutChanged performs; called after each New, Open, Save,
            // Save As, recovery and command-line load so the toolbox matches the current report.
            reportToolbox.Reorder(reportDesigner);
            reportToolbox.EnsureCategories();
            reportToolbox.Refresh();
        }

        /// <summary>
        /// Updates the Toolbox and ReportExplorer when designer layout changes
        /// </summary>
        private void OnLayoutChanged(object sender, LayoutChangedArgs e)
        {
            // Only report load and report clear rebuild the toolbox and explorer; every other
            // layout change is ignored here.
            if ((e.Type == LayoutChangeType.ReportLoad) || (e.Type == LayoutChangeType.ReportClear))
            {
                reportToolbox.Reorder(reportDesigner);
                reportToolbox.EnsureCategories();
                reportToolbox.Refresh();
                
                // rebuild the report explorer
                CreateReportExplorer();
            }

            // A cleared report has no file, so the stored report name is dropped as well.
            if (e.Type == LayoutChangeType.ReportClear)
                _reportName = null;
        }

        /// <summary>
        /// Populates the toolbox's exposed Component collection with the available data components
        /// </summary>
        /// <param name="toolbox">Toolbox service</param>
        private static void LoadTools(IToolboxService toolbox)
        {
            // Eight data component types, each wrapped in a ToolboxItem and added under the "Data"
            // category.
            Type[] tools = {
                          typeof(System.Data.DataSet),
                          typeof(System.Data.DataView),
                          typeof(System.Data.OleDb.OleDbConnection),
                          typeof(System.Data.OleDb.OleDbDataAdapter),
                          typeof(System.Data.Odbc.OdbcConnection),
                          typeof(System.Data.Odbc.OdbcDataAdapter),
                          typeof(System.Data.SqlClient.SqlConnection),
                          typeof(System.Data.SqlClient.SqlDataAdapter),
                      };

            foreach (Type tool in tools)
            {
                toolbox.AddToolboxItem(new ToolboxItem(tool), "Data");
            }
        }

        /// <summary>
        /// Returns the position of a file in the recent files list, or 0 if absent
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private int RecentFileExists(String filename)
        {
            // Checks slots 1 to 5 in order and returns the first exact match; each slot must hold
            // a string, empty when unused, because CompareTo is called on it.
            if (m_regForm.m_data.rf[1].CompareTo(filename) == 0)
                return 1;
            if (m_regForm.m_data.rf[2].CompareTo(filename) == 0)
                return 2;
            if (m_regForm.m_data.rf[3].CompareTo(filename) == 0)
                return 3;
            if (m_regForm.m_data.rf[4].CompareTo(filename) == 0)
                return 4;
            if (m_regForm.m_data.rf[5].CompareTo(filename) == 0)
                return 5;
            return 0;
        }
        
        /// <summary>
        /// Saves the report filename to the recent files list
        /// </summary>
        /// <param name="filename"></param>
        private void RecentFileSave(String filename)
        {
            // Moves a name to the top of the five-slot list. Example with [A,B,C,D,E]: saving C
            // gives i = 3, so slot 3 takes B, slot 2 takes A, slot 1 takes C, giving [C,A,B,D,E].
            // A new name F gives i = 5 and [F,A,B,C,D], dropping E; a name already in slot 1 skips
            // the loop.
            m_Timer.Enabled = false;

            int i = RecentFileExists(filename);
            if (i == 0)
                i = 5;
            for (; i > 1; i--)
                m_regForm.m_data.rf[i] = m_regForm.m_data.rf[i - 1];
            m_regForm.m_data.rf[1] = filename;
            // The updated list is stored at once, with the timer held off so no tick writes
            // m_regForm during the change.
            m_regForm.write_data();

            m_Timer.Enabled = true;
        }

        /// <summary>
        /// Gets the user default Reports directory
        /// </summary>
        /// <returns></returns>
        private string GetReportsDirectory()
        {
            // Delegates to m_regForm; the returned folder is the base for the TMP and XML
            // subfolders and the fallback search folder.
            return m_regForm.GetReportsDirectory();
        }

        /// <summary>
        /// Gets the last path stored in the registry
        /// </summary>
        /// <returns></returns>
        public string GetLastPath()
        {
            return m_regForm.GetLastPath();
        }

        /// <summary>
        /// Sets the last path to the current report
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetLastPath(String value)
        {
            return m_regForm.SetLastPath(value);
        }

        /// <summary>
        /// Returns a temp file name using a filename, prefix, and suffix
        /// </summary>
        /// <param name="Filename"></param>
        /// <param name="Ext"></param>
        /// <returns></returns>
        private String TempName(String Filename, String Ext)
        {
            // TempName("DTEMP", ".RPX") gives the TMP folder joined with DTEMP.RPX;
            // GetTmpDirectory creates that folder if needed.
            return Add_Prefix_Suffix(Filename, GetTmpDirectory(), Ext);
        }

        /// <summary>
        /// Save temporary file every 60 seconds
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // A changed report is written to the recovery file each tick, and the record names
            // both the real file and the copy with status 1.
            if ((reportDesigner != null) && reportDesigner.IsDirty)
            {
                m_Timer.Enabled = false;
                // The recovery file has the same name on every tick, so each save overwrites the
                // previous copy.
                String tempName = TempName("DTEMP", ".RPX");
                reportDesigner.SaveReport(new FileInfo(tempName));
                // Marks the report changed again after writing the recovery copy, so SaveChgs
                // still asks for a real save.
                reportDesigner.IsDirty = true;
                // For a report never saved this is "t.rpx", which is what CheckForRecovery later
                // shows and restores as the current name.
                m_regForm.m_data.rd.rpxName = m_CurrentFileName;
                m_regForm.m_data.rd.tmpName = tempName;
                m_regForm.m_data.rd.status = 1;
                m_regForm.write_data();

                m_Timer.Enabled = true;
            }
            else
            {
                // Once the report is no longer changed, a pending status 1 is cleared so the next
                // start does not offer an out-of-date copy; status 0 is left alone to avoid
                // needless writes.
                if (m_regForm.m_data.rd.status == 1)
                {
                    m_regForm.m_data.rd.status = 0;
                    m_regForm.write_data();
                }
            }
        }

        /// <summary>
        /// Reads resouce id text
        /// </summary>
        /// <param name="rm"></param>
        /// <param name="ids"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private String ReadResource(ResourceManager rm, String ids, String text)
        {
            // Returns the resource text unless it is null or empty; for example a missing
            // "warning" entry yields the default "Warning".
            String temp = rm.GetString(ids);
            if ((temp != null) && (temp.Length > 0))
                return temp;
            return text;
        }

        /// <summary>
        /// Adds prefix and suffix to a given filename
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="prefix"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public string Add_Prefix_Suffix(string filename, string prefix, string suffix)
        {
            String result;

            // The prefix folder is applied only when filename has no folder of its own, and the
            // suffix only when it has no extension. Example: ("DTEMP", "D:\Reports\TMP", ".RPX")
            // gives D:\Reports\TMP\DTEMP.RPX, while "D:\x\a.rpx" comes back unchanged.
            if ((Path.GetDirectoryName(filename).Length == 0) &&
                 (prefix.Length > 0))
                result = prefix + "\\" + filename;
            else
                result = filename;

            // An empty prefix leaves a bare name unqualified, so "a" with prefix "" and suffix
            // ".rpx" becomes "a.rpx".
            if (!Path.HasExtension(result))
                result += suffix;
            return result;
        }

        /// <summary>
        /// Override the File menu items with the form's own handlers
        /// </summary>
        private void OverrideMenuItems()
        {
            // Takes the first strip of the designer's menu set; its first item is the File menu
            // handled below.
            menuStrip = reportDesigner.CreateToolStrips(DesignerToolStrips.Menu)[0];

            var menu = menuStrip.Items[0] as System.Windows.Forms.ToolStripDropDownItem;
            // Each click on File rebuilds the recent files entries through reportDesigner_File
            // before the drop-down shows.
            menu.Click += new System.EventHandler(this.reportDesigner_File);

            // replace the new, open, and save items
            for (int i = 0; i < menu.DropDownItems.Count; i++)
            {
                // Items are matched by their exact text, so an item with any other text keeps the
                // designer's own handler. A match is rebuilt with the same text, image, shortcut,
                // style, tooltip and owner, put at the same index, and the original is disposed.
                if (menu.DropDownItems[i].Text.CompareTo("&New") == 0)
                {
                    System.EventHandler c = new System.EventHandler(this.reportDesigner_New);
                    var m = menu.DropDownItems[i] as ToolStripMenuItem;
                    var x = new ToolStripMenuItem(m.Text, m.Image, c, m.ShortcutKeys);
                    x.DisplayStyle = m.DisplayStyle;
                    x.ToolTipText = m.ToolTipText;
                    x.Owner = m.Owner;
                    menu.DropDownItems.RemoveAt(i);
                    menu.DropDownItems.Insert(i, x);
                    m.Dispose();
                }
                // After a replacement at index i, this test sees the new item, whose text cannot
                // also be "&Open", so one item is handled at most once per pass.
                if (menu.DropDownItems[i].Text.CompareTo("&Open") == 0)
                {
                    System.EventHandler c = new System.EventHandler(this.reportDesigner_Open);
                    var m = menu.DropDownItems[i] as ToolStripMenuItem;
                    var x = new ToolStripMenuItem(m.Text, m.Image, c, m.ShortcutKeys);
                    x.DisplayStyle = m.DisplayStyle;
                    x.ToolTipText = m.ToolTipText;
                    x.Owner = m.Owner;
                    menu.DropDownItems.RemoveAt(i);
                    menu.DropDownItems.Insert(i, x);
                    m.Dispose();
                }
                // Save is replaced like New and Open, and a Save As item wired to
                // reportDesigner_SaveAs is inserted right after it.
                if (menu.DropDownItems[i].Text.CompareTo("&Save") == 0)
                {
                    System.EventHandler c = new System.EventHandler(this.reportDesigner_Save);
                    var m = menu.DropDownItems[i] as ToolStripMenuItem;
                    var x = new ToolStripMenuItem(m.Text, m.Image, c, m.ShortcutKeys);
                    x.DisplayStyle = m.DisplayStyle;
                    x.ToolTipText = m.ToolTipText;
                    x.Owner = m.Owner;
                    menu.DropDownItems.RemoveAt(i);
                    menu.DropDownItems.Insert(i, x);

                    c = new System.EventHandler(this.reportDesigner_SaveAs);
                    x = new ToolStripMenuItem(m_save_as, m.Image, c);
                    x.DisplayStyle = m.DisplayStyle;
                    x.Owner = m.Owner;
                    // The loop later reaches Save As at i + 1; its text matches none of the three
                    // tests, so it is left as is.
                    menu.DropDownItems.Insert(i + 1, x);

                    m.Dispose();
                }
            }

            // delete the data sources menu item
            menuStrip.Items.RemoveAt(1);
        }

        /// <summary>
        /// Override File Toolstrip Items with File Overrides
        /// </summary>
        private void OverrideFileItems()
        {
            // Takes the first strip of the designer's report set and swaps its New, Open and Save
            // buttons the same way as the menu, without shortcuts and without a Save As entry.
            fileStrip = reportDesigner.CreateToolStrips(DesignerToolStrips.Report)[0];

            for (int i = 0; i < fileStrip.Items.Count; i++)
            {
                // m keeps pointing to the original button even after it is replaced, so the later
                // tests read its text, which matches at most one of the three.
                var m = fileStrip.Items[i] as System.Windows.Forms.ToolStripButton;

                if (m.Text.CompareTo("&New") == 0)
                {
                    System.EventHandler c = new System.EventHandler(this.reportDesigner_New);
                    var x = new ToolStripButton(m.Text, m.Image, c);
                    x.DisplayStyle = m.DisplayStyle;
                    x.ToolTipText = m.ToolTipText;
                    x.Owner = m.Owner;
                    fileStrip.Items.RemoveAt(i);
                    fileStrip.Items.Insert(i, x);
                    m.Dispose();
                }
                if (m.Text.CompareTo("&Open") == 0)
                {
                    System.EventHandler c = new System.EventHandler(this.reportDesigner_Open);
                    var x = new ToolStripButton(m.Text, m.Image, c);
                    x.DisplayStyle = m.DisplayStyle;
                    x.ToolTipText = m.ToolTipText;
                    x.Owner = m.Owner;
                    fileStrip.Items.RemoveAt(i);
                    fileStrip.Items.Insert(i, x);
                    m.Dispose();
                }
                if (m.Text.CompareTo("&Save") == 0)
                {
                    System.EventHandler c = new System.EventHandler(this.reportDesigner_Save);
                    var x = new ToolStripButton(m.Text, m.Image, c);
                    x.DisplayStyle = m.DisplayStyle;
                    x.ToolTipText = m.ToolTipText;
                    x.Owner = m.Owner;
                    fileStrip.Items.RemoveAt(i);
                    fileStrip.Items.Insert(i, x);
                    m.Dispose();
                }
            }
        }

        /// <summary>
        /// Load Resource File strings
        /// </summary>
        private void LoadResources()
        {
            // Strings come from the ActiveReports_Designer.Properties.Resources table in this
            // assembly.
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("ActiveReports_Designer.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());

            m_file_not_found = ReadResource(rm, "file_not_found", "(file not found)");
            m_warning = ReadResource(rm, "warning", "Warning");
            m_rpx_filter = ReadResource(rm, "rpx_filter", "RPX Files (*.rpx)|*.rpx");
            m_open = ReadResource(rm, "open", "&Open...");
            m_save = ReadResource(rm, "save", "&Save");
            m_save_chgs = ReadResource(rm, "save_chgs", "Save changes to current report?");
            m_recovery = ReadResource(rm, "recovery", "Recovery report from previous session?");
            m_settings = ReadResource(rm, "mnuSettings", "Confi&g...");
            m_about = ReadResource(rm, "mnuAbout", "&About...");
            m_help = ReadResource(rm, "mnuHelp", "&Help");
            m_preview = ReadResource(rm, "mnuPreview", "&Preview...");
            m_save_as = ReadResource(rm, "mnuSaveAs", "Save As...");
            m_exit = ReadResource(rm, "mnuExit", "E&xit");
            m_sel0 = ReadResource(rm, "selection_null", "No Selection");
            m_sel1 = ReadResource(rm, "selection_curr", "Current Selection:");
            m_title = ReadResource(rm, "titleDesigner", "ActiveReports Designer");
            // The bare title is shown until a file is loaded or saved, after which " - " and the
            // path are appended.
            this.Text = m_title;

            // Needs m_regForm, which the constructor builds before calling this method.
            m_folder = GetReportsDirectory();
        }

        /// <summary>
        /// Asks the user to save the changes to the report
        /// </summary>
        /// <param name="allow_cancel"></param>
        /// <returns></returns>
        private bool SaveChgs(bool allow_cancel)
        {
            // Returns false only when the user cancels, either at the prompt or in the save
            // dialog; it returns true when nothing changed, when the user answers No, or after
            // saving. The timer is re-enabled on every return path.
            m_Timer.Enabled = false;

            if ((reportDesigner != null) && reportDesigner.IsDirty)
            {
                DialogResult state;

                if (allow_cancel)
                {
                    // With allow_cancel the prompt offers Cancel; without it only Yes and No are
                    // offered.
                    state = System.Windows.Forms.MessageBox.Show(m_save_chgs, m_save, MessageBoxButtons.YesNoCancel);
                    if (state == DialogResult.Cancel)
                    {
                        m_Timer.Enabled = true;
                        return false;
                    }
                }
                else
                    state = System.Windows.Forms.MessageBox.Show(m_save_chgs, m_save, MessageBoxButtons.YesNo);

                if (state == DialogResult.Yes)
                {
                    dlgSaveFile.Title = m_save;
                    dlgSaveFile.FileName = m_CurrentFileName;
                    dlgSaveFile.Filter = m_rpx_filter;
                    // For "t.rpx" the folder part is empty, so the dialog starts in m_folder;
                    // otherwise it starts in the current file's folder if that still exists.
                    String temp = Path.GetDirectoryName(m_CurrentFileName);
                    if ((temp != null) && (temp.Length > 1) && Directory.Exists(temp))
                        dlgSaveFile.InitialDirectory = temp;
                    else
                        dlgSaveFile.InitialDirectory = m_folder;
                    // state is reused, so any dialog result other than Cancel or OK falls through
                    // without saving and still returns true.
                    state = dlgSaveFile.ShowDialog(this);
                    if (state == DialogResult.Cancel)
                    {
                        m_Timer.Enabled = true;
                        return false;
                    }
                    if (state == DialogResult.OK)
                    {
                        // A successful save updates the folder, the current name, the title and
                        // the recent list, and clears IsDirty.
                        reportDesigner.SaveReport(new FileInfo(dlgSaveFile.FileName));
                        m_folder = Path.GetDirectoryName(dlgSaveFile.FileName);
                        m_CurrentFileName = dlgSaveFile.FileName;
                        this.Text = m_title + " - " + m_CurrentFileName;
                        reportDesigner.IsDirty = false;
                        RecentFileSave(m_CurrentFileName);
                        _reportName = m_CurrentFileName;
                    }
                }
            }

            m_Timer.Enabled = true;
            return true;
        }

        /// <summary>
        /// Form closing event for the Exit menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExit(object sender, System.EventArgs e)
        {
            // Stopped first so no tick writes a new recovery copy while the exit prompt is open.
            m_Timer.Stop();

            // save changes
            if (!SaveChgs(true))
                return;

            //Delete temporary report name
            String tempName = TempName("DTEMP", ".RPX");
            // The recovery copy is no longer needed after a normal exit.
            if (File.Exists(tempName))
                File.Delete(tempName);

            // Status 0 keeps CheckForRecovery from offering a copy at the next start.
            m_regForm.m_data.rd.status = 0;
            m_regForm.write_data();

            // Must be set before Application.Exit, whose FormClosing would otherwise run the save
            // prompt again in DesignerForm_FormClosing.
            m_exiting = true;
            Application.Exit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Determines which report type based on filename
        /// </summary>
        /// <param name="report_name"></param>
        /// <returns></returns>
        private int Report_TypeFromName(String report_name)
        {
            // Codes come from the file name without folder or extension, tested in this order:
            // leading '-' gives 0, "[s]" gives 1, "[p]" gives 2, "[ss]" gives -3, none gives -1.
            // Example: "-Sales [p]" gives 0 because the dash is tested first; the tests are
            // case-sensitive, so "[S]" gives -1.
            string name = Path.GetFileNameWithoutExtension(report_name);

            if ((name.Length > 0) && (name[0] == '-'))
                return 0; //negative flag
            // "[ss]" does not contain "[s]" as a substring, so subreport names reach their own
            // test.
            if (name.Contains("[s]"))
                return 1; //standard
            if (name.Contains("[p]"))
                return 2; //personalized
            if (name.Contains("[ss]"))
                return -3; //sub report
            return -1;    //no header
        }

        /// <summary>
        /// Determines report type based on prefix and subfolder
        /// </summary>
        /// <param name="report_name"></param>
        /// <returns></returns>
        private int Report_TypeFromPath(String report_name)
        {
            // A name marker wins; only names without one fall back to the folder test, which uses
            // the codes 11, 22 and 33.
            int type = Report_TypeFromName(report_name);
            if (type != -1)
                return type;

            // Uppercasing and adding a trailing backslash lets a file directly in a folder named
            // nst match. Example: "D:\R\nst\A.rpx" gives "D:\R\NST\", which contains "\NST\" and
            // returns 11.
            string path = (Path.GetDirectoryName(report_name) + "\\").ToUpper();
            if (path.Contains("\\NST\\"))
                return 11; //standard
            if (path.Contains("\\NPL\\"))
                return 22; //personalized
            if (path.Contains("\\SST\\"))
                return 33; //subreport
            return -1; //no criteria
        }

        /// <summary>
        /// Determines subname from report name
        /// </summary>
        /// <param name="report_name"></param>
        /// <returns></returns>
        private String Report_SubName(String report_name)
        {
            // Marked names come back without folder, extension or marker and trimmed: "-Sales"
            // gives "Sales", "Sales [s]" gives "Sales". A name without a marker comes back as the
            // full input, folder and extension included.
            int type = Report_TypeFromName(report_name);
            string name = Path.GetFileNameWithoutExtension(report_name);
            String result = report_name;

            if (type == 0) //negative flag
            {
                result = name.Remove(0, 1).Trim();
                return result;
            }

            if (type == 1) //standard
            {
                int ndx = name.IndexOf("[s]");
                if (ndx >= 0)
                {
                    result = name.Remove(ndx, 3).Trim();
                    return result;
                }
            }
            if (type == 2) //personalized
            {
                int ndx = name.IndexOf("[p]");
                if (ndx >= 0)
                {
                    result = name.Remove(ndx, 3).Trim();
                    return result;
                }
            }
            if (type == -3) //subreport
            {
                int ndx = name.IndexOf("[ss]");
                if (ndx >= 0)
                {
                    result = name.Remove(ndx, 4).Trim();
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Determines if report file exists
        /// </summary>
        /// <param name="rpxFilename"></param>
        /// <param name="myPrefix"></param>
        /// <returns></returns>
        private String ReportFileExists(String rpxFilename, String myPrefix)
        {
            // Search order: the input's folder, else myPrefix, else the reports directory; then
            // the reports directory on the second pass. Each pass tries name.rpx in that folder,
            // then the NST, NPL, SST and MSC subfolders the name's marker allows. Example: "Sales
            // [p]" tries prefix\Sales [p].rpx, then prefix\NPL\Sales [p].rpx. Returns "" when
            // nothing exists.
            String filename;
            String name = Path.GetFileNameWithoutExtension(rpxFilename);
            String path;
            String prefix = Path.GetDirectoryName(rpxFilename);

            if (prefix.Length < 1)
                prefix = myPrefix;
            if (prefix.Length < 1)
                prefix = GetReportsDirectory();

            //loop twice, the second time in the reports directory
            for (int i = 0; i < 2; i++)
            {
                name = Path.GetFileNameWithoutExtension(rpxFilename);

                //test filename without revisions
                filename = Add_Prefix_Suffix(name, prefix, ".rpx");
                // The name keeps any marker and its extension is always replaced by .rpx, since
                // name has none.
                if (File.Exists(filename))
                    return filename;

                int reportType = Report_TypeFromName(rpxFilename);

                //test with NST subfolder
                if ((reportType == 0) || (reportType == 1) || (reportType == -1))
                {
                    path = prefix + "\\NST";
                    filename = Add_Prefix_Suffix(name, path, ".rpx");
                    if (File.Exists(filename))
                        return filename;
                }

                //test with NPL subfolder
                if ((reportType == 0) || (reportType == 2) || (reportType == -1))
                {
                    path = prefix + "\\NPL";
                    filename = Add_Prefix_Suffix(name, path, ".rpx");
                    if (File.Exists(filename))
                        return filename;
                }

                //test with SST subfolder
                if ((reportType == 0) || (reportType == -3) || (reportType == -1))
                {
                    path = prefix + "\\SST";
                    filename = Add_Prefix_Suffix(name, path, ".rpx");
                    if (File.Exists(filename))
                        return filename;
                }

                //test with MSC subfolder
                if ((reportType == 0) || (reportType == -1))
                {
                    path = prefix + "\\MSC";
                    filename = Add_Prefix_Suffix(name, path, ".rpx");
                    if (File.Exists(filename))
                        return filename;
                }

                // The second pass searches the reports directory; when the first prefix was
                // already that folder, the same paths are tried again.
                prefix = GetReportsDirectory();
            }
            return "";
        }

        /// <summary>
        /// Report File Not Found dialog
        /// </summary>
        /// <param name="filename"></param>
        private void FileNotFound(String filename)
        {
            // The dialog shows the name in upper case over the localized not-found text, with the
            // timer held off while it is open.
            m_Timer.Enabled = false;

            String strMsg = filename.ToUpper() + "\n" + m_file_not_found;
            MessageBox.Show(strMsg, m_warning, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

            m_Timer.Enabled = true;
        }

        /// <summary>
        /// Allow recovery of report from previous session
        /// </summary>
        /// <returns></returns>
        public bool CheckForRecovery()
        {
            // Status is cleared and written before the user is asked, so a pending copy is offered
            // once whether the answer is Yes, No, or the load fails.
            m_regForm.read_data();
            bool recov = (m_regForm.m_data.rd.status == 1);
            m_regForm.m_data.rd.status = 0;
            m_regForm.write_data();
            if (recov)
            {
                String strMsg = m_recovery + "\n\n" + m_regForm.m_data.rd.rpxName.ToUpper();
                if (System.Windows.Forms.MessageBox.Show(strMsg, m_title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The recovery copy is loaded, but the original name becomes the current file,
                    // so a later Save writes to the original path.
                    reportDesigner.LoadReport(new FileInfo(m_regForm.m_data.rd.tmpName));
                    m_folder = Path.GetDirectoryName(m_regForm.m_data.rd.rpxName);
                    m_CurrentFileName = m_regForm.m_data.rd.rpxName;
                    this.Text = m_title + " - " + m_regForm.m_data.rd.rpxName;
                    reportDesigner.IsDirty = false;
                    RecentFileSave(m_CurrentFileName);
                    _reportName = m_CurrentFileName;
                    EnableTabs();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Use Command line args to open report
        /// </summary>
        public void CommandLineReports()
        {
            // Acts only when Main collected exactly one name; the loop returns on its first item
            // in every branch.
            if (m_argList.Count == 1)
            {
                foreach (var item in m_argList)
                {
                    String reportFilename = item.ToString();
                    // An empty name does nothing.
                    if (reportFilename.Length < 1)
                        return;

                    //use rpx extension
                    String filename = Add_Prefix_Suffix(reportFilename, this.GetReportsDirectory(), ".rpx");

                    //confirm filename exists
                    String tempName = ReportFileExists(filename, GetReportsDirectory());
                    // A name the search cannot locate produces the not-found dialog and leaves the
                    // blank report in place.
                    if (tempName.Length < 1)
                    {
                        FileNotFound(reportFilename);
                        return;
                    }
                    filename = tempName;

                    // Same steps as a normal open: load, record folder and name, set the title,
                    // clear IsDirty, update the recent list.
                    reportDesigner.LoadReport(new FileInfo(filename));
                    m_folder = Path.GetDirectoryName(filename);
                    m_CurrentFileName = filename;
                    this.Text = m_title + " - " + filename;
                    reportDesigner.IsDirty = false;
                    RecentFileSave(m_CurrentFileName);
                    _reportName = m_CurrentFileName;
                    EnableTabs();
                    return;
                }
            }
        }

        /// <summary>
        /// Get the default report directory for writing temporary files from registry
        /// </summary>
        /// <returns></returns>
        private String GetTmpDirectory()
        {
            // Creates TMP under the reports directory if missing, and falls back to the reports
            // directory itself if the folder still does not exist.
            String temp = GetReportsDirectory() + "\\TMP";

            if (!Directory.Exists(temp))
                Directory.CreateDirectory(temp);

            if (!Directory.Exists(temp))
                temp = GetReportsDirectory();

            return temp;
        }


        /// <summary>
        /// Get the default report directory for writing XML files from registry
        /// </summary>
        /// <returns></returns>
        private String GetXmlDirectory()
        {
            // Same pattern as GetTmpDirectory for an XML subfolder.
            String temp = GetReportsDirectory() + "\\XML";

            if (!Directory.Exists(temp))
                Directory.CreateDirectory(temp);

            if (!Directory.Exists(temp))
                temp = GetReportsDirectory();

            return temp;
        }

        #endregion
        #region Event Handlers for MenuItems

        /// <summary>
        /// Designer Options Dialog Handler
        /// </summary>
        private void OnSettings(object sender, EventArgs e)
        {
            m_Timer.Enabled = false;
            // Opens the designer's own Options dialog with the timer held off.
            this.reportDesigner.ExecuteAction(DesignerAction.Options);

            m_Timer.Enabled = true;
        }

        /// <summary>
        /// Preview Report Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreview(object sender, EventArgs e)
        {
            m_Timer.Enabled = false;

            // create an xml file from the layout
            string fn = TempName("DTEMP", ".XML");
            // The layout is copied through the DTEMP.XML file into a fresh SectionReport, so the
            // preview runs on a separate object from the report being edited. The cast requires
            // the designer to hold a SectionReport.
            XmlWriter writer = XmlWriter.Create(fn);
            ((SectionReport)reportDesigner.Report).SaveLayout(writer);
            writer.Close();

            // create a new report from the xml file
            XmlReader reader = XmlReader.Create(fn);
            var newreport = new GrapeCity.ActiveReports.SectionReport();
            newreport.LoadLayout(reader);
            reader.Close();

            // assign the new report to the viewer and run it
            rpxViewer viewer = new rpxViewer(GetReportsDirectory());
            viewer.Report = newreport;
            // The viewer dialog is shown only when preLoad returns true.
            if (viewer.preLoad())
                viewer.ShowDialog(this);

            m_Timer.Enabled = true;
        }

        /// <summary>
        /// Help Contents Dialog Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHelp(object sender, EventArgs e)
        {
            m_Timer.Enabled = false;
            // Opens the help page with the timer held off.
            ActiveReports_Designer.Help.HelpBrowser.Show("Machine/ActiveReports_Designer.htm");
            m_Timer.Enabled = true;
        }

        /// <summary>
        /// About Dialog Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAbout(object sender, EventArgs e)
        {
            About f = new About();
            // Shown modeless, so the timer is not paused for it.
            f.Show(this);
        }

        /// <summary>
        /// Designer form closing without Exit menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DesignerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs when the window closes other than through Exit; m_exiting makes it skip work
            // already done by OnExit.
            m_Timer.Stop();

            if (m_exiting)
                return;

            // save changes
            if (!SaveChgs(false))
                return;

            //Delete temporary report name
            String tempName = TempName("DTEMP", ".RPX");
            if (File.Exists(tempName))
                File.Delete(tempName);

            m_regForm.m_data.rd.status = 0;
            m_regForm.write_data();

            // Set before Application.Exit so the FormClosing that call raises returns at once.
            m_exiting = true;
            Application.Exit();
        }
        #endregion
        #region Event Handlers for Toolbar Buttons

        /// <summary>
        /// Recent Files Dialog handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reportDesigner_File(object sender, System.EventArgs e)
        {
            // Runs on each File menu click. Items named RF2 to RF5 are removed, then the RF1
            // anchor is found; each stored name longer than one character whose file exists is
            // inserted there as an item named RFi.
            int ndx;

            var menu = sender as System.Windows.Forms.ToolStripDropDownItem;

            for (int i = 2; i <= 5; i++)
            {
                String temp = "RF" + i.ToString();
                for (ndx = 0; ndx < menu.DropDownItems.Count; ndx++)
                {
                    if (menu.DropDownItems[ndx].Name.CompareTo(temp) == 0)
                    {
                        // Setting ndx to 1000 ends the inner loop after the first removal for that
                        // name.
                        menu.DropDownItems.RemoveAt(ndx);
                        ndx = 1000;
                    }
                }
            }

            int f = -1; //find the first recent file
            for (ndx = 0; ndx < menu.DropDownItems.Count; ndx++)
                if (menu.DropDownItems[ndx].Name.CompareTo("RF1") == 0)
                {
                    f = ndx;
                    ndx = 1000;
                }
            // Without an RF1 anchor no recent entries are shown.
            if (f < 0)
                return;

            for (int i = 1; i <= 5; i++)
            {
                String temp = "RF" + i.ToString();
                String rftemp = m_regForm.m_data.rf[i];
                if (rftemp.Length > 1)
                {
                    if (File.Exists(rftemp))
                    {
                        //Insert Lines
                        System.EventHandler c = new System.EventHandler(this.OnRecentFile);
                        var x = new ToolStripMenuItem(rftemp, null, c, temp);
                        // Slot 1 replaces the anchor itself, so after such a rebuild the RF1
                        // anchor is that file's item, not the separator. Example: if only slots 1
                        // and 3 exist, RF1 takes the anchor's place and RF3 follows it; RF2 is
                        // skipped.
                        if (i == 1)
                            menu.DropDownItems.RemoveAt(f);
                        menu.DropDownItems.Insert(f, x);
                        f++;
                    }
                }
            }
        }

        /// <summary>
        /// New Report File Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reportDesigner_New(object sender, System.EventArgs e)
        {
            // A cancelled save prompt leaves the old report open and still changed;
            // reportDesigner_Open and OnRecentFile check IsDirty afterwards to detect this.
            // Answering No discards the old report.
            m_Timer.Enabled = false;
            if (SaveChgs(true))
            {
                reportDesigner.NewReport();
                reportDesigner.IsDirty = false;
                // A new report is named "t.rpx" with no folder, so Save joins it to m_folder.
                m_CurrentFileName = "t.rpx";
                this.Text = m_title;
            }
            m_Timer.Enabled = true;

            EnableTabs();
        }

        /// <summary>
        /// Open Report File dialog handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reportDesigner_Open(object sender, System.EventArgs e)
        {
            // The file is chosen first and the current report is only closed, through
            // reportDesigner_New, after the dialog returns OK.
            m_Timer.Enabled = false;
            dlgOpenFile.Title = m_open;
            dlgOpenFile.FileName = m_CurrentFileName;
            dlgOpenFile.Filter = m_rpx_filter;
            String temp = Path.GetDirectoryName(m_CurrentFileName);
            if ((temp != null) && (temp.Length > 1) && Directory.Exists(temp))
                dlgOpenFile.InitialDirectory = temp;
            else
                dlgOpenFile.InitialDirectory = m_folder;
            if (dlgOpenFile.ShowDialog(this) == DialogResult.OK)
            {
                reportDesigner_New(sender, e);
                // A cancelled save prompt leaves the changed report open.
                if (reportDesigner.IsDirty)
                    return;
                reportDesigner.LoadReport(new FileInfo(dlgOpenFile.FileName));
                m_folder = Path.GetDirectoryName(dlgOpenFile.FileName);
                m_CurrentFileName = dlgOpenFile.FileName;
                this.Text = m_title + " - " + m_CurrentFileName;
                reportDesigner.IsDirty = false;
                RecentFileSave(m_CurrentFileName);
                _reportName = m_CurrentFileName;
            }
            m_Timer.Enabled = true;

            EnableTabs();
        }

        /// <summary>
        /// Save Report As Dialog Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reportDesigner_SaveAs(object sender, System.EventArgs e)
        {
            // On OK the report is written to the chosen file and folder, name, title and recent
            // list follow it; Cancel changes nothing.
            m_Timer.Enabled = false;
            dlgSaveFile.Title = m_save;
            dlgSaveFile.FileName = m_CurrentFileName;
            dlgSaveFile.Filter = m_rpx_filter;
            String temp = Path.GetDirectoryName( m_CurrentFileName );
            if ((temp != null) && (temp.Length > 1) && Directory.Exists(temp))
                dlgSaveFile.InitialDirectory = temp;
            else
                dlgSaveFile.InitialDirectory = m_folder;
            if (dlgSaveFile.ShowDialog(this) == DialogResult.OK)
            {
                reportDesigner.SaveReport(new FileInfo(dlgSaveFile.FileName));
                m_folder = Path.GetDirectoryName(dlgSaveFile.FileName);
                m_CurrentFileName = dlgSaveFile.FileName;
                this.Text = m_title + " - " + m_CurrentFileName;
                reportDesigner.IsDirty = false;
                RecentFileSave(m_CurrentFileName);
                _reportName = m_CurrentFileName;
            }
            m_Timer.Enabled = true;

            EnableTabs();
        }

        /// <summary>
        /// Save Report Dialog Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reportDesigner_Save(object sender, System.EventArgs e)
        {
            m_Timer.Enabled = false;

            // An unchanged report goes through the Save As dialog; a changed one is written
            // straight to the current name. Example: a new report "t.rpx" with m_folder
            // "D:\Reports" is saved as D:\Reports\t.rpx without a dialog.
            if (!reportDesigner.IsDirty)
            {
                this.reportDesigner_SaveAs(sender, e);
            }
            else
            {
                String filename = Add_Prefix_Suffix(m_CurrentFileName, m_folder, ".rpx");
                reportDesigner.SaveReport(new FileInfo(filename));
                m_folder = Path.GetDirectoryName(filename);
                m_CurrentFileName = filename;
                this.Text = m_title + " - " + m_CurrentFileName;
                reportDesigner.IsDirty = false;
                RecentFileSave(m_CurrentFileName);
                _reportName = m_CurrentFileName;
            }

            m_Timer.Enabled = true;

            EnableTabs();
        }

        /// <summary>
        /// Menu items event handler for Recent Files list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRecentFile(object sender, EventArgs e)
        {
            String filename;

            var menu = sender as System.Windows.Forms.ToolStripMenuItem;

            // Item names RF1 to RF5 map to the matching slot; any other name is ignored.
            if (menu.Name.CompareTo("RF1") == 0)
                filename = m_regForm.m_data.rf[1];
            else if (menu.Name.CompareTo("RF2") == 0)
                filename = m_regForm.m_data.rf[2];
            else if (menu.Name.CompareTo("RF3") == 0)
                filename = m_regForm.m_data.rf[3];
            else if (menu.Name.CompareTo("RF4") == 0)
                filename = m_regForm.m_data.rf[4];
            else if (menu.Name.CompareTo("RF5") == 0)
                filename = m_regForm.m_data.rf[5];
            else
                return;

            // The file is checked again at click time, so a file removed after the menu was built
            // gives the not-found dialog.
            if (!File.Exists(filename))
            {
                FileNotFound(filename);
                return;
            }

            m_Timer.Enabled = false;
            reportDesigner_New(sender, e);
            // A cancelled save prompt in reportDesigner_New leaves the changed report open and
            // skips the load.
            if (reportDesigner.IsDirty)
                return;
            reportDesigner.LoadReport(new FileInfo(filename));
            m_folder = Path.GetDirectoryName(filename);
            m_CurrentFileName = filename;
            this.Text = m_title + " - " + m_CurrentFileName;
            reportDesigner.IsDirty = false;
            RecentFileSave(filename);
            _reportName = m_CurrentFileName;

            m_Timer.Enabled = true;

            EnableTabs();
        }
        #endregion
        #region Main Method

        /// <summary>
        /// Launches the ActiveReports designer.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Visual styles and text rendering must be set before the first form is created below.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The first element is the program's own path, which the grouping below drops by its
            // .exe extension.
            string[] args = Environment.GetCommandLineArgs();
            DesignerForm dsgn = new DesignerForm();
            ArrayList tokens = new ArrayList();
            String s, ext;
            foreach (string a in args)
            {
                // Each token is trimmed, '@' becomes a space, and the text is lowercased.
                s = a.Trim().Replace('@', ' ').ToLower();
                tokens.Add(s);
            }

            String t = "";
            // Tokens are joined with spaces until one has an extension: ".exe" discards the group,
            // any other extension ends a report name. Example: app.exe, my, report.rpx gives one
            // name "my report.rpx"; trailing tokens without an extension are dropped.
            foreach (object a in tokens)
            {
                s = a.ToString().ToLower();
                if (t.Length > 0) t += " ";
                t += s;
                ext = Path.GetExtension(s).ToLower();
                if (ext.Length > 0)
                {
                    if (ext == ".exe")
                        t = "";
                    if (t.Length > 0)
                    {
                        dsgn.m_argList.Add(t);
                        t = "";
                    }
                }
            }
            tokens.Clear();

            //// check for recovery
            if (!dsgn.CheckForRecovery())
                dsgn.CommandLineReports(); // report on command line

            // Enable and Start both turn the timer on; its ticks are handled once Application.Run
            // starts the message loop.
            dsgn.m_Timer.Enabled = true;
            dsgn.m_Timer.Start();
            Application.Run(dsgn);
        }
        #endregion
    }
}
