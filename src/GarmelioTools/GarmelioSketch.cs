/*
 * Converts a sketch from the SW_API model into a flat form that XmlSerializer can write.
 * FromSwSketch walks each contour, AddContour records each contour's segments by name, and
 * AddSegment stores lines and arcs whose endpoints and centers are registered through AddPoint.
 * Points, segments and contours live in three lists on the same instance. Segments and contours
 * refer to points and segments only by name, so those names are the links that survive
 * serialization. AddPoint reuses an existing point with equal scaled coordinates, so a shared
 * vertex is stored once. Serialize and Deserialize write and read the whole object as XML.
 */
using SW_API;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using SystemEx;

namespace galtaNo.GarmelioTools
{
    /// <summary>
    /// The root element of the serialized document is named Sketch rather than after the class.
    /// </summary>
    [XmlRoot("Sketch")]
    public class GarmelioSketch
    {
        public string Name { get; set; }
        /// <summary>
        /// XmlElement makes each item a repeated SketchSegment element directly under Sketch, with
        /// no wrapping list element; the two lists below are written the same way.
        /// </summary>
        [XmlElement("SketchSegment")]
        public List<GarmelioSketchSegment> SketchSegments { get; set; } = new List<GarmelioSketchSegment>();
        [XmlElement("SketchContour")]
        public List<GarmelioSketchContour> SketchContours { get; set; } = new List<GarmelioSketchContour>();
        [XmlElement("SketchPoint")]
        public List<GarmelioSketchPoint> SketchPoints { get; set; } = new List<GarmelioSketchPoint>();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object when
        /// deserializing.
        /// </summary>
        public GarmelioSketch() { }

        public static GarmelioSketch FromSwSketch(Sketch swSketch)
        {
            GarmelioSketch garmelioSketch = new GarmelioSketch();
            // Contours are added in the order the SW sketch returns them, and an unsupported
            // segment type in any contour aborts the whole conversion with its exception.
            foreach (SketchContour swContour in swSketch.GetSketchContours())
            {
                garmelioSketch.AddContour(swContour);
            }
            return garmelioSketch;
        }

        public void AddContour(SketchContour swContour)
        {
            GarmelioSketchContour garmelioContour = new GarmelioSketchContour();
            List<SketchSegment> swSegments = swContour.GetSketchSegmetns();
            foreach (SketchSegment swSegment in swSegments)
            {
                // Each segment is stored even if another contour already holds the same one; only
                // points are deduplicated, not segments.
                string segmentName = AddSegment(swSegment);
                garmelioContour.SketchSegmentRefs.Add(segmentName);
            }
            // The contour is appended only after all its segments succeed, so a throwing segment
            // leaves the earlier segments in SketchSegments with no contour referring to them.
            SketchContours.Add(garmelioContour);
        }

        public string AddSegment(SketchSegment swSegment)
        {
            switch (swSegment.Type)
            {
                case SW_API.SketchSegments.Line:
                    {
                        SketchLine swLine = swSegment.AsLine();
                        string startPointRef = AddPoint(swLine.StartGlobalPoint);
                        string endPointRef = AddPoint(swLine.EndGlobalPoint);
                        // The name uses the count of all segments, so lines and arcs share one
                        // sequence: a line followed by an arc gives Line-0 and Arc-1.
                        GarmelioSketchLine garmelioLine = new GarmelioSketchLine
                        {
                            Name = string.Format("Line-{0}", SketchSegments.Count),
                            StartPointRef = startPointRef,
                            EndPointRef = endPointRef
                        };
                        SketchSegments.Add(garmelioLine);
                        return garmelioLine.Name;
                    }
                case SW_API.SketchSegments.Arc:
                    {
                        SketchArc swArc = swSegment.AsArc();
                        string startPointRef = AddPoint(swArc.StartGlobalPoint);
                        string endPointRef = AddPoint(swArc.EndGlobalPoint);
                        string centerPointRef = AddPoint(swArc.CenterGlobalPoint);
                        // The endpoints and center also go through AddPoint, so an arc endpoint
                        // equal to a line endpoint resolves to the same point name; invert is
                        // always written as false here.
                        GarmelioSketchArc garmelioArc = new GarmelioSketchArc
                        {
                            Name = string.Format("Arc-{0}", SketchSegments.Count),
                            StartPointRef = startPointRef,
                            EndPointRef = endPointRef,
                            CenterPointRef = centerPointRef,
                            invert = false
                        };
                        SketchSegments.Add(garmelioArc);
                        return garmelioArc.Name;
                    }
                default:
                    throw new NotImplementedException(string.Format("Segment type {0} is not supported yet.", swSegment.Type));
            }
        }

        /// <summary>
        /// Each coordinate is multiplied by factor before comparison, so with the default 1000 a
        /// coordinate of 0.025 is stored as 25, and duplicates are matched on the scaled values
        /// with exact double equality.
        /// </summary>
        public string AddPoint(Vector3 point, int factor = 1000)
        {
            // The name comes from the current count before the duplicate check, and a matched
            // candidate is discarded, so stored names stay consecutive (P0, P1, ...).
            GarmelioSketchPoint garmelioPoint = new GarmelioSketchPoint
            {
                Name = string.Format("P{0}", SketchPoints.Count),
                X = point.X * factor,
                Y = point.Y * factor,
                Z = point.Z * factor
            };
            // Find scans the list linearly using GarmelioSketchPoint.Equals, which compares only
            // X, Y and Z and ignores Name.
            GarmelioSketchPoint savedPoint = SketchPoints.Find(p => p.Equals(garmelioPoint));
            if (savedPoint != null)
            {
                return savedPoint.Name;
            }
            SketchPoints.Add(garmelioPoint);
            return garmelioPoint.Name;
        }

        /// <summary>
        /// overrides is passed to the serializer as extra types; when it is null, only
        /// GarmelioSketch and the types it reaches, including its XmlInclude declarations, are
        /// known.
        /// </summary>
        public void Serialize(string path, Type[] overrides = null)
        {
            try
            {
                // Create an instance of the XmlSerializer class;
                // specify the type of object to be serialized.
                XmlSerializer serializer = overrides == null ? new XmlSerializer(typeof(GarmelioSketch)) : new XmlSerializer(typeof(GarmelioSketch), overrides);

                // FileMode.Create overwrites any existing file at path.
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    serializer.Serialize(fs, this);
                }
            }
            catch (Exception e)
            {
                // Any failure, including in constructing the serializer, is rethrown as a plain
                // Exception that keeps the original as InnerException.
                throw new Exception("Serialize failed!", e);
            }
        }

        public static GarmelioSketch Deserialize(string path, Type[] overrides = null)
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // Create an instance of the XmlSerializer class;
                    // specify the type of object to be deserialized.
                    XmlSerializer serializer = overrides == null ? new XmlSerializer(typeof(GarmelioSketch)) : new XmlSerializer(typeof(GarmelioSketch), overrides);

                    // Use the Deserialize method to restore the object's state.
                    return (GarmelioSketch)serializer.Deserialize(fs);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Deserialize failed!", e);
            }
        }
    }

}
