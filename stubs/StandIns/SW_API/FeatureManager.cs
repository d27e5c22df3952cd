// Stand-in for the host's feature manager behind SW_API: each call adds its feature (and body) to
// the in-memory document, with volumes worked out from the sketch or face sizes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SW_API.Data;
using SW_API.Exceptions;
using SystemEx;

namespace SW_API
{
    public class FeatureManager
    {
        private readonly ModelDocument doc;
        private List<Body> splitPieces = new List<Body>();

        internal FeatureManager(ModelDocument doc) { this.doc = doc; }

        private PartDocument Part => (PartDocument)doc;

        private T Add<T>(T feature) where T : Feature
        {
            feature.Doc = doc;
            doc.Features.Add(feature);
            return feature;
        }

        /// <summary>A sketch on the plane from the file's LINE and ARC entities, millimetres to metres.</summary>
        public Sketch InsertSketchFromDwgOrDxfFile(string path, RefPlane plane, ImportDxfDwg data)
        {
            var sketch = new Sketch { Plane = plane.Name };
            sketch.Contours = Sketch.Chain(Dxf.Read(path)).Select(c => new SketchContour { Segments = c }).ToList();
            Add(new Feature { Name = doc.NextName("Sketch"), TypeName = "ProfileFeature", Sketch = sketch });
            return sketch;
        }

        /// <summary>An extrusion and its body (the region's area times the depth); null without a closed region.</summary>
        public Feature CreateBlindExtrusion(Sketch sketch, double depth, bool flip)
        {
            var areas = sketch.Contours.Select(c => Sketch.Area(c.Segments)).Where(a => a.HasValue)
                .Select(a => a.Value).OrderByDescending(a => a).ToList();
            if (areas.Count == 0)
                return null;
            var feature = Add(new Feature { Name = doc.NextName("Boss-Extrude"), TypeName = "Extrusion", Thickness = depth, Sketch = sketch });
            Part.AddBody(new Body { Name = feature.Name, Volume = (areas[0] - areas.Skip(1).Sum()) * depth, Features = { feature.Name } });
            return feature;
        }

        /// <summary>Writes a part file for each body, with its features, and an assembly of them.</summary>
        public void CreateSaveBodyFeature(List<Body> bodies, List<string> paths, string assemblyPath)
        {
            var assembly = new AssemblyDocument { ActiveConfigurationName = "Default" };
            assembly.Configurations.Add(new Configuration { Name = "Default" });
            for (int i = 0; i < bodies.Count; i++)
            {
                var part = new PartDocument { ActiveConfigurationName = "Default" };
                part.Configurations.Add(new Configuration { Name = "Default" });
                part.Features = doc.Features.Where(f => bodies[i].Features.Contains(f.Name)).ToList();
                part.Bodies.Add(bodies[i]);
                part.SaveAs(paths[i], 0);
                assembly.Components.Add(new Component { Name = $"{Path.GetFileNameWithoutExtension(paths[i])}-1", FileName = paths[i], ReferencedConfiguration = "Default" });
            }
            assembly.SaveAs(assemblyPath, 0);
        }

        /// <summary>A plane through the edge, its normal the face normal turned about the edge by the angle.</summary>
        public RefPlane InsertRefPlane(Face face, Edge edge, double angle, bool flip)
        {
            double length = edge.Length, a = flip ? -angle : angle;
            var k = new Vector3((edge.End.X - edge.Start.X) / length, (edge.End.Y - edge.Start.Y) / length, (edge.End.Z - edge.Start.Z) / length);
            var v = face.Normal;
            double c = Math.Cos(a), s = Math.Sin(a), d = (k.X * v.X + k.Y * v.Y + k.Z * v.Z) * (1 - c);
            var normal = new Vector3(v.X * c + (k.Y * v.Z - k.Z * v.Y) * s + k.X * d,
                v.Y * c + (k.Z * v.X - k.X * v.Z) * s + k.Y * d,
                v.Z * c + (k.X * v.Y - k.Y * v.X) * s + k.Z * d);
            return Add(new RefPlane { Name = doc.NextName("Plane"), Normal = normal, EdgeLength = length });
        }

        public Feature InsertSewRefSurface(Face face, Options.SewRefSurfaceOptions options) =>
            Add(new Feature { Name = doc.NextName("Surface-Knit"), TypeName = "SewRefSurface", Face = face });

        public Feature InsertExtendSurface(Face face, Options.ExtendSurfaceOptions options)
        {
            if (options.Distance <= 0)
                throw new SwApiException("Extend surface failed: the distance must be positive.");
            return Add(new Feature { Name = doc.NextName("Surface-Extend"), TypeName = "ExtendRefSurface", Face = face, Distance = options.Distance });
        }

        /// <summary>A body named after the feature: the extended face's area times the thickness.</summary>
        public Feature FeatureBossThicken(Feature surface, Options.FeatureBossThickenOptions options)
        {
            var face = surface.Face;
            var feature = Add(new Feature { Name = doc.NextName("Thicken"), TypeName = "Thicken", Face = face, Distance = surface.Distance, Thickness = options.Thickness });
            double area = face.Area + face.Edges.Sum(e => e.Length) * surface.Distance;
            Part.AddBody(new Body { Name = feature.Name, Volume = area * options.Thickness, Features = { feature.Name } });
            return feature;
        }

        /// <summary>The last thickened body cut by the planes: the face's own piece and a strip beyond each plane's edge.</summary>
        public List<Body> PreSplitBody(IEnumerable<Entity> planes)
        {
            var thicken = doc.Features.Last(f => f.TypeName == "Thicken");
            splitPieces = new List<Body> { new Body { Name = thicken.Name, Volume = thicken.Face.Area * thicken.Thickness } };
            splitPieces.AddRange(planes.Select(p => new Body { Name = thicken.Name, Volume = ((RefPlane)p.Target).EdgeLength * thicken.Distance * thicken.Thickness }));
            splitPieces.ForEach(b => { b.Doc = doc; b.Features.Add(thicken.Name); });
            return splitPieces;
        }

        /// <summary>The pieces take the place of the split body; with ConsumeCut the marked ones go.</summary>
        public Feature PostSplitBody(Options.PostSplitBodyOptions options)
        {
            var split = splitPieces[0].Name;
            Part.Bodies.RemoveAll(b => b.Name == split && !splitPieces.Contains(b));
            foreach (var piece in splitPieces.Where(b => !(options.ConsumeCut && options.BodiesToMark.Contains(b))))
                Part.AddBody(piece);
            return Add(new Feature { Name = doc.NextName("Split"), TypeName = "Split" });
        }
    }
}
