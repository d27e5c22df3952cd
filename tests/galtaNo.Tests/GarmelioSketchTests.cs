/*
 * Tests GarmelioSketch, which turns a host sketch into shared points, segments named by type and
 * index, and contours that list segment names. It also writes the result to XML and reads it back.
 * The sample is the fixture part's profile sketch: one closed contour of four lines and an arc.
 */
using System;
using System.IO;
using System.Linq;
using galtaNo.GarmelioTools;
using SW_API;
using Xunit;

namespace galtaNo.Tests
{
    public class GarmelioSketchTests
    {
        private static Sketch SampleSketch(TestHost test) => test.Doc.Features.Single(f => f.TypeName == "ProfileFeature").Sketch;

        [Fact]
        public void SketchBecomesSharedPointsNamedSegmentsAndContours()
        {
            var sketch = GarmelioSketch.FromSwSketch(SampleSketch(new TestHost("Bracket.SLDPRT")));

            Assert.Equal(new[] { "Line-0", "Line-1", "Arc-2", "Line-3", "Line-4" }, sketch.SketchContours.Single().SketchSegmentRefs);
            // Joined segments share points, so one closed contour of five segments needs five
            // vertices plus the arc centre, six in all.
            Assert.Equal(6, sketch.SketchPoints.Count);
            Assert.Equal(new[] { 100.0, 50.0 }, new[] { sketch.SketchPoints[2].X, sketch.SketchPoints[2].Y });
            var arc = (GarmelioSketchArc)sketch.SketchSegments[2];
            Assert.Equal(new[] { "P2", "P3", "P4" }, new[] { arc.StartPointRef, arc.EndPointRef, arc.CenterPointRef });
            Assert.Equal(75.0, sketch.SketchPoints[4].X, 9);
            var closing = (GarmelioSketchLine)sketch.SketchSegments[4];
            // The closing line ends at P0, the first point, rather than at a new one.
            Assert.Equal(new[] { "P5", "P0" }, new[] { closing.StartPointRef, closing.EndPointRef });
        }

        [Fact]
        public void SerializedSketchReadsBackWithItsLinesAndArcs()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var path = test.PathOf("sketch.xml");
            GarmelioSketch.FromSwSketch(SampleSketch(test)).Serialize(path);

            // File.OpenRead shares the file for reading only, so Deserialize must not ask for
            // write access.
            GarmelioSketch read;
            // Another reader holds the file open and shares it for reading only.
            using (File.OpenRead(path))
                read = GarmelioSketch.Deserialize(path);

            // The derived line and arc types survive serialization, not just the base segment
            // type.
            Assert.Equal(new[] { typeof(GarmelioSketchLine), typeof(GarmelioSketchLine), typeof(GarmelioSketchArc), typeof(GarmelioSketchLine), typeof(GarmelioSketchLine) },
                read.SketchSegments.Select(s => s.GetType()));
            Assert.Equal("P4", ((GarmelioSketchArc)read.SketchSegments[2]).CenterPointRef);
            Assert.Equal(6, read.SketchPoints.Count);
            Assert.Equal(5, read.SketchContours.Single().SketchSegmentRefs.Count);
        }

        [Fact]
        public void SegmentThatIsNeitherLineNorArcIsRefused()
        {
            var contour = new SketchContour();
            contour.Segments.Add(new SketchSegment { Type = SketchSegments.Spline });

            // A spline segment has no conversion, so AddContour throws.
            Assert.Throws<NotImplementedException>(() => new GarmelioSketch().AddContour(contour));
        }

        [Fact]
        public void CommandWithoutASelectedSketchSaysSo()
        {
            var test = new TestHost("Bracket.SLDPRT");
            using (var dialogs = new Dialogs())
            {
                test.RunCommand(MainItems.SketchToGarmelioID);
                Assert.Equal(new[] { "Please select a sketch." }, dialogs.Texts);
            }
            // With no sketch selected, nothing is written to the test folder.
            Assert.Empty(Directory.GetFiles(test.Dir, "*.xml"));
        }
    }
}
