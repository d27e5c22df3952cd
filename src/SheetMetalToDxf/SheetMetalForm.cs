/*
 * Shows the active document's configuration names in a checked list, with the active configuration
 * pre-checked. The user picks an output folder and the DXF/STEP boxes, then starts the export
 * through a SheetMetalToDxfModel that is given this form. The model's OutputDir first fills the
 * folder box, and TextChanged then keeps it equal to whatever the box shows. The configuration
 * list and the format boxes are public, and AddProgressText is internal, so the model can reach
 * the choices and the read-only status log.
 */
using System;
using System.Windows.Forms;
using SW_API;

namespace galtaNo.SheetMetalToDxf
{
    /// <summary>
    /// Tool window for the active document: lists its configurations and exports the sheet-metal
    /// flat patterns of the checked ones to DXF and/or STEP files under the output folder.
    /// </summary>
    public class SheetMetalForm : Form
    {
        private SheetMetalToDxfModel SheetMetalModel;

        #region UI
        private System.ComponentModel.IContainer components;
        public TextBox progressTb;
        private Label label2;
        private Button browseDirButton;
        private TextBox outputDirTb;
        private Label label3;
        private Button exportBtn;
        public CheckedListBox configsClb;
        private CheckBox selectAllCb;
        private Label label1;
        public CheckBox exportToDxfCb;
        public CheckBox exportToStepCb;
        #endregion


        public SheetMetalForm(SwAddin userAddin)
        {
            InitializeComponent();

            // The model must exist before the folder box is filled. Setting outputDirTb.Text fires
            // TextChanged, which writes back into SheetMetalModel.OutputDir.
            SheetMetalModel = new SheetMetalToDxfModel(userAddin, this);

            // populate configurations, the active one checked
            ModelDocument doc = userAddin.SWInstance.GetActiveDocument();
            configsClb.Items.AddRange(doc.GetConfigurationNames());
            // This needs an open document, and it expects the active configuration's name to be
            // among the names just added. If the name is absent, IndexOf returns -1 and
            // SetItemChecked throws.
            configsClb.SetItemChecked(configsClb.Items.IndexOf(doc.GetActiveConfiguration().Name), true);

            outputDirTb.Text = SheetMetalModel.OutputDir;
        }

        private void selectAllCb_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < configsClb.Items.Count; i++)
            {
                // Every item follows the box, so unchecking Select All also clears the active
                // configuration that was checked at start.
                configsClb.SetItemChecked(i, selectAllCb.Checked);
            }
        }

        private void browseDirButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog d = new FolderBrowserDialog();
            // The dialog opens at the current folder text, and cancelling leaves the box
            // unchanged. On OK the new path reaches the model through outputDirTb_TextChanged.
            d.SelectedPath = outputDirTb.Text;
            if (d.ShowDialog() == DialogResult.OK)
            {
                outputDirTb.Text = d.SelectedPath;
            }
        }

        /// <summary>
        /// The box, typed in or filled by Browse, is the model's output folder.
        /// </summary>
        private void outputDirTb_TextChanged(object sender, EventArgs e)
        {
            SheetMetalModel.OutputDir = outputDirTb.Text;
        }

        private void exportBtn_Click(object sender, EventArgs e)
        {
            // The log is cleared for each run, so it shows only the latest export.
            progressTb.Clear();
            AddProgressText("Starting Sheet Metal Export...", true);
            SheetMetalModel.RunSheetMetalExport();
        }

        internal void AddProgressText(string text, bool prependTimestamp = true)
        {
            ProgressLog.Append(progressTb, text, prependTimestamp);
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
            this.browseDirButton = new System.Windows.Forms.Button();
            this.outputDirTb = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.exportBtn = new System.Windows.Forms.Button();
            this.configsClb = new System.Windows.Forms.CheckedListBox();
            this.selectAllCb = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.exportToDxfCb = new System.Windows.Forms.CheckBox();
            this.exportToStepCb = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // progressTb
            // 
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
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 241);
            this.label2.Name = "label2";
            this.label2.Text = "Status log:";
            // 
            // browseDirButton
            // 
            this.browseDirButton.Location = new System.Drawing.Point(322, 166);
            this.browseDirButton.Name = "browseDirButton";
            this.browseDirButton.Size = new System.Drawing.Size(90, 23);
            this.browseDirButton.Text = "Browse...";
            this.browseDirButton.Click += new System.EventHandler(this.browseDirButton_Click);
            // 
            // outputDirTb
            // 
            this.outputDirTb.Location = new System.Drawing.Point(12, 168);
            this.outputDirTb.Name = "outputDirTb";
            this.outputDirTb.Size = new System.Drawing.Size(306, 20);
            this.outputDirTb.TextChanged += new System.EventHandler(this.outputDirTb_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 148);
            this.label3.Name = "label3";
            this.label3.Text = "Output folder:";
            // 
            // exportBtn
            // 
            this.exportBtn.Location = new System.Drawing.Point(12, 194);
            this.exportBtn.Name = "exportBtn";
            this.exportBtn.Size = new System.Drawing.Size(400, 35);
            this.exportBtn.Text = "Export";
            this.exportBtn.Click += new System.EventHandler(this.exportBtn_Click);
            // 
            // configsClb
            // 
            this.configsClb.CheckOnClick = true;
            this.configsClb.Location = new System.Drawing.Point(12, 21);
            this.configsClb.Name = "configsClb";
            this.configsClb.Size = new System.Drawing.Size(306, 124);
            // 
            // selectAllCb
            // 
            this.selectAllCb.AutoSize = true;
            this.selectAllCb.Location = new System.Drawing.Point(124, 3);
            this.selectAllCb.Name = "selectAllCb";
            this.selectAllCb.Text = "Select All";
            this.selectAllCb.CheckedChanged += new System.EventHandler(this.selectAllCb_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 4);
            this.label1.Name = "label1";
            this.label1.Text = "Select configurations:";
            // 
            // exportToDxfCb
            // 
            this.exportToDxfCb.AutoSize = true;
            this.exportToDxfCb.Location = new System.Drawing.Point(324, 21);
            this.exportToDxfCb.Name = "exportToDxfCb";
            this.exportToDxfCb.Text = "Export DXF";
            // 
            // exportToStepCb
            // 
            this.exportToStepCb.AutoSize = true;
            this.exportToStepCb.Location = new System.Drawing.Point(324, 44);
            this.exportToStepCb.Name = "exportToStepCb";
            this.exportToStepCb.Text = "Export STEP";
            // 
            // SheetMetalForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 368);
            this.Controls.Add(this.exportToStepCb);
            this.Controls.Add(this.exportToDxfCb);
            this.Controls.Add(this.configsClb);
            this.Controls.Add(this.selectAllCb);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.browseDirButton);
            this.Controls.Add(this.outputDirTb);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.exportBtn);
            this.Controls.Add(this.progressTb);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SheetMetalForm";
            this.ShowInTaskbar = false;
            this.Text = "Sheet Metal to DXF";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
