/*
 * Lists a contour's segments by name, in order, as repeated SketchSegmentRef elements.
 */
using System;
using System.Collections.Generic;

namespace galtaNo.GarmelioTools
{
    [Serializable]
    public class GarmelioSketchContour
    {
        [System.Xml.Serialization.XmlElement("SketchSegmentRef")]
        public List<string> SketchSegmentRefs { get; set; } = new List<string>();
    }
}
