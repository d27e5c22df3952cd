// Stand-in for the host's documents behind SW_API: a part or an assembly is the XML of these
// classes, whatever the file's extension. Lengths are metres, as in the host.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SW_API.Exceptions;

namespace SW_API
{
    [XmlInclude(typeof(PartDocument))]
    [XmlInclude(typeof(AssemblyDocument))]
    public abstract class ModelDocument
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ModelDocument));
        internal SolidWorksInstance Host;

        public string ActiveConfigurationName { get; set; }
        public List<Configuration> Configurations { get; set; } = new List<Configuration>();
        /// <summary>The document's own custom properties (configuration "").</summary>
        public List<CustomProperty> Properties { get; set; } = new List<CustomProperty>();
        public List<Feature> Features { get; set; } = new List<Feature>();
        public List<Face> Faces { get; set; } = new List<Face>();
        public List<Camera> Cameras { get; set; } = new List<Camera>();

        [XmlIgnore] public string PathName { get; private set; } = "";
        public string FileName => Path.GetFileName(PathName);
        public string PartName => Path.GetFileNameWithoutExtension(PathName);
        public bool IsPart => this is PartDocument;
        public bool IsAssembly => this is AssemblyDocument;
        [XmlIgnore] public FeatureManager FeatureManager { get; private set; }
        [XmlIgnore] public SelectionManager SelectionManager { get; } = new SelectionManager();

        internal static ModelDocument Load(string path)
        {
            using (var stream = File.OpenRead(path))
                return (ModelDocument)Serializer.Deserialize(stream);
        }

        /// <summary>Joins the loaded objects to this document and the host.</summary>
        internal virtual void Attach(SolidWorksInstance host, string path)
        {
            Host = host;
            PathName = path;
            FeatureManager = new FeatureManager(this);
            Features.ForEach(f => f.Doc = this);
            Faces.ForEach(f => f.Attach(this));
        }

        public string[] GetConfigurationNames() => Configurations.Select(c => c.Name).ToArray();

        public Configuration GetActiveConfiguration() => Configuration(ActiveConfigurationName);

        public void ShowConfiguration(string name) => ActiveConfigurationName = Configuration(name).Name;

        internal Configuration Configuration(string name) =>
            Configurations.Find(c => c.Name == name) ?? throw new SwApiException($"Unknown configuration {name}");

        /// <summary>The properties of a configuration, or of the document itself for "".</summary>
        public CustomPropertyManager GetCustomPropertyManager(string config) =>
            new CustomPropertyManager(config == "" ? Properties : Configuration(config).Properties);

        public Feature FirstFeature() => Features.FirstOrDefault();

        /// <summary>Deletes the selected features; false when none is selected.</summary>
        public bool DeleteSelection(bool confirm)
        {
            var selected = Features.Where(SelectionManager.SelectedObjects.Contains).ToList();
            selected.ForEach(f => Features.Remove(f));
            SelectionManager.SelectedObjects.Clear();
            return selected.Count > 0;
        }

        /// <summary>A length in metres in the document's unit, millimetres, e.g. 0.002 gives "2mm".</summary>
        public string GetUserLengthUnit(double metres) =>
            (metres * 1000).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + "mm";

        public string[] GetCameraNames() => Cameras.Select(c => c.Name).ToArray();

        public Camera GetCameraByName(string name) => Cameras.Find(c => c.Name == name);

        public Camera InsertCamera()
        {
            var camera = new Camera { Name = NextName("Camera") };
            Cameras.Add(camera);
            return camera;
        }

        /// <summary>Writes the document's XML to the path; a new document takes the path as its own.</summary>
        public void SaveAs(string path, int options)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var stream = File.Create(path))
                Serializer.Serialize(stream, this);
            if (PathName == "")
                PathName = path;
            Host?.Write("Saved " + path);
        }

        public void Save() => SaveAs(PathName, 0);

        public void Close() => Host.Close(this);

        internal string NextName(string prefix)
        {
            var names = Features.Select(f => f.Name).Concat(Cameras.Select(c => c.Name)).ToList();
            int i = 1;
            while (names.Contains(prefix + i))
                i++;
            return prefix + i;
        }
    }

    public class PartDocument : ModelDocument
    {
        /// <summary>The part's material, one entry per configuration.</summary>
        public List<Material> Materials { get; set; } = new List<Material>();
        public List<Body> Bodies { get; set; } = new List<Body>();

        public RefPlane FrontPlane => Plane("Front Plane");
        public RefPlane TopPlane => Plane("Top Plane");
        public RefPlane RightPlane => Plane("Right Plane");

        private RefPlane Plane(string name) => Features.OfType<RefPlane>().FirstOrDefault(p => p.Name == name);

        internal override void Attach(SolidWorksInstance host, string path)
        {
            base.Attach(host, path);
            Bodies.ForEach(b => b.Doc = this);
        }

        /// <summary>{ material name, database }, both "" when none is set.</summary>
        public string[] GetMaterialProperty(string config) => Material.Get(Materials, config);

        public bool SetMaterialProperty(string config, string database, string name) => Material.Set(this, Materials, config, database, name);

        public List<Body> GetAllVisibleBodies() => Bodies.ToList();

        internal void AddBody(Body body)
        {
            body.Doc = this;
            Bodies.Add(body);
        }

        /// <summary>
        /// Writes the flat outline of each body that has a FlatPattern feature as a DXF (millimetres):
        /// to the path for one, to "&lt;flat pattern name&gt; - &lt;file name&gt;" beside it for several or
        /// for a multibody part. False when there is none.
        /// </summary>
        public bool ExportSheetMetalToDxf(string path, string config, bool exportLibraryFeatures, int options, ref bool multibody)
        {
            Configuration(config);
            var flats = Bodies.Select(b => b.GetFeatures().Find(f => f.TypeName == "FlatPattern")).Where(f => f?.Sketch != null).ToList();
            multibody = Bodies.Count > 1;
            foreach (var flat in flats)
            {
                var target = multibody || flats.Count > 1
                    ? Path.Combine(Path.GetDirectoryName(path), $"{flat.Name} - {Path.GetFileName(path)}")
                    : path;
                Dxf.Write(target, flat.Sketch.Contours.SelectMany(c => c.Segments));
            }
            return flats.Count > 0;
        }
    }

    public class AssemblyDocument : ModelDocument
    {
        /// <summary>
        /// Components here are a flat list with no suppressed state, so GetComponentList and
        /// GetUniqueComponents ignore their ignoreSuppressed and topLevelOnly flags. SolidWorks
        /// assemblies, unlike this stub, can hold suppressed components and nested subassemblies.
        /// </summary>
        public List<Component> Components { get; set; } = new List<Component>();

        internal override void Attach(SolidWorksInstance host, string path)
        {
            base.Attach(host, path);
            Components.ForEach(c => c.Assembly = this);
        }

        /// <summary>Every instance.</summary>
        public List<Component> GetComponentList(bool ignoreSuppressed, bool topLevelOnly) => Components.ToList();

        /// <summary>Each referenced file and configuration once.</summary>
        public List<Component> GetUniqueComponents(bool ignoreSuppressed, bool topLevelOnly) =>
            Components.GroupBy(c => c.FileName + "|" + c.ReferencedConfiguration).Select(g => g.First()).ToList();
    }

    public class Configuration
    {
        public string Name { get; set; }
        public List<CustomProperty> Properties { get; set; } = new List<CustomProperty>();
    }

    public class CustomProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class CustomPropertyManager
    {
        private readonly List<CustomProperty> properties;

        internal CustomPropertyManager(List<CustomProperty> properties) { this.properties = properties; }

        public string[] GetNames() => properties.Select(p => p.Name).ToArray();

        public string GetValue(string name) => properties.Find(p => p.Name == name)?.Value ?? "";

        public void AddOrUpdate(string name, string value)
        {
            var property = properties.Find(p => p.Name == name);
            if (property == null)
                properties.Add(new CustomProperty { Name = name, Value = value });
            else
                property.Value = value;
        }
    }

    /// <summary>A material of a part or a body in one configuration.</summary>
    public class Material
    {
        public string Configuration { get; set; }
        public string Name { get; set; }
        public string Database { get; set; }

        internal static string[] Get(List<Material> materials, string config)
        {
            var material = materials.Find(m => m.Configuration == config);
            return new[] { material?.Name ?? "", material?.Database ?? "" };
        }

        /// <summary>False for an unknown configuration, or a material named without its database.</summary>
        internal static bool Set(ModelDocument doc, List<Material> materials, string config, string database, string name)
        {
            if (!doc.GetConfigurationNames().Contains(config) || (name != "" && database == ""))
                return false;
            materials.RemoveAll(m => m.Configuration == config);
            materials.Add(new Material { Configuration = config, Name = name, Database = database });
            return true;
        }
    }

    public class Component
    {
        internal AssemblyDocument Assembly;

        public string Name { get; set; }
        /// <summary>The referenced file, relative to the assembly's folder.</summary>
        public string FileName { get; set; }
        public string ReferencedConfiguration { get; set; }

        /// <summary>The referenced document, opened; null when it can't be.</summary>
        public ModelDocument ModelDocument
        {
            get
            {
                var path = Path.Combine(Path.GetDirectoryName(Assembly.PathName), FileName);
                try
                {
                    return Assembly.Host.Find(path) ?? Assembly.Host.Open(path);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
        }
    }

    public class Camera
    {
        public string Name { get; set; }
        public SystemEx.Vector3 Position { get; set; } = new SystemEx.Vector3(0, 0, 1);
        public SystemEx.Vector3 Target { get; set; } = new SystemEx.Vector3();
        public SystemEx.Vector3 Up { get; set; } = new SystemEx.Vector3(0, 1, 0);
        public bool Perspective { get; set; } = true;
        /// <summary>Radians.</summary>
        public double FieldOfView { get; set; } = 0.5;
    }
}
