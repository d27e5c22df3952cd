// Stand-in for the SolidWorks host program, not the host: a window that opens the documents named
// on its command line, loads the galtaNo add-in, shows its commands as a menu, a list of the active
// document's faces and sketches whose selection SelectionManager returns, and a log.
using System;
using System.Linq;
using System.Windows.Forms;
using SW_API;

namespace Host
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var host = new SolidWorksInstance();
            var window = new HostForm(host);
            foreach (var path in args)
                host.OpenDocument(path);
            Application.Run(window);
        }
    }

    internal class HostForm : Form
    {
        private readonly SolidWorksInstance host;
        private readonly galtaNo.SwAddin addin = new galtaNo.SwAddin();
        private readonly ToolStripMenuItem windowMenu = new ToolStripMenuItem("Window");
        private readonly ToolStripMenuItem commandsMenu = new ToolStripMenuItem("galtaNo");
        private readonly ListBox selectionLb = new ListBox { Dock = DockStyle.Left, Width = 220, SelectionMode = SelectionMode.MultiExtended };
        private readonly TextBox logTb = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public HostForm(SolidWorksInstance host)
        {
            this.host = host;
            var fileMenu = new ToolStripMenuItem("File");
            fileMenu.DropDownItems.Add("Open...", null, (s, e) => Run(OpenDocument));
            fileMenu.DropDownItems.Add("Save", null, (s, e) => Run(() => host.GetActiveDocument()?.Save()));
            fileMenu.DropDownItems.Add("Close", null, (s, e) => Run(() => host.GetActiveDocument()?.Close()));
            var menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { fileMenu, windowMenu, commandsMenu });
            selectionLb.SelectedIndexChanged += (s, e) => SelectItems();
            Controls.Add(logTb);
            Controls.Add(selectionLb);
            Controls.Add(menu);
            MainMenuStrip = menu;
            Size = new System.Drawing.Size(760, 480);
            host.Log += Append;
            host.Changed += RefreshViews;
            // The add-in is connected with a fixed cookie of 1, whereas SolidWorks passes each
            // add-in the cookie it assigned to it.
            addin.ConnectToSW(host, 1);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            addin.DisconnectFromSW();
            base.OnFormClosed(e);
        }

        private void Append(string text)
        {
            Console.WriteLine(text);
            logTb.AppendText(DateTime.Now.ToString("HH:mm:ss") + " " + text + Environment.NewLine);
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Append("Error: " + ex.Message);
            }
            RefreshViews();
        }

        private void OpenDocument()
        {
            using (var dialog = new OpenFileDialog())
                if (dialog.ShowDialog() == DialogResult.OK)
                    host.OpenDocument(dialog.FileName);
        }

        private void RefreshViews()
        {
            var doc = host.GetActiveDocument();
            Text = "SolidWorks stand-in - " + (doc == null ? "no document" : doc.PathName == "" ? "new part" : doc.FileName);
            commandsMenu.DropDownItems.Clear();
            foreach (var item in host.CommandItems)
                commandsMenu.DropDownItems.Add(item.Name, null, (s, e) => Run(item.Callback));
            windowMenu.DropDownItems.Clear();
            foreach (var open in host.Documents)
                windowMenu.DropDownItems.Add(new ToolStripMenuItem(open.PathName == "" ? "new part" : open.FileName, null, (s, e) => host.Activate(open)) { Checked = open == doc });
            selectionLb.Items.Clear();
            if (doc == null)
                return;
            selectionLb.Items.AddRange(doc.Faces.Select(f => new Pick("Face: " + f.Name, f)).ToArray());
            selectionLb.Items.AddRange(doc.Features.Where(f => f.TypeName == "ProfileFeature").Select(f => new Pick("Sketch: " + f.Name, f.Sketch)).ToArray());
        }

        private void SelectItems()
        {
            var selected = host.GetActiveDocument()?.SelectionManager.SelectedObjects;
            selected?.Clear();
            selected?.AddRange(selectionLb.SelectedItems.Cast<Pick>().Select(p => p.Target));
        }

        private class Pick
        {
            public Pick(string text, object target)
            {
                Text = text;
                Target = target;
            }

            public string Text { get; }
            public object Target { get; }

            public override string ToString() => Text;
        }
    }
}
