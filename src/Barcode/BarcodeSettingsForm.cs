/*
 * Lets the user edit a list of property-to-property encoding rules and run the encoding on demand.
 * The rules live in a BarcodeSettings object that is read from the user-scoped BarcodeSettings
 * string setting when the window opens. Add and Remove change only that in-memory Settings.Rules
 * list and then redraw the list box from it, so list entry i always matches Settings.Rules[i].
 * Encode passes the add-in and this form, whose input controls are public fields, to a new
 * BarcodeModel.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace galtaNo.Barcode
{
    /// <summary>
    /// Tool window for the barcode rules kept in the user settings, and the Encode command that
    /// writes them into the active document's properties.
    /// </summary>
    public class BarcodeSettingsForm : Form
    {
        private SwAddin UserAddin;
        private BarcodeSettings Settings;

        #region UI
        private System.ComponentModel.IContainer components;
        public ListBox rulesLb;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        public TextBox fromTb;
        public ComboBox encoderCb;
        public TextBox toTb;
        private Button addBtn;
        private Button removeBtn;
        private Button saveBtn;
        private Button encodeBtn;
        #endregion


        public BarcodeSettingsForm(SwAddin userAddin)
        {
            InitializeComponent();

            UserAddin = userAddin;
            // The combo box holds the enum values themselves, not strings, so addBtn_Click can
            // cast SelectedItem straight back to BarcodeEncoder. With index 0 selected and the
            // DropDownList style, an item is always chosen.
            encoderCb.Items.AddRange(Enum.GetValues(typeof(BarcodeEncoder)).Cast<object>().ToArray());
            encoderCb.SelectedIndex = 0;
            Settings = BarcodeSettings.fromXml(Properties.Settings.Default.BarcodeSettings);
            RefreshRules();
        }

        /// <summary>
        /// Rebuilds the list from scratch so positions stay aligned with Settings.Rules, which
        /// removeBtn_Click relies on.
        /// </summary>
        private void RefreshRules()
        {
            rulesLb.Items.Clear();
            rulesLb.Items.AddRange(Settings.Rules.Select(r => r.ToString()).ToArray());
        }

        private void addBtn_Click(object sender, EventArgs e)
        {
            // The text boxes' current text is taken unchanged, and an identical rule is added
            // again as a further entry.
            Settings.Rules.Add(new BarcodeEncoderRuleModel
            {
                FromVariable = fromTb.Text,
                BarcodeEncoderType = (BarcodeEncoder)encoderCb.SelectedItem,
                ToVariable = toTb.Text
            });
            RefreshRules();
        }

        private void removeBtn_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and then the click does nothing.
            if (rulesLb.SelectedIndex >= 0)
            {
                Settings.Rules.RemoveAt(rulesLb.SelectedIndex);
                RefreshRules();
            }
        }

        private void saveBtn_Click(object sender, EventArgs e)
        {
            // Add and Remove only touch the in-memory list. Here it is written back as XML and the
            // user settings are persisted.
            Properties.Settings.Default.BarcodeSettings = Settings.toXml();
            Properties.Settings.Default.Save();
        }

        private void encodeBtn_Click(object sender, EventArgs e)
        {
            new BarcodeModel(UserAddin, this).EncodeBarcodes();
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
            this.rulesLb = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.fromTb = new System.Windows.Forms.TextBox();
            this.encoderCb = new System.Windows.Forms.ComboBox();
            this.toTb = new System.Windows.Forms.TextBox();
            this.addBtn = new System.Windows.Forms.Button();
            this.removeBtn = new System.Windows.Forms.Button();
            this.saveBtn = new System.Windows.Forms.Button();
            this.encodeBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 4);
            this.label1.Name = "label1";
            this.label1.Text = "Rules:";
            // 
            // rulesLb
            // 
            this.rulesLb.Location = new System.Drawing.Point(12, 21);
            this.rulesLb.Name = "rulesLb";
            this.rulesLb.Size = new System.Drawing.Size(306, 124);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 151);
            this.label2.Name = "label2";
            this.label2.Text = "From property:";
            // 
            // fromTb
            // 
            this.fromTb.Location = new System.Drawing.Point(12, 167);
            this.fromTb.Name = "fromTb";
            this.fromTb.Size = new System.Drawing.Size(100, 20);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(115, 151);
            this.label3.Name = "label3";
            this.label3.Text = "Encoder:";
            // 
            // encoderCb
            // 
            this.encoderCb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.encoderCb.Location = new System.Drawing.Point(118, 167);
            this.encoderCb.Name = "encoderCb";
            this.encoderCb.Size = new System.Drawing.Size(94, 21);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(215, 151);
            this.label4.Name = "label4";
            this.label4.Text = "To property:";
            // 
            // toTb
            // 
            this.toTb.Location = new System.Drawing.Point(218, 167);
            this.toTb.Name = "toTb";
            this.toTb.Size = new System.Drawing.Size(100, 20);
            // 
            // addBtn
            // 
            this.addBtn.Location = new System.Drawing.Point(322, 165);
            this.addBtn.Name = "addBtn";
            this.addBtn.Size = new System.Drawing.Size(90, 23);
            this.addBtn.Text = "Add";
            this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
            // 
            // removeBtn
            // 
            this.removeBtn.Location = new System.Drawing.Point(322, 21);
            this.removeBtn.Name = "removeBtn";
            this.removeBtn.Size = new System.Drawing.Size(90, 23);
            this.removeBtn.Text = "Remove";
            this.removeBtn.Click += new System.EventHandler(this.removeBtn_Click);
            // 
            // saveBtn
            // 
            this.saveBtn.Location = new System.Drawing.Point(322, 50);
            this.saveBtn.Name = "saveBtn";
            this.saveBtn.Size = new System.Drawing.Size(90, 23);
            this.saveBtn.Text = "Save";
            this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // encodeBtn
            // 
            this.encodeBtn.Location = new System.Drawing.Point(12, 194);
            this.encodeBtn.Name = "encodeBtn";
            this.encodeBtn.Size = new System.Drawing.Size(400, 35);
            this.encodeBtn.Text = "Encode";
            this.encodeBtn.Click += new System.EventHandler(this.encodeBtn_Click);
            // 
            // BarcodeSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 241);
            this.Controls.Add(this.encodeBtn);
            this.Controls.Add(this.saveBtn);
            this.Controls.Add(this.removeBtn);
            this.Controls.Add(this.addBtn);
            this.Controls.Add(this.toTb);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.encoderCb);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.fromTb);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.rulesLb);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BarcodeSettingsForm";
            this.ShowInTaskbar = false;
            this.Text = "Barcodes";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
