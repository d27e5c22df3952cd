/*
 * Gives each test its own host with the add-in connected, a private copy of the sample files, and
 * a way to answer modal dialogs. TestHost copies the Samples folder into a new temporary folder,
 * connects the add-in, then opens the requested files. Dialogs starts a background thread that
 * polls the open forms, records each dialog's text once, and answers it. Dispose stops that thread
 * and waits for it to end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SW_API;

namespace galtaNo.Tests
{
    /// <summary>A connected add-in over a new host, with a copy of the sample files in a folder of its own.</summary>
    internal sealed class TestHost
    {
        public readonly SwAddin Addin = new SwAddin();
        public readonly SolidWorksInstance Host = new SolidWorksInstance();
        /// <summary>
        /// A new GUID per instance keeps each test's copied files apart.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "galtaNo-" + Guid.NewGuid().ToString("N"));

        public TestHost(params string[] open)
        {
            Directory.CreateDirectory(Dir);
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples")))
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            // Connecting comes before opening, so the add-in is attached before any document
            // exists.
            Addin.ConnectToSW(Host, 1);
            foreach (var name in open)
                Host.OpenDocument(Path.Combine(Dir, name));
        }

        /// <summary>
        /// Read again on each access, so after NewPart or an open call it returns the newest active
        /// document.
        /// </summary>
        public ModelDocument Doc => Host.GetActiveDocument();

        public string PathOf(string name) => Path.Combine(Dir, name);

        public void RunCommand(MainItems id) => Host.CommandItems.Single(c => c.Id == (int)id).Callback();
    }

    /// <summary>Answers the message boxes and other modal dialogs that the code under test shows, and keeps their texts.</summary>
    internal sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// Reads a non-public text field from the message box's private form type through
        /// reflection. Its DeclaringType also tells message boxes apart from other forms.
        /// </summary>
        private static readonly FieldInfo TextField = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        private readonly DialogResult answer;
        private readonly Thread thread;
        private readonly List<Form> answered = new List<Form>();
        /// <summary>
        /// Volatile so the watcher loop sees the stop request made on the test's thread.
        /// </summary>
        private volatile bool stop;

        public readonly List<string> Texts = new List<string>();

        public Dialogs(DialogResult answer = DialogResult.Yes)
        {
            this.answer = answer;
            thread = new Thread(Watch) { IsBackground = true };
            thread.Start();
        }

        private void Watch()
        {
            while (!stop)
            {
                // Takes a copy of the list with ToList, because closing forms changes
                // Application.OpenForms while it is being iterated.
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.GetType() == TextField.DeclaringType || f.Modal).ToList())
                {
                    // A form is answered only once. A form with no handle yet is picked up on a
                    // later poll.
                    if (answered.Contains(form) || !form.IsHandleCreated)
                        continue;
                    answered.Add(form);
                    lock (Texts)
                        Texts.Add(form.GetType() == TextField.DeclaringType ? (string)TextField.GetValue(form) : form.Text);
                    // Sets DialogResult on the form's own UI thread, which closes the modal dialog
                    // and returns that answer to the code that showed it.
                    form.BeginInvoke((Action)(() => form.DialogResult = answer));
                }
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            stop = true;
            // After Join no dialog is being recorded, so Texts is complete once the using block
            // ends.
            thread.Join();
        }
    }
}
