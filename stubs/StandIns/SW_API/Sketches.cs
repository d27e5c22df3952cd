// Stand-in for the host's sketches behind SW_API, with the DXF reading and writing that the host's
// import and flat-pattern export do (LINE and ARC entities, millimetres in the file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using SystemEx;

namespace SW_API
{
    public enum SketchSegments
    {
        Line,
        Arc,
        Spline
    }

    public class Sketch
    {
        private const double Tolerance = 1e-7;

        public string Plane { get; set; }
        public List<SketchContour> Contours { get; set; } = new List<SketchContour>();

        public List<SketchContour> GetSketchContours() => Contours;

        private static bool Same(Vector3 a, Vector3 b) =>
            Math.Abs(a.X - b.X) < Tolerance && Math.Abs(a.Y - b.Y) < Tolerance && Math.Abs(a.Z - b.Z) < Tolerance;

        /// <summary>The segments joined end to end into contours.</summary>
        internal static List<List<SketchSegment>> Chain(IEnumerable<SketchSegment> segments)
        {
            var left = segments.ToList();
            var contours = new List<List<SketchSegment>>();
            while (left.Count > 0)
            {
                var contour = new List<SketchSegment> { left[0] };
                var end = left[0].EndGlobalPoint;
                left.RemoveAt(0);
                Predicate<SketchSegment> touchesEnd = s => Same(s.StartGlobalPoint, end) || Same(s.EndGlobalPoint, end);
                for (var next = left.Find(touchesEnd); next != null; next = left.Find(touchesEnd))
                {
                    end = Same(next.StartGlobalPoint, end) ? next.EndGlobalPoint : next.StartGlobalPoint;
                    contour.Add(next);
                    left.Remove(next);
                }
                contours.Add(contour);
            }
            return contours;
        }

        /// <summary>The area that a contour encloses in its XY plane, null when it is not closed.</summary>
        internal static double? Area(List<SketchSegment> contour)
        {
            if (contour.Count == 0)
                return null;
            var first = contour[0];
            bool forward = contour.Count == 1 || Same(first.EndGlobalPoint, contour[1].StartGlobalPoint) || Same(first.EndGlobalPoint, contour[1].EndGlobalPoint);
            var start = forward ? first.StartGlobalPoint : first.EndGlobalPoint;
            var end = start;
            double sum = 0;
            foreach (var segment in contour)
            {
                forward = Same(segment.StartGlobalPoint, end);
                if (!forward && !Same(segment.EndGlobalPoint, end))
                    return null;
                sum += forward ? segment.Green() : -segment.Green();
                end = forward ? segment.EndGlobalPoint : segment.StartGlobalPoint;
            }
            return Same(start, end) ? Math.Abs(sum) : (double?)null;
        }
    }

    public class SketchContour
    {
        public List<SketchSegment> Segments { get; set; } = new List<SketchSegment>();

        public List<SketchSegment> GetSketchSegmetns() => Segments;
    }

    [XmlInclude(typeof(SketchLine))]
    [XmlInclude(typeof(SketchArc))]
    public class SketchSegment
    {
        public SketchSegments Type { get; set; }
        public Vector3 StartGlobalPoint { get; set; }
        public Vector3 EndGlobalPoint { get; set; }

        public SketchLine AsLine() => this as SketchLine;

        public SketchArc AsArc() => this as SketchArc;

        /// <summary>Half the integral of x dy - y dx from start to end: the segment's share of an enclosed area.</summary>
        internal virtual double Green() =>
            (StartGlobalPoint.X * EndGlobalPoint.Y - EndGlobalPoint.X * StartGlobalPoint.Y) / 2;
    }

    public class SketchLine : SketchSegment
    {
        public SketchLine() { Type = SketchSegments.Line; }
    }

    /// <summary>An arc counter-clockwise from its start to its end point about its centre.</summary>
    public class SketchArc : SketchSegment
    {
        public SketchArc() { Type = SketchSegments.Arc; }

        public Vector3 CenterGlobalPoint { get; set; }

