/*
 * Lets the user move material data for the active document between an ExcelMaterialsModel and a
 * spreadsheet, in either direction. The constructor lists the document's configurations and checks
 * the active one. "Write to Excel" asks for a folder, derives an .xls path into the path box,
 * retrieves data and then writes it. "Update" needs an existing file: it reads that file, updates
 * the active document and logs the elapsed time. Each handler clears the log first, and any
 * exception ends as a logged "Error:" line plus an error box.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using SW_API;

namespace galtaNo.ExcelMaterials
{
    public class ExcelMaterialForm : Form
    {
        /// <summary>
        /// The handlers call a retrieve step and then a write or update step on this model, passing
        /// no data between the two calls.
        /// </summary>
        private ExcelMaterialsModel ExcelMatModel;
        private SwAddin UserAddin;

        #region UI
        private System.ComponentModel.IContainer components;
        public TextBox progressTb;
        private Label label2;
        private Button browseFileButton;
        private TextBox inputXlsTb;
        private Label label3;
        private Button updateSwMatsBtn;
        public CheckedListBox configsClb;
        private Button writeMatsToExcelBtn;
        private CheckBox selectAllCb;
        private Label label1;
        private CheckBox includeBodiesTb;
        #endregion


        public ExcelMaterialForm(SwAddin userAddin)
        {
            InitializeComponent();

            ExcelMatModel = new ExcelMaterialsModel(userAddin, this);
            UserAddin = userAddin;

            // populate configurations
            ModelDocument doc = UserAddin.SWInstance.GetActiveDocument();
            var activeConfig = doc.GetActiveConfiguration().Name;
            string[] configs = doc.GetConfigurationNames();
            // Items are added in order to a list that starts empty, so index i is the item just
            // added. Only the configuration whose name equals the active one's is checked.
            for (int i = 0; i < configs.Length; i++)
            {
                configsClb.Items.Add(configs[i]);

                if (activeConfig == configs[i])
                {
                    configsClb.SetItemChecked(i, true);
                }
            }
        }

        /// <summary>
        /// Checking or unchecking this box overrides any picks made one by one; unchecking clears
        /// all configurations.
        /// </summary>
        private void selectAllCb_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < configsClb.Items.Count; i++)
            {
                configsClb.SetItemChecked(i, selectAllCb.Checked);
            }
        }

        private void browseFileButton_Click(object sender, EventArgs e)
        {
            // get folder by active model; a document never saved has none, and the dialog opens
            // at its default
            ModelDocument doc = UserAddin.SWInstance.GetActiveDocument();
            string path = doc.PathName;
            
            using (OpenFileDialog d = new OpenFileDialog())
            {
                if (!string.IsNullOrEmpty(path))
                    d.InitialDirectory = System.IO.Path.GetDirectoryName(path);
                d.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";
                DialogResult r = d.ShowDialog();
                if (r == DialogResult.OK)
                {
                    string result = d.FileName;
                    inputXlsTb.Text = result;
                }
            }
        }

        private void includeBodiesTb_CheckedChanged(object sender, EventArgs e)
        {
            // The model reads this flag only when a button runs, so the value at click time is
            // what counts.
            ExcelMatModel.IncludeBodies = includeBodiesTb.Checked;
        }

        /// <summary>
        /// Asks for a folder, then writes the spreadsheet there. If the dialog is cancelled, nothing
        /// is written.
        /// </summary>
        private void writeMatsToExcelBtn_Click(object sender, EventArgs e)
        {
            try
            {
                ResetProgressText();

                // update excel path from current path
                ModelDocument doc = UserAddin.SWInstance.GetActiveDocument();
                string path = doc.PathName;

                using (FolderBrowserDialog d = new FolderBrowserDialog())
                {
                    // The folder dialog opens at the active document's folder.
                    d.SelectedPath = System.IO.Path.GetDirectoryName(path);
                    DialogResult r = d.ShowDialog();
                    if (r == DialogResult.OK)
                    {
                        string result = d.SelectedPath;
                        // For a document named Bracket.SLDPRT and a chosen folder Out, this gives
                        // Out\Bracket.xls. This overwrites any path already in the box, so a later
                        // Update uses this file.
                        inputXlsTb.Text = System.IO.Path.Combine(result,
                            System.IO.Path.GetFileNameWithoutExtension(path) + ".xls");
                    }
                    else
                    {
                        // Cancelling returns after the log was cleared, with nothing retrieved,
                        // written or logged.
                        return;
                    }
                }
                
                AddProgressText("Retrieving materials data...", true);
                // Data must be retrieved before it is written; WriteRetrievedDataToExcel takes
                // only the path.
                ExcelMatModel.RetrieveMaterialDataFromSW();

                AddProgressText("Writing materials to excel...", true);
                ExcelMatModel.WriteRetrievedDataToExcel(inputXlsTb.Text);
                AddProgressText("Excel material data written to: " + inputXlsTb.Text, true);
            }
            catch (Exception ex)
            {
                // Failures from the dialog, the retrieval or the write all end up here, and the
                // log shows the exception's message.
                AddProgressText("Error: " + ex.Message);
                MessageBox.Show("Failed to write material data.", "SELDETOR Tools", MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        private void updateSwMatsBtn_Click(object sender, EventArgs e)
        {
            try
            {
                ResetProgressText();

                // get excel path again, in case it has changed
                string excelPath = inputXlsTb.Text;
                // An empty or missing path fails File.Exists. The thrown exception goes to the
                // catch below, so nothing is read or changed.
                if (!System.IO.File.Exists(excelPath))
                {
                    throw new Exception("Please specifiy excel file path.");
                }

                // Stopwatch
                Stopwatch s = Stopwatch.StartNew();

                AddProgressText("Reading excel data... ", true);
                ExcelMatModel.RetrieveMaterialDataFromExcel(excelPath);

                AddProgressText("Updating materials...", true);
                ExcelMatModel.UpdateActiveDocumentFromRetrievedData();

                // Integer division drops the fraction, so 2500 ms is shown as "2s".
                AddProgressText("Finished material updates in " + (s.ElapsedMilliseconds / 1000) + "s.", true);

                // The update changes the open documents but does not save them.
                AddProgressText("Save the documents to apply changes.", true);

                MessageBox.Show("Done. See log for details.", "SELDETOR Tools", MessageBoxButtons.OK,
                    MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception ex)
            {
                AddProgressText("Error: " + ex.Message);
                MessageBox.Show("Failed to write Excel material data!", "SELDETOR Tools", MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        internal void AddProgressText(string text, bool prependTimestamp = true)
        {
            ProgressLog.Append(progressTb, text, prependTimestamp);
        }

        internal void ResetProgressText()
        {
            progressTb.Clear();
            // DoEvents lets the cleared box repaint before the long work that follows holds up the
            // UI thread.
            Application.DoEvents();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.progressTb = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.browseFileButton = new System.Windows.Forms.Button();
            this.inputXlsTb = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.updateSwMatsBtn = new System.Windows.Forms.Button();
            this.configsClb = new System.Windows.Forms.CheckedListBox();
            this.writeMatsToExcelBtn = new System.Windows.Forms.Button();
            this.selectAllCb = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.includeBodiesTb = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // progressTb
            // 
            this.progressTb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressTb.BackColor = System.Drawing.SystemColors.Window;
            this.progressTb.Location = new System.Drawing.Point(12, 257);
            this.progressTb.Multiline = true;
            this.progressTb.Name = "progressTb";
            this.progressTb.ReadOnly = true;
            this.progressTb.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.progressTb.Size = new System.Drawing.Size(400, 99);
            this.progressTb.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(12, 241);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Status log:";
            // 
            // browseFileButton
            // 
            this.browseFileButton.Location = new System.Drawing.Point(322, 166);
            this.browseFileButton.Name = "browseFileButton";
            this.browseFileButton.Size = new System.Drawing.Size(90, 23);
            this.browseFileButton.TabIndex = 18;
            this.browseFileButton.Text = "Browse...";
            this.browseFileButton.UseVisualStyleBackColor = true;
            this.browseFileButton.Click += new System.EventHandler(this.browseFileButton_Click);
            // 
            // inputXlsTb
            // 
            this.inputXlsTb.Location = new System.Drawing.Point(12, 168);
            this.inputXlsTb.Name = "inputXlsTb";
            this.inputXlsTb.Size = new System.Drawing.Size(306, 20);
            this.inputXlsTb.TabIndex = 17;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 148);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "Existing Excel file:";
            // 
            // updateSwMatsBtn
            // 
            this.updateSwMatsBtn.Location = new System.Drawing.Point(12, 194);
            this.updateSwMatsBtn.Name = "updateSwMatsBtn";
            this.updateSwMatsBtn.Size = new System.Drawing.Size(400, 35);
            this.updateSwMatsBtn.TabIndex = 10;
            this.updateSwMatsBtn.Text = "Update SOLIDWORKS materials";
            this.updateSwMatsBtn.UseVisualStyleBackColor = true;
            this.updateSwMatsBtn.Click += new System.EventHandler(this.updateSwMatsBtn_Click);
            // 
            // configsClb
            // 
            this.configsClb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.configsClb.CheckOnClick = true;
            this.configsClb.FormattingEnabled = true;
            this.configsClb.Location = new System.Drawing.Point(12, 21);
            this.configsClb.Name = "configsClb";
            this.configsClb.ScrollAlwaysVisible = true;
            this.configsClb.Size = new System.Drawing.Size(306, 124);
            this.configsClb.TabIndex = 19;
            // 
            // writeMatsToExcelBtn
            // 
            this.writeMatsToExcelBtn.Location = new System.Drawing.Point(322, 21);
            this.writeMatsToExcelBtn.Name = "writeMatsToExcelBtn";
            this.writeMatsToExcelBtn.Size = new System.Drawing.Size(90, 34);
            this.writeMatsToExcelBtn.TabIndex = 22;
            this.writeMatsToExcelBtn.Text = "Write to Excel";
            this.writeMatsToExcelBtn.UseVisualStyleBackColor = true;
            this.writeMatsToExcelBtn.Click += new System.EventHandler(this.writeMatsToExcelBtn_Click);
            // 
            // selectAllCb
            // 
            this.selectAllCb.AutoSize = true;
            this.selectAllCb.Location = new System.Drawing.Point(124, 3);
            this.selectAllCb.Name = "selectAllCb";
            this.selectAllCb.Size = new System.Drawing.Size(70, 17);
            this.selectAllCb.TabIndex = 21;
            this.selectAllCb.Text = "Select All";
            this.selectAllCb.UseVisualStyleBackColor = true;
            this.selectAllCb.CheckedChanged += new System.EventHandler(this.selectAllCb_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(109, 13);
            this.label1.TabIndex = 20;
            this.label1.Text = "Select configurations:";
            // 
            // includeBodiesTb
            // 
            this.includeBodiesTb.AutoSize = true;
            this.includeBodiesTb.Location = new System.Drawing.Point(324, 61);
            this.includeBodiesTb.Name = "includeBodiesTb";
            this.includeBodiesTb.Size = new System.Drawing.Size(96, 17);
            this.includeBodiesTb.TabIndex = 23;
            this.includeBodiesTb.Text = "Include Bodies";
            this.includeBodiesTb.UseVisualStyleBackColor = true;
            this.includeBodiesTb.CheckedChanged += new System.EventHandler(this.includeBodiesTb_CheckedChanged);
            // 
            // ExcelMaterialForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 368);
            this.Controls.Add(this.includeBodiesTb);
            this.Controls.Add(this.configsClb);
            this.Controls.Add(this.writeMatsToExcelBtn);
            this.Controls.Add(this.selectAllCb);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.browseFileButton);
            this.Controls.Add(this.inputXlsTb);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.updateSwMatsBtn);
            this.Controls.Add(this.progressTb);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.HelpButton = true;
            this.Name = "ExcelMaterialForm";
            this.ShowInTaskbar = false;
            this.Text = "Add/Change Materials";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
