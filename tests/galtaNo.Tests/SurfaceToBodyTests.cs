/*
 * Tests the surface-to-body command against sample part files, one fresh TestHost per test. The
 * command is reached two ways: through its command callback, which acts on the current selection,
 * and by building SurfaceToBodyModel directly with a face list. Each run sits inside a Dialogs
 * scope so its message boxes are answered and their texts can be checked. The results are read
 * back as the document's feature list, its bodies and its selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using galtaNo.SurfaceToBody;
using SW_API;
using SystemEx;
using Xunit;

namespace galtaNo.Tests
{
    public class SurfaceToBodyTests
    {
        /// <summary>
        /// Casts the active document to PartDocument, so it throws if that document is not a part.
        /// It returns every body with the given name, possibly none.
        /// </summary>
        private static List<Body> Bodies(TestHost test, string name) => ((PartDocument)test.Doc).Bodies.Where(b => b.Name == name).ToList();

        /// <summary>
        /// Single throws unless exactly one face has this name.
        /// </summary>
        private static Face Face(TestHost test, string name) => test.Doc.Faces.Single(f => f.Name == name);

        [Fact]
        public void FaceWithFreeEdgesBecomesOneBodyOfItsAreaTimesTheThickness()
        {
            var test = new TestHost("Bracket.SLDPRT");
            // Clearing the first edge's neighbour gives Face1 a free edge.
            Face(test, "Face1").Edges[0].Neighbour = null;
            // The command callback reads its faces from the current selection, so the face must be
            // selected before RunCommand.
            test.Doc.SelectionManager.SelectedObjects.Add(Face(test, "Face1"));

            using (var dialogs = new Dialogs())
            {
                test.RunCommand(MainItems.SurfaceToBodyID);
                Assert.Equal(new[] { "Process completed successfully." }, dialogs.Texts);
            }

            // The first seven features are skipped, so only the later ones are compared, in
            // creation order.
            Assert.Equal(new[] { "Plane1", "Plane2", "Plane3", "Plane4", "Surface-Knit1", "Surface-Extend1", "Thicken1", "Split1" },
                test.Doc.Features.Skip(7).Select(f => f.Name));
            // Compared to 12 decimal places.
            Assert.Equal(0.005 * 0.005, Bodies(test, "Thicken1").Single().Volume, 12);
        }

        [Fact]
        public void PlaneThatComesOutTheWrongWayIsMadeAgainFlipped()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var face = Face(test, "Face1");
            // Calling the model directly skips the selection; its faces come from the list.
            using (new Dialogs())
                new SurfaceToBodyModel(test.Doc, 0.01, 0.005, Options.ThickenThicknessType.DoubleSided, new List<Face> { face }).RunSurfaceToBody();

            var planes = test.Doc.Features.OfType<RefPlane>().Skip(3).ToList();
            Assert.Equal(4, planes.Count);
            var plane = planes.Single(p => p.Name == "Plane1");
            // Asserts that the plane normal makes the same angle, to 4 decimals, with Face1's
            // normal as with Face2's reversed normal.
            Assert.Equal(Vector3.Angle(face.Normal, plane.Normal), Vector3.Angle(Face(test, "Face2").Normal.Negate, plane.Normal), 4);
            Assert.Single(Bodies(test, "Thicken1"));
        }

        [Fact]
        public void AnsweringNoAfterAFailureStopsWithThatFaceSelected()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var faces = new List<Face> { Face(test, "Face1"), Face(test, "Face2") };

            // Every dialog is answered No, so the run stops at the first failure.
            using (var dialogs = new Dialogs(DialogResult.No))
            {
                new SurfaceToBodyModel(test.Doc, 0, 0.005, Options.ThickenThicknessType.DoubleSided, faces).RunSurfaceToBody();
                Assert.Equal("An error occured! Continue to next face?", dialogs.Texts[0]);
                Assert.StartsWith("Error message: Extend surface failed", dialogs.Texts[1]);
            }

            // Only the face that failed remains selected. No Thicken1 body exists, and a single
            // SewRefSurface feature is left.
            Assert.Equal(new object[] { faces[0] }, test.Doc.SelectionManager.SelectedObjects);
            Assert.Single(test.Doc.Features, f => f.TypeName == "SewRefSurface");
            Assert.Empty(Bodies(test, "Thicken1"));
        }
    }
}
