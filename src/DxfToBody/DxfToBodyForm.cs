/*
 * Lets the user pick a DXF/DWG file or a folder, a thickness and a sketch plane, and then hands
 * the work to a DxfToBodyModel. That model is built with this form. The input controls and the log
 * box are public. The run button clears the log, writes a start line and calls the model's
 * RunExtrudeDxf. Log lines go through AddProgressText to ProgressLog.Append.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace galtaNo.DxfToBody
{
    public class DxfToBodyForm : Form
    {
        private DxfToBodyModel DxfToBodyModel;

        #region UI
        private System.ComponentModel.IContainer components;
        public TextBox progressTb;
        private Label label2;
        private Button runExtrudeBtn;
        private Label label3;
        private Button browseDirButton;
        private Label thicknessLb;
        private Label label1;
        public NumericUpDown thicknessNumTb;
        public TextBox inputDxfPathTb;
        public ComboBox sketchPlaneTb;
        private Button browseFileBtn;
        #endregion


        public DxfToBodyForm(SwAddin userAddin)
        {
            InitializeComponent();

            // set default value
            sketchPlaneTb.SelectedIndex = 0;
            
            CenterToScreen();

            // The model is created last and receives this form, so every control already exists
            // and a sketch plane is already selected when it is built.
            DxfToBodyModel = new DxfToBodyModel(userAddin, this);
        }


        private void runExtrudeBtn_Click(object sender, EventArgs e)
        {
            // Clearing first leaves only this run's messages in the log.
            progressTb.Clear();
            AddProgressText("Starting DXF to body...", true);
            DxfToBodyModel.RunExtrudeDxf();
        }

        /// <summary>
        /// This and the folder handler both write to the same path box, so the last choice wins;
        /// cancelling keeps the previous text.
        /// </summary>
        private void browseFileBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog selectFileDlg = new OpenFileDialog();
            selectFileDlg.Filter = "DXF/DWG Files|*.dxf;*.dwg";
            DialogResult selectFileResult = selectFileDlg.ShowDialog();
            if (selectFileResult == DialogResult.OK)
            {
                string result = selectFileDlg.FileName;
                inputDxfPathTb.Text = result;
            }
        }

        private void browseDirButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog selectDirDlg = new FolderBrowserDialog();
            if (selectDirDlg.ShowDialog() == DialogResult.OK)
            {
                string dirResult = selectDirDlg.SelectedPath;
                inputDxfPathTb.Text = dirResult;
            }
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
            this.runExtrudeBtn = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.browseDirButton = new System.Windows.Forms.Button();
            this.inputDxfPathTb = new System.Windows.Forms.TextBox();
            this.thicknessNumTb = new System.Windows.Forms.NumericUpDown();
            this.thicknessLb = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.sketchPlaneTb = new System.Windows.Forms.ComboBox();
            this.browseFileBtn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.thicknessNumTb)).BeginInit();
            this.SuspendLayout();
            // 
            // progressTb
            // 
            this.progressTb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressTb.BackColor = System.Drawing.SystemColors.Window;
            this.progressTb.Location = new System.Drawing.Point(12, 149);
            this.progressTb.Multiline = true;
            this.progressTb.Name = "progressTb";
            this.progressTb.ReadOnly = true;
            this.progressTb.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.progressTb.Size = new System.Drawing.Size(306, 102);
            this.progressTb.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(9, 133);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Status log:";
            // 
            // runExtrudeBtn
            // 
            this.runExtrudeBtn.Location = new System.Drawing.Point(211, 78);
            this.runExtrudeBtn.Name = "runExtrudeBtn";
            this.runExtrudeBtn.Size = new System.Drawing.Size(107, 46);
            this.runExtrudeBtn.TabIndex = 2;
            this.runExtrudeBtn.Text = "Extrude DXFs";
            this.runExtrudeBtn.UseVisualStyleBackColor = true;
            this.runExtrudeBtn.Click += new System.EventHandler(this.runExtrudeBtn_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(135, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Select DXF file or directory:";
            // 
            // browseDirButton
            // 
            this.browseDirButton.Location = new System.Drawing.Point(98, 51);
            this.browseDirButton.Name = "browseDirButton";
            this.browseDirButton.Size = new System.Drawing.Size(107, 23);
            this.browseDirButton.TabIndex = 8;
            this.browseDirButton.Text = "Browse directory...";
            this.browseDirButton.UseVisualStyleBackColor = true;
            this.browseDirButton.Click += new System.EventHandler(this.browseDirButton_Click);
            // 
            // inputDxfPathTb
            // 
            this.inputDxfPathTb.Location = new System.Drawing.Point(12, 26);
            this.inputDxfPathTb.Name = "inputDxfPathTb";
            this.inputDxfPathTb.Size = new System.Drawing.Size(306, 20);
            this.inputDxfPathTb.TabIndex = 7;
            // 
            // thicknessNumTb
            // 
            this.thicknessNumTb.Location = new System.Drawing.Point(99, 80);
            this.thicknessNumTb.Name = "thicknessNumTb";
            this.thicknessNumTb.Size = new System.Drawing.Size(106, 20);
            this.thicknessNumTb.TabIndex = 9;
            this.thicknessNumTb.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // thicknessLb
            // 
            this.thicknessLb.AutoSize = true;
            this.thicknessLb.Location = new System.Drawing.Point(9, 82);
            this.thicknessLb.Name = "thicknessLb";
            this.thicknessLb.Size = new System.Drawing.Size(84, 13);
            this.thicknessLb.TabIndex = 10;
            this.thicknessLb.Text = "Thickness (mm):";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 103);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Sketch Plane:";
            // 
            // sketchPlaneTb
            // 
            this.sketchPlaneTb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sketchPlaneTb.FormattingEnabled = true;
            this.sketchPlaneTb.Items.AddRange(new object[] {
            "Front Plane",
            "Top Plane",
            "Right Plane"});
            this.sketchPlaneTb.Location = new System.Drawing.Point(99, 103);
            this.sketchPlaneTb.Name = "sketchPlaneTb";
            this.sketchPlaneTb.Size = new System.Drawing.Size(106, 21);
            this.sketchPlaneTb.TabIndex = 12;
            // 
            // browseFileBtn
            // 
            this.browseFileBtn.Location = new System.Drawing.Point(211, 51);
            this.browseFileBtn.Name = "browseFileBtn";
            this.browseFileBtn.Size = new System.Drawing.Size(107, 23);
            this.browseFileBtn.TabIndex = 13;
            this.browseFileBtn.Text = "Browse file...";
            this.browseFileBtn.UseVisualStyleBackColor = true;
            this.browseFileBtn.Click += new System.EventHandler(this.browseFileBtn_Click);
            // 
            // ExtrudeDxfForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(330, 263);
            this.Controls.Add(this.browseFileBtn);
            this.Controls.Add(this.sketchPlaneTb);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.thicknessLb);
            this.Controls.Add(this.thicknessNumTb);
            this.Controls.Add(this.browseDirButton);
            this.Controls.Add(this.inputDxfPathTb);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.progressTb);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.runExtrudeBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.HelpButton = true;
            this.Name = "ExtrudeDxfForm";
            this.ShowInTaskbar = false;
            this.Text = "Sheet Metal to DXF";
            ((System.ComponentModel.ISupportInitialize)(this.thicknessNumTb)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