        internal double Radius => Math.Sqrt(Math.Pow(StartGlobalPoint.X - CenterGlobalPoint.X, 2) + Math.Pow(StartGlobalPoint.Y - CenterGlobalPoint.Y, 2));

        internal double StartAngle => Math.Atan2(StartGlobalPoint.Y - CenterGlobalPoint.Y, StartGlobalPoint.X - CenterGlobalPoint.X);

        internal double EndAngle
        {
            get
            {
                double end = Math.Atan2(EndGlobalPoint.Y - CenterGlobalPoint.Y, EndGlobalPoint.X - CenterGlobalPoint.X);
                return end <= StartAngle ? end + 2 * Math.PI : end;
            }
        }

        internal override double Green()
        {
            double r = Radius, a0 = StartAngle, a1 = EndAngle, cx = CenterGlobalPoint.X, cy = CenterGlobalPoint.Y;
            return (cx * r * (Math.Sin(a1) - Math.Sin(a0)) - cy * r * (Math.Cos(a1) - Math.Cos(a0)) + r * r * (a1 - a0)) / 2;
        }
    }

    /// <summary>LINE and ARC entities of an ASCII DXF, millimetres in the file, metres in the sketch.</summary>
    internal static class Dxf
    {
        private static string Mm(double metres) => (metres * 1000).ToString("R", CultureInfo.InvariantCulture);

        internal static void Write(string path, IEnumerable<SketchSegment> segments)
        {
            var text = new StringBuilder("0\nSECTION\n2\nENTITIES\n");
            foreach (var segment in segments)
            {
                var arc = segment.AsArc();
                if (arc != null)
                    text.Append($"0\nARC\n8\n0\n10\n{Mm(arc.CenterGlobalPoint.X)}\n20\n{Mm(arc.CenterGlobalPoint.Y)}\n30\n0\n40\n{Mm(arc.Radius)}\n" +
                        $"50\n{(arc.StartAngle * 180 / Math.PI).ToString("R", CultureInfo.InvariantCulture)}\n51\n{(arc.EndAngle * 180 / Math.PI).ToString("R", CultureInfo.InvariantCulture)}\n");
                else
                    text.Append($"0\nLINE\n8\n0\n10\n{Mm(segment.StartGlobalPoint.X)}\n20\n{Mm(segment.StartGlobalPoint.Y)}\n30\n0\n" +
                        $"11\n{Mm(segment.EndGlobalPoint.X)}\n21\n{Mm(segment.EndGlobalPoint.Y)}\n31\n0\n");
            }
            File.WriteAllText(path, text.Append("0\nENDSEC\n0\nEOF\n").ToString());
        }

        /// <summary>A point of the file, in millimetres, in metres.</summary>
        private static Vector3 Point(double xMm, double yMm) => new Vector3(xMm / 1000, yMm / 1000, 0);

        internal static List<SketchSegment> Read(string path)
        {
            var lines = File.ReadAllLines(path).Select(l => l.Trim()).ToArray();
            var segments = new List<SketchSegment>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                if (lines[i] != "0" || (lines[i + 1] != "LINE" && lines[i + 1] != "ARC"))
                    continue;
                var codes = new Dictionary<string, double>();
                for (int j = i + 2; j + 1 < lines.Length && lines[j] != "0"; j += 2)
                    if (double.TryParse(lines[j + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                        codes[lines[j]] = value;
                if (lines[i + 1] == "LINE")
                {
                    segments.Add(new SketchLine { StartGlobalPoint = Point(codes["10"], codes["20"]), EndGlobalPoint = Point(codes["11"], codes["21"]) });
                    continue;
                }
                double x = codes["10"], y = codes["20"], r = codes["40"], a0 = codes["50"] * Math.PI / 180, a1 = codes["51"] * Math.PI / 180;
                segments.Add(new SketchArc
                {
                    CenterGlobalPoint = Point(x, y),
                    StartGlobalPoint = Point(x + r * Math.Cos(a0), y + r * Math.Sin(a0)),
                    EndGlobalPoint = Point(x + r * Math.Cos(a1), y + r * Math.Sin(a1))
                });
            }
            return segments;
        }
    }
}
