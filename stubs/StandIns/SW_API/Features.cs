// Stand-in for the host's feature tree, bodies, faces, edges and selection behind SW_API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SW_API.Documents;
using SW_API.Documents.FeatureData;
using SystemEx;

namespace SW_API
{
    [XmlInclude(typeof(RefPlane))]
    public class Feature
    {
        internal ModelDocument Doc;

        public string Name { get; set; }
        /// <summary>"CutListFolder", "SheetMetal", "FlatPattern", "ProfileFeature", "Extrusion", ...</summary>
        public string TypeName { get; set; }
        /// <summary>Sheet-metal, extrusion and thicken thickness.</summary>
        public double Thickness { get; set; }
        /// <summary>The extension of an extended or thickened surface.</summary>
        public double Distance { get; set; }
        /// <summary>The bodies of a cut-list folder, by name.</summary>
        public List<string> Bodies { get; set; }
        /// <summary>A sketch, a flat pattern's outline or an extrusion's profile.</summary>
        public Sketch Sketch { get; set; }
        /// <summary>The face of a surface feature.</summary>
        public Face Face { get; set; }

        public Feature GetNext()
        {
            int i = Doc.Features.IndexOf(this) + 1;
            return i < Doc.Features.Count ? Doc.Features[i] : null;
        }

        public BodyFolder GetBodyFolderSpecificFeature() => new BodyFolder(this);

        public SheetMetalFeatureData GetSheetMetalFeatureData() =>
            TypeName == "SheetMetal" ? new SheetMetalFeatureData { Thickness = Thickness } : null;

        public Face GetFirstFace() => Face;
    }

    public class RefPlane : Feature
    {
        public RefPlane() { TypeName = "RefPlane"; }

        public Vector3 Normal { get; set; }
        /// <summary>The length of the edge the plane goes through.</summary>
        public double EdgeLength { get; set; }

        public bool Select(bool append) => AsEntity().Select(append, null);

        public Entity AsEntity() => new Entity(this, Doc);
    }

    public class Body
    {
        internal ModelDocument Doc;

        public string Name { get; set; }
        public double Volume { get; set; }
        /// <summary>Its features, by name.</summary>
        public List<string> Features { get; set; } = new List<string>();
        public List<Material> Materials { get; set; } = new List<Material>();

        public string[] GetMaterialProperty(string config) => Material.Get(Materials, config);

        public bool SetMaterialProperty(string config, string database, string name) => Material.Set(Doc, Materials, config, database, name);

        public List<Feature> GetFeatures() => Doc.Features.Where(f => Features.Contains(f.Name)).ToList();

        public MassProperties GetMassProperties() => new MassProperties { Volume = Volume };
    }

    public class MassProperties
    {
        public double Volume { get; set; }
    }

    public class Face
    {
        internal ModelDocument Doc;

        public string Name { get; set; }
        public Vector3 Normal { get; set; }
        /// <summary>Square metres.</summary>
        public double Area { get; set; }
        public List<Edge> Edges { get; set; } = new List<Edge>();

        internal void Attach(ModelDocument doc)
        {
            Doc = doc;
            Edges.ForEach(e => e.Face = this);
        }

        public List<Edge> GetEdges() => Edges;

        public Entity AsEntity() => new Entity(this, Doc);

        public override string ToString() => Name;
    }

    public class Edge
    {
        internal Face Face;

        public Vector3 Start { get; set; }
        public Vector3 End { get; set; }
        /// <summary>The other face at this edge, by name; none for a free edge.</summary>
        public string Neighbour { get; set; }

        internal double Length => Math.Sqrt(Math.Pow(End.X - Start.X, 2) + Math.Pow(End.Y - Start.Y, 2) + Math.Pow(End.Z - Start.Z, 2));

        /// <summary>This edge's face and the face beside it, null for a free edge.</summary>
        public Face[] GetTwoAdjecentFaces() => new[] { Face, Face.Doc.Faces.Find(f => Neighbour != null && f.Name == Neighbour) };
    }

    public class Entity
    {
        private readonly ModelDocument doc;

        internal Entity(object target, ModelDocument doc)
        {
            Target = target;
            this.doc = doc;
        }

        internal object Target { get; }

        public bool Select(bool append, SelectData data)
        {
            if (!append)
                doc.SelectionManager.SelectedObjects.Clear();
            doc.SelectionManager.SelectedObjects.Add(Target);
            return true;
        }
    }

    public class SelectData { }

    /// <summary>The selected faces, sketches and planes: what the host's selection list picks.</summary>
    public class SelectionManager
    {
        public List<object> SelectedObjects { get; } = new List<object>();

        public SelectData CreateSelectData() => new SelectData();
    }

    public class Vertex { }

    public static class Options
    {
        public enum ThickenThicknessType
        {
            DoubleSided
        }

        public class SewRefSurfaceOptions { }

        public class ExtendSurfaceOptions
        {
            public double Distance { get; set; }
        }

        public class FeatureBossThickenOptions
        {
            public double Thickness { get; set; }
            public ThickenThicknessType Direction { get; set; }
            public bool Merge { get; set; }
        }

        public class PostSplitBodyOptions
        {
            public Body[] BodiesToMark { get; set; }
            public Vertex[] Origins { get; set; }
            public string[] SavePaths { get; set; }
            public bool ConsumeCut { get; set; }
        }
    }
}

namespace SW_API.Documents
{
    /// <summary>The bodies of a cut-list folder feature.</summary>
    public class BodyFolder
    {
        private readonly Feature feature;

        internal BodyFolder(Feature feature) { this.feature = feature; }

        public List<Body> GetBodies() =>
            ((PartDocument)feature.Doc).Bodies.Where(b => feature.Bodies?.Contains(b.Name) == true).ToList();
    }
}

namespace SW_API.Documents.FeatureData
{
    public class SheetMetalFeatureData
    {
        public double Thickness { get; set; }
    }
}
