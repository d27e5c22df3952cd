/*
 * Runs the DXF-to-part command through DxfToBodyModel, with its form filled in code. Each DXF in
 * the chosen folder is read and its outline extruded by the thickness on the chosen plane. The
 * result is saved as a part, and a file without a closed outline is reported for review.
 */
using System.IO;
using System.Linq;
using galtaNo.DxfToBody;
using SW_API;
using Xunit;

namespace galtaNo.Tests
{
    public class DxfToBodyTests
    {
        /// <summary>
        /// Builds a LINE entity in millimetres with only the X and Y codes and no Z codes.
        /// </summary>
        private static string Line(double x1, double y1, double x2, double y2) => $"0\nLINE\n8\n0\n10\n{x1}\n20\n{y1}\n11\n{x2}\n21\n{y2}\n";

        private static DxfToBodyForm Form(TestHost test, string path)
        {
            var form = new DxfToBodyForm(test.Addin);
            form.inputDxfPathTb.Text = path;
            form.thicknessNumTb.Value = 5;
            form.sketchPlaneTb.SelectedItem = "Top Plane";
            return form;
        }

        [Fact]
        public void FolderOfDxfsGivesAPartForTheClosedProfileAndLeavesTheOpenOneForReview()
        {
            var test = new TestHost();
            var dir = Directory.CreateDirectory(test.PathOf("dxf")).FullName;
            // A slot: three sides of a 100 x 50 mm rectangle closed by a half circle of radius 25 mm.
            File.WriteAllText(Path.Combine(dir, "slot.dxf"), "0\nSECTION\n2\nENTITIES\n" + Line(0, 0, 100, 0) + Line(100, 50, 0, 50) + Line(0, 50, 0, 0) +
                "0\nARC\n8\n0\n10\n100\n20\n25\n40\n25\n50\n-90\n51\n90\n0\nENDSEC\n0\nEOF\n");
            // open.dxf has only two sides of the rectangle, so its ends never meet.
            File.WriteAllText(Path.Combine(dir, "open.dxf"), "0\nSECTION\n2\nENTITIES\n" + Line(0, 0, 100, 0) + Line(100, 0, 100, 50) + "0\nENDSEC\n0\nEOF\n");
            var form = Form(test, dir);

            using (var dialogs = new Dialogs())
            {
                new DxfToBodyModel(test.Addin, form).RunExtrudeDxf();
                Assert.Equal(new[] { "Process completed with errors. Review log and opened parts." }, dialogs.Texts);
            }

            Assert.Contains("Unable to determine extrude region. File open.dxf needs review.", form.progressTb.Text);
            // Only one document stays open and it has no path, so the slot part is reached only by
            // opening the saved slot.SLDPRT.
            Assert.Equal("", test.Host.Documents.Single().PathName);
            var part = (PartDocument)test.Host.OpenDocument(Path.Combine(dir, "slot.SLDPRT"));
            Assert.Equal("Top Plane", part.Features.Single(f => f.TypeName == "ProfileFeature").Sketch.Plane);
            Assert.Equal("Boss-Extrude1", part.Features.Last().Name);
            // Worked value: (5000 + 981.75) mm² times 5 mm is about 29909 mm³. The factor 1e-9
            // turns cubic millimetres into cubic metres.
            Assert.Equal((100 * 50 + System.Math.PI * 25 * 25 / 2) * 5 * 1e-9, part.Bodies.Single().Volume, 12);
        }

        [Fact]
        public void EmptyPathIsInvalid()
        {
            var test = new TestHost();
            var form = Form(test, "");
            new DxfToBodyModel(test.Addin, form).RunExtrudeDxf();
            Assert.Contains("ERROR: Invalid DXF path!", form.progressTb.Text);
            // The bad path is caught before any document is created.
            Assert.Empty(test.Host.Documents);
        }
    }
}
