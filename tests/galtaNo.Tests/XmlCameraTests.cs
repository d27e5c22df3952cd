/*
 * Tests exporting cameras to an XML file and importing them back, including the prompt shown when
 * a camera name already exists. Export ticks the first camera in the form's list and writes the
 * file. FromXmlToDoc then reads that file into whichever document is active.
 */
using System.Windows.Forms;
using galtaNo.XmlCamera;
using Xunit;

namespace galtaNo.Tests
{
    public class XmlCameraTests
    {
        private static XmlCameraModel Export(TestHost test, string file)
        {
            var form = new XmlCameraForm(test.Addin);
            // Only checked cameras are exported, so the first one is ticked.
            form.cameraNamesClb.SetItemChecked(0, true);
            var model = new XmlCameraModel(test.Addin, form);
            model.FromDocToXml(file);
            return model;
        }

        [Fact]
        public void CameraExportedFromOneDocumentIsInsertedIntoAnother()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var source = test.Doc.GetCameraByName("Camera1");
            var model = Export(test, test.PathOf("cameras.xml"));

            // NewPart makes the new part the active document, so the import goes into it and not
            // into Bracket.
            var part = test.Host.NewPart();
            model.FromXmlToDoc(test.PathOf("cameras.xml"));

            var camera = part.GetCameraByName("Camera1");
            Assert.Equal(new[] { "Camera1" }, part.GetCameraNames());
            Assert.Equal(source.FieldOfView, camera.FieldOfView);
            Assert.Equal(source.Perspective, camera.Perspective);
            // Position, target and up vector are compared exactly, five values in a single array.
            Assert.Equal(new[] { 0.2, 0.2, 0.2, 0, 1 }, new[] { camera.Position.X, camera.Position.Y, camera.Position.Z, camera.Target.X, camera.Up.Y });
        }

        [Fact]
        public void AnsweringNoKeepsTheExistingCamera()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var model = Export(test, test.PathOf("cameras.xml"));
            var camera = test.Doc.GetCameraByName("Camera1");
            // Changed after the export, so any overwrite would show up as a different field of
            // view.
            camera.FieldOfView = 1.1;

            using (var dialogs = new Dialogs(DialogResult.No))
            {
                model.FromXmlToDoc(test.PathOf("cameras.xml"));
                Assert.Equal(new[] { "Camera1 camera already exists. Overwrite properties?" }, dialogs.Texts);
            }
            Assert.Equal(1.1, camera.FieldOfView);
            // Answering No leaves one camera and does not add a copy.
            Assert.Single(test.Doc.Cameras);
        }
    }
}
