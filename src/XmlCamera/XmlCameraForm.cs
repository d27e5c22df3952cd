/*
 * Lists the active document's camera names in a checked list and moves cameras between the
 * document and XML files through an XmlCameraModel that is given this form. Export passes the
 * chosen file to FromDocToXml. Import passes it to FromXmlToDoc and then rebuilds the list so that
 * cameras read from the file appear. The camera list is public and AddProgressText is internal, so
 * the model can reach the checked names and the status log.
 */
using System;
using System.Windows.Forms;

namespace galtaNo.XmlCamera
{
    /// <summary>
    /// Tool window for the active document: exports the checked cameras to an XML file and imports
    /// cameras from one.
    /// </summary>
    public class XmlCameraForm : Form
    {
        private XmlCameraModel XmlCamModel;
        private SwAddin UserAddin;

        #region UI
        private System.ComponentModel.IContainer components;
        public TextBox progressTb;
        private Label label2;
        private Label label1;
        public CheckedListBox cameraNamesClb;
        private Button exportBtn;
        private Button importBtn;
        #endregion


        public XmlCameraForm(SwAddin userAddin)
        {
            InitializeComponent();

            XmlCamModel = new XmlCameraModel(userAddin, this);
            UserAddin = userAddin;
            RefreshCameraNames();
        }

        /// <summary>
        /// Clearing before adding keeps repeated imports from listing names twice. It also drops
        /// any checks the user had made.
        /// </summary>
        private void RefreshCameraNames()
        {
            cameraNamesClb.Items.Clear();
            cameraNamesClb.Items.AddRange(UserAddin.SWInstance.GetActiveDocument().GetCameraNames());
        }

        private void exportBtn_Click(object sender, EventArgs e)
        {
            SaveFileDialog d = new SaveFileDialog();
            d.Filter = "XML Files|*.xml";
            if (d.ShowDialog() == DialogResult.OK)
            {
                XmlCamModel.FromDocToXml(d.FileName);
            }
        }

        private void importBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog();
            d.Filter = "XML Files|*.xml";
            if (d.ShowDialog() == DialogResult.OK)
            {
                XmlCamModel.FromXmlToDoc(d.FileName);
                RefreshCameraNames();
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
            this.label1 = new System.Windows.Forms.Label();
            this.cameraNamesClb = new System.Windows.Forms.CheckedListBox();
            this.exportBtn = new System.Windows.Forms.Button();
            this.importBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressTb
            // 
            this.progressTb.BackColor = System.Drawing.SystemColors.Window;
            this.progressTb.Location = new System.Drawing.Point(12, 167);
            this.progressTb.Multiline = true;
            this.progressTb.Name = "progressTb";
            this.progressTb.ReadOnly = true;
            this.progressTb.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.progressTb.Size = new System.Drawing.Size(400, 99);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 151);
            this.label2.Name = "label2";
            this.label2.Text = "Status log:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 4);
            this.label1.Name = "label1";
            this.label1.Text = "Cameras:";
            // 
            // cameraNamesClb
            // 
            this.cameraNamesClb.CheckOnClick = true;
            this.cameraNamesClb.Location = new System.Drawing.Point(12, 21);
            this.cameraNamesClb.Name = "cameraNamesClb";
            this.cameraNamesClb.Size = new System.Drawing.Size(306, 124);
            // 
            // exportBtn
            // 
            this.exportBtn.Location = new System.Drawing.Point(322, 21);
            this.exportBtn.Name = "exportBtn";
            this.exportBtn.Size = new System.Drawing.Size(90, 34);
            this.exportBtn.Text = "Export...";
            this.exportBtn.Click += new System.EventHandler(this.exportBtn_Click);
            // 
            // importBtn
            // 
            this.importBtn.Location = new System.Drawing.Point(322, 61);
            this.importBtn.Name = "importBtn";
            this.importBtn.Size = new System.Drawing.Size(90, 34);
            this.importBtn.Text = "Import...";
            this.importBtn.Click += new System.EventHandler(this.importBtn_Click);
            // 
            // XmlCameraForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 278);
            this.Controls.Add(this.importBtn);
            this.Controls.Add(this.exportBtn);
            this.Controls.Add(this.cameraNamesClb);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressTb);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "XmlCameraForm";
            this.ShowInTaskbar = false;
            this.Text = "XML Cameras";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
