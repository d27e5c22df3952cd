// Stand-in for the SolidWorks host application behind SW_API: not the host, a small in-memory
// model whose documents are read from and written to XML files, with the add-in's command items.
using System;
using System.Collections.Generic;
using System.IO;
using SolidWorks.Interop.swconst;
using SW_API.Addin;
using SW_API.Data;

namespace SW_API
{
    public class SolidWorksInstance
    {
        private readonly List<ModelDocument> documents = new List<ModelDocument>();
        private readonly Dictionary<swUserPreferenceIntegerValue_e, int> preferences =
            new Dictionary<swUserPreferenceIntegerValue_e, int> { { swUserPreferenceIntegerValue_e.swStepAP, 203 } };
        private ModelDocument activeDocument;

        /// <summary>What the host shows in its log: documents opened, saved, closed and progress.</summary>
        public event Action<string> Log;

        /// <summary>Raised when the open documents, the active one or the command items change.</summary>
        public event Action Changed;

        public List<CommandItem> CommandItems { get; } = new List<CommandItem>();

        public IList<ModelDocument> Documents => documents.AsReadOnly();

        public ModelDocument GetActiveDocument() => activeDocument;

        public ModelDocument OpenDocument(string path)
        {
            var doc = Open(path);
            Activate(doc);
            return doc;
        }

        /// <summary>Activates the open document at the path, or opens it from its file.</summary>
        public ModelDocument ActivateDoc(string path, bool silent, int errors)
        {
            var doc = Find(path) ?? Open(path);
            Activate(doc);
            return doc;
        }

        public void Activate(ModelDocument doc)
        {
            activeDocument = doc;
            Changed?.Invoke();
        }

        /// <summary>A new part with its three planes and one configuration, opened and active.</summary>
        public PartDocument NewPart()
        {
            var part = new PartDocument { ActiveConfigurationName = "Default" };
            part.Configurations.Add(new Configuration { Name = "Default" });
            part.Features.Add(new RefPlane { Name = "Front Plane", Normal = new SystemEx.Vector3(0, 0, 1) });
            part.Features.Add(new RefPlane { Name = "Top Plane", Normal = new SystemEx.Vector3(0, 1, 0) });
            part.Features.Add(new RefPlane { Name = "Right Plane", Normal = new SystemEx.Vector3(1, 0, 0) });
            Add(part, "", "New part");
            Activate(part);
            return part;
        }

        public ImportDxfDwg GetImporFileData(string path) => new ImportDxfDwg { FileName = path };

        public int GetUserPreferenceIntegerValue(swUserPreferenceIntegerValue_e preference) => preferences[preference];

        public void SetUserPreferenceIntegerValue(swUserPreferenceIntegerValue_e preference, int value) => preferences[preference] = value;

        public void AddCommandItem(string name, int id, Action callback)
        {
            CommandItems.Add(new CommandItem { Name = name, Id = id, Callback = callback });
            Changed?.Invoke();
        }

        public void RemoveCommandItem(int id)
        {
            CommandItems.RemoveAll(c => c.Id == id);
            Changed?.Invoke();
        }

        public UserProgressBar GetUserProgressBar() => new UserProgressBar(this);

        internal void Write(string text) => Log?.Invoke(text);

        /// <summary>The open document of that file, or the file opened without activating it.</summary>
        internal ModelDocument Find(string path) =>
            documents.Find(d => d.PathName != "" && Path.GetFullPath(d.PathName) == Path.GetFullPath(path));

        internal ModelDocument Open(string path)
        {
            var doc = ModelDocument.Load(path);
            Add(doc, path, "Opened " + path);
            return doc;
        }

        private void Add(ModelDocument doc, string path, string message)
        {
            doc.Attach(this, path);
            documents.Add(doc);
            Write(message);
            Changed?.Invoke();
        }

        internal void Close(ModelDocument doc)
        {
            documents.Remove(doc);
            if (activeDocument == doc)
                activeDocument = documents.Count > 0 ? documents[documents.Count - 1] : null;
            Write("Closed " + (doc.PathName == "" ? "new part" : doc.PathName));
            Changed?.Invoke();
        }
    }

    public class CommandItem
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public Action Callback { get; set; }
    }

    public enum ImportDxfDwgImportMethod
    {
        UseProfileOnOriginalPlane
    }
}

namespace SW_API.Data
{
    public class ImportDxfDwg
    {
        public string FileName { get; set; }
        public ImportDxfDwgImportMethod ImportMethod { get; set; }
    }
}

namespace SW_API.Addin
{
    /// <summary>The host's progress bar: each step shows in the host's log.</summary>
    public class UserProgressBar
    {
        private readonly SolidWorksInstance host;
        private int upper;

        internal UserProgressBar(SolidWorksInstance host) { this.host = host; }

        public void Start(int lower, int upper, string title)
        {
            this.upper = upper;
            host.Write($"Progress: {title} {lower}/{upper}");
        }

        public void UpdateProgress(int position) => host.Write($"Progress: {position}/{upper}");

        public void End() => host.Write("Progress: done");
    }
}

namespace SW_API.Exceptions
{
    /// <summary>Thrown where a host call fails, e.g. for an unknown configuration.</summary>
    public class SwApiException : Exception
    {
        public SwApiException(string message) : base(message) { }
    }
}
