/*
 * Defines the serializable segment types: a named base with line and arc subclasses, whose
 * reference properties hold point names from the owning sketch's point list.
 */
using System;

namespace galtaNo.GarmelioTools
{
    /// <summary>
    /// XmlInclude lets a list typed as GarmelioSketchSegment write and read Line and Arc instances,
    /// tagged with xsi:type.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(GarmelioSketchLine))]
    [System.Xml.Serialization.XmlInclude(typeof(GarmelioSketchArc))]
    public class GarmelioSketchSegment
    {
        public string Name { get; set; }
    }
    [Serializable]
    public class GarmelioSketchLine : GarmelioSketchSegment
    {
        public string StartPointRef { get; set; }
        public string EndPointRef { get; set; }
    }

    [Serializable]
    public class GarmelioSketchArc : GarmelioSketchSegment
    {
        public string StartPointRef { get; set; }
        public string EndPointRef { get; set; }
        public string CenterPointRef { get; set; }
        public bool invert { get; set; }
    }
}
