/*
 * A Windows Forms tool that gathers C# project files, either picked by hand into a checked list or
 * found one per folder under a root folder, and runs each through TranslationEngine against a
 * deployment folder, a virtual directory and a mode code. Every run writes one XML results log,
 * with one Project element per attempted project, through the shared twOut writer. writeMsg opens
 * that writer lazily, and it is closed before each new run and on Dispose. Field values and list
 * contents are saved to application settings on Translate and on close, and restored on load.
 * Progress text goes to lblStatus, or to messageLogger when the form was built without its
 * controls.
 */
namespace Ice.Norvetra.TranslationTool
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;

    public class TranslateVantageForm : Form
    {
        /// <summary>
        /// The single log writer. writeMsg creates it on first use, and it stays open after a run
        /// ends until the next Translate click or Dispose closes it.
        /// </summary>
        private TextWriterTraceListener twOut;
        private IContainer components;
        private RadioButton radSelectProjs;
        private RadioButton radSelectFolder;
        private GroupBox grpSelectProjects;
        private CheckedListBox chkdProjectList;
        private Button btnUncheckAll;
        private Button btnCheckAll;
        private Button btnAdd;
        private TextBox txtFolder;
        private Button btnBrowseFolder;
        private Label label1;
        private TextBox txtVdir;
        private Button btnBrowseVdir;
        private Label label2;
        private TextBox txtVantgFolder;
        private Button btnBrowseVntg;
        private Button btnTranslate;
        private Panel panel1;
        private FolderBrowserDialog folderBrowserDialog1;
        private OpenFileDialog openFileDialog1;
        private ComboBox cmbMode;
        private Label label3;
        private Label lblStatus;
        private Button btnClearAll;
        private CheckBox chkVersionCheck;

        /// <summary>
        /// Receives status text only when lblStatus is null. That happens for instances built with
        /// the args or logger constructors, because those skip InitializeComponent.
        /// </summary>
        public Action<string> messageLogger { get; set; }

        public TranslateVantageForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Creates no controls, so only the non-UI members such as TranslateProjects and
        /// TranslateDependentProjects can be used on this instance.
        /// </summary>
        public TranslateVantageForm(string[] args)
        {
        }

        /// <summary>
        /// Closes the log writer together with the designer components, so a log left open after a
        /// run is flushed and released when the form goes away.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                if (twOut != null)
                {
                    this.twOut.Close();
                    this.twOut = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Like the args constructor, this leaves every control null, so WriteStatus routes all
        /// progress text to the given logger.
        /// </summary>
        public TranslateVantageForm(Action<string> messageLogger)
        {
            this.messageLogger = messageLogger;
        }

        private void btnBrowseFolder_Click(object sender, EventArgs e)
        {
            this.BrowseForFolder(this.txtFolder);
        }

        private void btnBrowseVdir_Click(object sender, EventArgs e)
        {
            this.BrowseForFolder(this.txtVdir);
        }

        private void btnBrowseVntg_Click(object sender, EventArgs e)
        {
            this.BrowseForFolder(this.txtVantgFolder);
        }

        /// <summary>
        /// Shared by the three browse buttons. The dialog starts at the box's current path only if
        /// that path is non-empty and exists, and the box is overwritten only on OK, so Cancel
        /// leaves the text as it was.
        /// </summary>
        private void BrowseForFolder(TextBox txtCtrlSender)
        {
            if ((txtCtrlSender.Text != "") && Directory.Exists(txtCtrlSender.Text))
            {
                this.folderBrowserDialog1.SelectedPath = txtCtrlSender.Text;
            }
            if (this.folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtCtrlSender.Text = this.folderBrowserDialog1.SelectedPath;
            }
        }

        private void radSelectProjs_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void radSelectFolder_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        /// <summary>
        /// Both radio buttons sit in panel1 and are mutually exclusive, so one input source is
        /// enabled and the other disabled. ApplyProperties checks one of them on load, which runs
        /// this through CheckedChanged.
        /// </summary>
        private void UpdateUI()
        {
            this.grpSelectProjects.Enabled = this.radSelectProjs.Checked;
            this.txtFolder.Enabled = this.radSelectFolder.Checked;
            this.btnBrowseFolder.Enabled = this.radSelectFolder.Checked;
        }

        /// <summary>
        /// Clearing FileName removes the designer default "openFileDialog1" from the dialog's name
        /// box. Each chosen file is normalised with Path.GetFullPath and compared
        /// case-insensitively with existing entries. A file already listed, for example
        /// C:\a\x.csproj versus c:\A\X.csproj, is re-checked instead of being added a second time.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            this.openFileDialog1.Filter = "Projects (*.csproj)|*.csproj";
            this.openFileDialog1.Multiselect = true;
            this.openFileDialog1.FileName = null;
            if (this.openFileDialog1.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            foreach (string selectedFile in this.openFileDialog1.FileNames)
            {
                string fullPath = Path.GetFullPath(selectedFile);
                bool alreadyListed = false;
                foreach (CheckBoxFileNameItem item in this.chkdProjectList.Items)
                {
                    if (string.Equals(fullPath, item.FilePath, StringComparison.OrdinalIgnoreCase))
                    {
                        int index = this.chkdProjectList.Items.IndexOf(item);
                        this.chkdProjectList.SetItemChecked(index, true);
                        alreadyListed = true;
                        break;
                    }
                }
                if (!alreadyListed)
                {
                    this.chkdProjectList.Items.Add(new CheckBoxFileNameItem(fullPath), true);
                }
            }
        }

        private void btnCheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.chkdProjectList.Items.Count; i++)
            {
                this.chkdProjectList.SetItemChecked(i, true);
            }
        }

        private void btnUncheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.chkdProjectList.Items.Count; i++)
            {
                this.chkdProjectList.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// Builds the project list from whichever source is selected, checks the required fields,
        /// maps the mode, saves settings, resets the log file and starts the run. In checked-list
        /// mode excludedProjects stays empty, so nothing is excluded. One radio button must be
        /// checked, otherwise folders is still null at the Count test.
        /// </summary>
        private void btnTranslate_Click(object sender, EventArgs e)
        {
            string modeCode;
            ArrayList folders = null;
            StringCollection excludedProjects = new StringCollection();
            if (this.radSelectProjs.Checked)
            {
                folders = new ArrayList();
                foreach (CheckBoxFileNameItem item in this.chkdProjectList.CheckedItems)
                {
                    folders.Add(item.FilePath);
                }
            }
            else if (this.radSelectFolder.Checked)
            {
                folders = BuildProjectsList(this.txtFolder.Text, out excludedProjects);
            }
            if (folders.Count == 0)
            {
                MessageBox.Show("No projects selected");
            }
            else if ((this.txtVantgFolder.Text.Trim() == "") || (this.txtVdir.Text.Trim() == ""))
            {
                MessageBox.Show("Deployment folder and virtual directory are required");
            }
            else
            {
                modeCode = "";
                // The mode combo maps "Debug" to D and "Production" to P. Standard, an unknown
                // item or no selection all fall through to S.
                switch (this.cmbMode.SelectedItem as string)
                {
                    case "Debug":
                        modeCode = "D";
                        break;

                    case "Production":
                        modeCode = "P";
                        break;

                    case "Standard":
                    default:
                        modeCode = "S";
                        break;
                }
                this.SaveProperties();
                // The log sits beside the executing assembly. CodeBase is a file URI, so
                // Uri.LocalPath turns it into a file system path before the directory is taken.
                string path = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
                path = Path.GetDirectoryName(path);
                path = Path.Combine(path, "TranslatorLog.xml");
                // The old writer must be closed before the delete, or the file is still held open.
                // After a successful delete, the first writeMsg of the new run creates a fresh
                // file; a failed delete is ignored.
                if (this.twOut != null)
                {
                    this.twOut.Close();
                    this.twOut = null;
                }
                if (File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch
                    {
                    }
                }
                this.TranslateProjects(folders, this.txtVantgFolder.Text, this.txtVdir.Text, modeCode, this, path, this.chkVersionCheck.Checked, excludedProjects);
            }
        }

        /// <summary>
        /// Translation runs synchronously on the UI thread, so Application.DoEvents lets the label
        /// repaint between projects.
        /// </summary>
        public void WriteStatus(string msg)
        {
            if (this.lblStatus != null)
            {
                this.lblStatus.Text = msg;
                Application.DoEvents();
            }
            else if (this.messageLogger != null)
            {
                this.messageLogger(msg);
            }
        }

        /// <summary>
        /// Builds a folder-mode project list from at most one .csproj in the root and one in each
        /// immediate subdirectory, taking the first file the search returns. Deeper folders are not
        /// searched. For example, root\A\a.csproj plus an empty root\B gives [root\A\a.csproj]. The
        /// NotSupportedList app setting names an XML file, relative to the assembly folder, whose
        /// first table's Name column fills excludedProjects.
        /// </summary>
        public static ArrayList BuildProjectsList(string folder, out StringCollection excludedProjects)
        {
            excludedProjects = new StringCollection();
            string path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string fileName = ConfigurationManager.AppSettings.Get("NotSupportedList");
            // An empty or missing setting is left unchanged, so the DataSet stays empty and no
            // exclusions are loaded.
            fileName = string.IsNullOrEmpty(fileName) ? fileName : Path.Combine(path, fileName);
            DataSet set = new DataSet();
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                set.ReadXml(fileName);
            }
            if ((set.Tables.Count > 0) && set.Tables[0].Columns.Contains("Name"))
            {
                foreach (DataRow row in set.Tables[0].Rows)
                {
                    // Names are stored uppercased, and StringCollection.Contains compares exactly.
                    // So the check against ProjectAssemName in TranslateProjectsWithFilter matches
                    // only when that name is uppercase.
                    excludedProjects.Add(row["Name"].ToString().ToUpper());
                }
            }
            ArrayList list = new ArrayList();
            string[] directories = new string[0];
            // A missing or malformed root path yields an empty list instead of an error. Other
            // exceptions, such as access denial, are not caught here or in the subdirectory loop.
            try
            {
                directories = Directory.GetDirectories(folder, "*");
                string[] files = Directory.GetFiles(folder, "*.csproj", SearchOption.TopDirectoryOnly);
                if (files.Length > 0)
                {
                    list.Add(files[0]);
                }
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (ArgumentException)
            {
            }
            foreach (string directory in directories)
            {
                string[] projectFiles = Directory.GetFiles(directory, "*.csproj", SearchOption.TopDirectoryOnly);
                if (projectFiles.Length > 0)
                {
                    list.Add(projectFiles[0]);
                }
            }
            return list;
        }

        /// <summary>
        /// Delegates to RetranslateScripts and returns its success flag. The out parameters are
        /// whatever ProcessPartialRebuilds assigns.
        /// </summary>
        public bool TranslateDependentProjects(Hashtable assembliesToTranslate, string assemblyFolder, string vdir, Action<string> reportProgress, out string errorMessages, out StringCollection updatedFileList)
        {
            errorMessages = "";
            RetranslateScripts scripts = new RetranslateScripts(assembliesToTranslate, assemblyFolder, vdir, reportProgress);
            return scripts.ProcessPartialRebuilds(out errorMessages, out updatedFileList);
        }

        /// <summary>
        /// An empty filter makes every project in the list eligible.
        /// </summary>
        public bool TranslateProjects(ArrayList projsToProcess, string assemblyFolder, string vdir, string mode, TranslateVantageForm ownerForm, string logFile, bool strictVersionCheck, StringCollection excludedProjects)
        {
            return this.TranslateProjectsWithFilter(projsToProcess, assemblyFolder, vdir, mode, ownerForm, logFile, strictVersionCheck, excludedProjects, "");
        }

        /// <summary>
        /// The filter is split on '|' after every '*' is removed, and each piece becomes a
        /// case-insensitive file-name prefix. For example, "Ice.*|Erp*" gives "Ice." and "Erp", so
        /// Ice.Core.csproj matches. An empty piece, from "*" alone or a trailing '|', matches every
        /// file. Non-matching projects get no log entry. Returns false if any attempted project
        /// threw.
        /// </summary>
        public bool TranslateProjectsWithFilter(ArrayList projsToProcess, string assemblyFolder, string vdir, string mode, TranslateVantageForm ownerForm, string logFile, bool strictVersionCheck, StringCollection excludedProjects, string filter = "")
        {
            bool translateProject;
            string path = "";
            string fileName;
            bool stopProcessing = false;
            StringBuilder sbErrMsg = new StringBuilder();
            StringBuilder messages = new StringBuilder();
            char[] separator = new char[] { '|' };
            string[] prefixes = filter.Replace("*", "").Split(separator);
            if (string.IsNullOrEmpty(logFile))
            {
                // With no log path given, the log goes into the assembly folder.
                path = Path.Combine(assemblyFolder, "TranslatorLog.xml");
            }
            else
            {
                path = logFile;
            }
            bool allSucceeded = true;
            // The header goes first, and the opening writeMsg call creates the file with
            // File.CreateText. That truncates it if a previous run left it there.
            this.writeMsg("<?xml version=\"1.0\" standalone=\"yes\" ?>", path);
            this.writeMsg("<BuildResults>", path);
            if (ownerForm != null)
            {
                ownerForm.WriteStatus("Starting translation...");
            }
            foreach (string projectFile in projsToProcess)
            {
                fileName = Path.GetFileName(projectFile);
                translateProject = true;
                // The per-project error buffer is reset here. messages, however, accumulates
                // engine output across the whole run.
                sbErrMsg.Clear();
                bool matchesFilter = false;
                if (filter == "")
                {
                    matchesFilter = true;
                }
                else if (prefixes.Length > 0)
                {
                    foreach (string prefix in prefixes)
                    {
                        if (fileName.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            matchesFilter = true;
                        }
                    }
                }
                if (matchesFilter)
                {
                    try
                    {
                        if (ownerForm != null)
                        {
                            ownerForm.WriteStatus("Translating project: " + Path.GetFileName(projectFile));
                        }
                        // The engine must be built before the exclusion test, because
                        // ProjectAssemName comes from it. An excluded project is skipped by
                        // continue, so it gets no Project element and no success status.
                        TranslationEngine engine = new TranslationEngine(projectFile, true, assemblyFolder, vdir, mode, strictVersionCheck);
                        if (excludedProjects.Contains(engine.ProjectAssemName))
                        {
                            continue;
                        }
                        engine.TranslateProject(messages);
                        if (ownerForm != null)
                        {
                            ownerForm.WriteStatus("Translated project successfully.");
                        }
                    }
                    catch (Exception exception)
                    {
                        sbErrMsg.Clear();
                        sbErrMsg.Append(exception.Message);
                        if (ownerForm != null)
                        {
                            ownerForm.WriteStatus("Failed to translate project. Error: " + exception.Message);
                        }
                        allSucceeded = false;
                        translateProject = false;
                        // With strict checking on, a framework-version mismatch still logs this
                        // project's entry, then the break below ends the run. Without strict
                        // checking, processing simply moves on to the next project.
                        if (strictVersionCheck && exception.Message.StartsWith("Processing terminated because of inconsistent Framework version number"))
                        {
                            stopProcessing = true;
                        }
                    }
                    this.writeMsg("   <Project>", path);
                    this.writeMsg("      <ProjectName>" + fileName + "</ProjectName>", path);
                    this.writeMsg("      <ProjectType>NORVETRA Translate</ProjectType>", path);
                    this.writeMsg("      <ProjectLocation>" + projectFile + "</ProjectLocation>", path);
                    // The "o" format gives a round-trip ISO 8601 timestamp with the local offset.
                    this.writeMsg("      <BuildDate>" + DateTime.Now.ToString("o") + "</BuildDate>", path);
                    this.writeMsg("      <WarnCount>0</WarnCount>", path);
                    // ErrorCount is 1 only when the engine constructor, the exclusion test or the
                    // translation threw for this project. WarnCount is always written as 0.
                    if (translateProject)
                    {
                        this.writeMsg("      <ErrorCount>0</ErrorCount>", path);
                    }
                    else
                    {
                        this.writeMsg("      <ErrorCount>1</ErrorCount>", path);
                    }
                    if (!string.IsNullOrEmpty(messages.ToString()))
                    {
                        // Accumulated engine messages are placed before the exception text,
                        // separated by "~" and a line break.
                        sbErrMsg.Insert(0, messages + "~\r\n");
                    }
                    this.writeMsg("      <BuildErrors>" + sbErrMsg + "</BuildErrors>", path);
                    this.writeMsg("      <BuildStatus>" + translateProject.ToString().ToLower() + "</BuildStatus>", path);
                    this.writeMsg("   </Project>", path);
                    if (stopProcessing)
                    {
                        break;
                    }
                }
            }
            if (ownerForm != null)
            {
                ownerForm.WriteStatus("Translation ended.");
            }
            // The closing tag completes the document, but the writer stays open. A second run on
            // the same instance keeps appending to the same writer, regardless of the logFile it
            // is given.
            this.writeMsg("</BuildResults>", path);
            return allSucceeded;
        }

        /// <summary>
        /// Check states are saved as two separate path lists, because StringCollection holds only
        /// strings. That lets ApplyProperties restore each item with its check mark. This runs on
        /// Translate and on FormClosing.
        /// </summary>
        private void SaveProperties()
        {
            Ice.Norvetra.TranslationTool.Properties.Settings.Default.VDirPath = this.txtVdir.Text;
            Ice.Norvetra.TranslationTool.Properties.Settings.Default.VantgPath = this.txtVantgFolder.Text;
            Ice.Norvetra.TranslationTool.Properties.Settings.Default.Mode = this.cmbMode.SelectedIndex;
            Ice.Norvetra.TranslationTool.Properties.Settings.Default.FolderPath = this.txtFolder.Text;
            Ice.Norvetra.TranslationTool.Properties.Settings.Default.SelectFolder = this.radSelectFolder.Checked;
            Ice.Norvetra.TranslationTool.Properties.Settings.Default.StrictVersionCheck = this.chkVersionCheck.Checked;
            StringCollection checkedList = new StringCollection();
            StringCollection uncheckedList = new StringCollection();
            for (int i = 0; i < this.chkdProjectList.Items.Count; i++)
            {
                CheckBoxFileNameItem item = (CheckBoxFileNameItem) this.chkdProjectList.Items[i];
                if (this.chkdProjectList.GetItemChecked(i))
                {
                    checkedList.Add(item.FilePath);
                }
                else
                {
                    uncheckedList.Add(item.FilePath);
                }
            }
            Ice.Norvetra.TranslationTool.Properties.Settings.Default.CheckedProjectList = checkedList;
            Ice.Norvetra.TranslationTool.Properties.Settings.Default.UncheckedProjectList = uncheckedList;
            Ice.Norvetra.TranslationTool.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Stored paths whose files no longer exist are dropped silently. The list is sorted, so
        /// the saved order is not kept, and checked items are re-added before unchecked ones. The
        /// Mode value is an index into the combo's fixed item order.
        /// </summary>
        private void ApplyProperties()
        {
            this.txtVdir.Text = Ice.Norvetra.TranslationTool.Properties.Settings.Default.VDirPath;
            this.txtVantgFolder.Text = Ice.Norvetra.TranslationTool.Properties.Settings.Default.VantgPath;
            this.cmbMode.SelectedIndex = Ice.Norvetra.TranslationTool.Properties.Settings.Default.Mode;
            this.txtFolder.Text = Ice.Norvetra.TranslationTool.Properties.Settings.Default.FolderPath;
            if (Ice.Norvetra.TranslationTool.Properties.Settings.Default.SelectFolder)
            {
                this.radSelectFolder.Checked = true;
            }
            else
            {
                this.radSelectProjs.Checked = true;
            }
            StringCollection checkedProjectList = Ice.Norvetra.TranslationTool.Properties.Settings.Default.CheckedProjectList;
            StringCollection uncheckedProjectList = Ice.Norvetra.TranslationTool.Properties.Settings.Default.UncheckedProjectList;
            if (checkedProjectList != null)
            {
                foreach (string checkedPath in checkedProjectList)
                {
                    if (File.Exists(checkedPath))
                    {
                        this.chkdProjectList.Items.Add(new CheckBoxFileNameItem(checkedPath), true);
                    }
                }
            }
            if (uncheckedProjectList != null)
            {
                foreach (string uncheckedPath in uncheckedProjectList)
                {
                    if (File.Exists(uncheckedPath))
                    {
                        this.chkdProjectList.Items.Add(new CheckBoxFileNameItem(uncheckedPath), false);
                    }
                }
            }
        }

        private void TranslateVantageForm_Load(object sender, EventArgs e)
        {
            this.ApplyProperties();
        }

        private void TranslateVantageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SaveProperties();
        }

        /// <summary>
        /// Delete removes only the selected row, since the list uses single selection. Nothing
        /// happens when no row is selected.
        /// </summary>
        private void chkdProjectList_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                int selectedIndex = this.chkdProjectList.SelectedIndex;
                if (selectedIndex != -1)
                {
                    this.chkdProjectList.Items.RemoveAt(selectedIndex);
                }
            }
        }

        private void btnClearAll_Click(object sender, EventArgs e)
        {
            this.chkdProjectList.Items.Clear();
        }

        /// <summary>
        /// Creates the log's folder and file on the first call only; later calls reuse the open
        /// writer and ignore logFile. Each line is flushed immediately, so the log stays readable
        /// if a later project throws or the process stops mid-run.
        /// </summary>
        private void writeMsg(string msg, string logFile)
        {
            if (this.twOut == null)
            {
                string path = Path.GetDirectoryName(logFile);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                this.twOut = new TextWriterTraceListener(File.CreateText(logFile), "Out");
            }
            this.twOut.WriteLine(msg);
            this.twOut.Flush();
        }

        /// <summary>
        /// Designer layout code. It wires every handler used above, and the combo's item order
        /// Standard, Debug, Production fixes what the saved Mode index 0, 1 or 2 selects.
        /// </summary>
        private void InitializeComponent()
        {
            this.radSelectProjs = new System.Windows.Forms.RadioButton();
            this.radSelectFolder = new System.Windows.Forms.RadioButton();
            this.grpSelectProjects = new System.Windows.Forms.GroupBox();
            this.btnClearAll = new System.Windows.Forms.Button();
            this.btnUncheckAll = new System.Windows.Forms.Button();
            this.btnCheckAll = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.chkdProjectList = new System.Windows.Forms.CheckedListBox();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.btnBrowseFolder = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtVdir = new System.Windows.Forms.TextBox();
            this.btnBrowseVdir = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtVantgFolder = new System.Windows.Forms.TextBox();
            this.btnBrowseVntg = new System.Windows.Forms.Button();
            this.btnTranslate = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.chkVersionCheck = new System.Windows.Forms.CheckBox();
            this.grpSelectProjects.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // radSelectProjs
            // 
            this.radSelectProjs.AutoSize = true;
            this.radSelectProjs.Location = new System.Drawing.Point(3, 5);
            this.radSelectProjs.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radSelectProjs.Name = "radSelectProjs";
            this.radSelectProjs.Size = new System.Drawing.Size(127, 21);
            this.radSelectProjs.TabIndex = 0;
            this.radSelectProjs.TabStop = true;
            this.radSelectProjs.Text = "Select Projects:";
            this.radSelectProjs.UseVisualStyleBackColor = true;
            this.radSelectProjs.CheckedChanged += new System.EventHandler(this.radSelectProjs_CheckedChanged);
            // 
            // radSelectFolder
            // 
            this.radSelectFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radSelectFolder.AutoSize = true;
            this.radSelectFolder.Location = new System.Drawing.Point(4, 414);
            this.radSelectFolder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radSelectFolder.Name = "radSelectFolder";
            this.radSelectFolder.Size = new System.Drawing.Size(116, 21);
            this.radSelectFolder.TabIndex = 1;
            this.radSelectFolder.TabStop = true;
            this.radSelectFolder.Text = "Select Folder:";
            this.radSelectFolder.UseVisualStyleBackColor = true;
            this.radSelectFolder.CheckedChanged += new System.EventHandler(this.radSelectFolder_CheckedChanged);
            // 
            // grpSelectProjects
            // 
            this.grpSelectProjects.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSelectProjects.Controls.Add(this.btnClearAll);
            this.grpSelectProjects.Controls.Add(this.btnUncheckAll);
            this.grpSelectProjects.Controls.Add(this.btnCheckAll);
            this.grpSelectProjects.Controls.Add(this.btnAdd);
            this.grpSelectProjects.Controls.Add(this.chkdProjectList);
            this.grpSelectProjects.Location = new System.Drawing.Point(-4, 22);
            this.grpSelectProjects.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpSelectProjects.Name = "grpSelectProjects";
            this.grpSelectProjects.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpSelectProjects.Size = new System.Drawing.Size(789, 384);
            this.grpSelectProjects.TabIndex = 2;
            this.grpSelectProjects.TabStop = false;
            // 
            // btnClearAll
            // 
            this.btnClearAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClearAll.Location = new System.Drawing.Point(205, 342);
            this.btnClearAll.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.Size = new System.Drawing.Size(188, 28);
            this.btnClearAll.TabIndex = 4;
            this.btnClearAll.Text = "Clear All";
            this.btnClearAll.UseVisualStyleBackColor = true;
            this.btnClearAll.Click += new System.EventHandler(this.btnClearAll_Click);
            // 
            // btnUncheckAll
            // 
            this.btnUncheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnUncheckAll.Location = new System.Drawing.Point(597, 342);
            this.btnUncheckAll.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnUncheckAll.Name = "btnUncheckAll";
            this.btnUncheckAll.Size = new System.Drawing.Size(188, 28);
            this.btnUncheckAll.TabIndex = 3;
            this.btnUncheckAll.Text = "Uncheck All";
            this.btnUncheckAll.UseVisualStyleBackColor = true;
            this.btnUncheckAll.Click += new System.EventHandler(this.btnUncheckAll_Click);
            // 
            // btnCheckAll
            // 
            this.btnCheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCheckAll.Location = new System.Drawing.Point(401, 342);
            this.btnCheckAll.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.Size = new System.Drawing.Size(188, 28);
            this.btnCheckAll.TabIndex = 2;
            this.btnCheckAll.Text = "Check All";
            this.btnCheckAll.UseVisualStyleBackColor = true;
            this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAdd.Location = new System.Drawing.Point(9, 342);
            this.btnAdd.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(188, 28);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // chkdProjectList
            // 
            this.chkdProjectList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chkdProjectList.CheckOnClick = true;
            this.chkdProjectList.FormattingEnabled = true;
            this.chkdProjectList.Location = new System.Drawing.Point(4, 11);
            this.chkdProjectList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chkdProjectList.Name = "chkdProjectList";
            this.chkdProjectList.Size = new System.Drawing.Size(788, 310);
            this.chkdProjectList.Sorted = true;
            this.chkdProjectList.TabIndex = 0;
            this.chkdProjectList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkdProjectList_KeyUp);
            // 
            // txtFolder
            // 
            this.txtFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFolder.Location = new System.Drawing.Point(4, 438);
            this.txtFolder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Size = new System.Drawing.Size(738, 22);
            this.txtFolder.TabIndex = 1;
            // 
            // btnBrowseFolder
            // 
            this.btnBrowseFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowseFolder.Location = new System.Drawing.Point(751, 436);
            this.btnBrowseFolder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnBrowseFolder.Name = "btnBrowseFolder";
            this.btnBrowseFolder.Size = new System.Drawing.Size(36, 28);
            this.btnBrowseFolder.TabIndex = 2;
            this.btnBrowseFolder.Text = "...";
            this.btnBrowseFolder.UseVisualStyleBackColor = true;
            this.btnBrowseFolder.Click += new System.EventHandler(this.btnBrowseFolder_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 524);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(154, 17);
            this.label1.TabIndex = 5;
            this.label1.Text = "Web Application folder:";
            // 
            // txtVdir
            // 
            this.txtVdir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtVdir.Location = new System.Drawing.Point(3, 544);
            this.txtVdir.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtVdir.Name = "txtVdir";
            this.txtVdir.Size = new System.Drawing.Size(740, 22);
            this.txtVdir.TabIndex = 1;
            // 
            // btnBrowseVdir
            // 
            this.btnBrowseVdir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowseVdir.Location = new System.Drawing.Point(752, 540);
            this.btnBrowseVdir.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnBrowseVdir.Name = "btnBrowseVdir";
            this.btnBrowseVdir.Size = new System.Drawing.Size(33, 28);
            this.btnBrowseVdir.TabIndex = 2;
            this.btnBrowseVdir.Text = "...";
            this.btnBrowseVdir.UseVisualStyleBackColor = true;
            this.btnBrowseVdir.Click += new System.EventHandler(this.btnBrowseVdir_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(0, 583);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(127, 17);
            this.label2.TabIndex = 8;
            this.label2.Text = "Deployment folder:";
            // 
            // txtVantgFolder
            // 
            this.txtVantgFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtVantgFolder.Location = new System.Drawing.Point(4, 603);
            this.txtVantgFolder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtVantgFolder.Name = "txtVantgFolder";
            this.txtVantgFolder.Size = new System.Drawing.Size(737, 22);
            this.txtVantgFolder.TabIndex = 3;
            // 
            // btnBrowseVntg
            // 
            this.btnBrowseVntg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowseVntg.Location = new System.Drawing.Point(752, 599);
            this.btnBrowseVntg.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnBrowseVntg.Name = "btnBrowseVntg";
            this.btnBrowseVntg.Size = new System.Drawing.Size(33, 28);
            this.btnBrowseVntg.TabIndex = 4;
            this.btnBrowseVntg.Text = "...";
            this.btnBrowseVntg.UseVisualStyleBackColor = true;
            this.btnBrowseVntg.Click += new System.EventHandler(this.btnBrowseVntg_Click);
            // 
            // btnTranslate
            // 
            this.btnTranslate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTranslate.Location = new System.Drawing.Point(685, 640);
            this.btnTranslate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnTranslate.Name = "btnTranslate";
            this.btnTranslate.Size = new System.Drawing.Size(100, 28);
            this.btnTranslate.TabIndex = 5;
            this.btnTranslate.Text = "Translate";
            this.btnTranslate.UseVisualStyleBackColor = true;
            this.btnTranslate.Click += new System.EventHandler(this.btnTranslate_Click);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.radSelectProjs);
            this.panel1.Controls.Add(this.radSelectFolder);
            this.panel1.Controls.Add(this.grpSelectProjects);
            this.panel1.Controls.Add(this.txtFolder);
            this.panel1.Controls.Add(this.btnBrowseFolder);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(792, 482);
            this.panel1.TabIndex = 12;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // cmbMode
            // 
            this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMode.FormattingEnabled = true;
            this.cmbMode.Items.AddRange(new object[] {
            "Standard",
            "Debug",
            "Production"});
            this.cmbMode.Location = new System.Drawing.Point(60, 490);
            this.cmbMode.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(105, 24);
            this.cmbMode.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 494);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 17);
            this.label3.TabIndex = 14;
            this.label3.Text = "Mode:";
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(0, 645);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(551, 22);
            this.lblStatus.TabIndex = 15;
            // 
            // chkVersionCheck
            // 
            this.chkVersionCheck.AutoSize = true;
            this.chkVersionCheck.Location = new System.Drawing.Point(202, 494);
            this.chkVersionCheck.Name = "chkVersionCheck";
            this.chkVersionCheck.Size = new System.Drawing.Size(157, 21);
            this.chkVersionCheck.TabIndex = 16;
            this.chkVersionCheck.Text = "Strict Version Check";
            this.chkVersionCheck.UseVisualStyleBackColor = true;
            // 
            // TranslateVantageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 682);
            this.Controls.Add(this.chkVersionCheck);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbMode);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnTranslate);
            this.Controls.Add(this.btnBrowseVntg);
            this.Controls.Add(this.txtVantgFolder);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnBrowseVdir);
            this.Controls.Add(this.txtVdir);
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "TranslateVantageForm";
            this.Text = "TranslateVantageForm";
            this.Load += new System.EventHandler(this.TranslateVantageForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TranslateVantageForm_FormClosing);
            this.grpSelectProjects.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
