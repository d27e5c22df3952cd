/*
 * Registers the add-in's seven tools with the host when it connects and removes them when it
 * disconnects. CommandIds, names and callbacks are parallel arrays matched by index: the i-th id
 * gets the i-th menu name and callback. A new tool therefore needs an entry at the same position
 * in all three. Most callbacks open a tool window that is handed this add-in and reaches the host
 * through SWInstance, while two act directly on the current selection. SWInstance is set in
 * ConnectToSW and cleared in DisconnectFromSW, so the commands and GetUserProgressBar need a
 * connected add-in.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using galtaNo.Barcode;
using galtaNo.DxfToBody;
using galtaNo.ExcelMaterials;
using galtaNo.GarmelioTools;
using galtaNo.SheetMetalToDxf;
using galtaNo.SurfaceToBody;
using galtaNo.XmlCamera;
using SolidWorks.Interop.swpublished;
using SW_API;
using SW_API.Addin;

namespace galtaNo
{
    /// <summary>
    /// The add-in class that the host starts: ConnectToSW adds one command per tool under its
    /// MainItems id, and DisconnectFromSW removes them again.
    /// </summary>
    public class SwAddin : ISwAddin
    {
        /// <summary>
        /// This array is shared by both methods, so DisconnectFromSW removes exactly the ids
        /// ConnectToSW added. Its length bounds the loop over names and callbacks, so those arrays
        /// need at least as many entries.
        /// </summary>
        private static readonly MainItems[] CommandIds =
        {
            MainItems.SheetMetalToDxfID, MainItems.BarcodeID, MainItems.ExcelMaterialsID, MainItems.SketchToGarmelioID,
            MainItems.XmlCamerasID, MainItems.SurfaceToBodyID, MainItems.DxfToBody
        };

        /// <summary>The host application handed to ConnectToSW.</summary>
        public SolidWorksInstance SWInstance { get; private set; }

        public bool ConnectToSW(object ThisSW, int Cookie)
        {
            // The host object is cast directly, so an object of any other type throws
            // InvalidCastException here.
            SWInstance = (SolidWorksInstance)ThisSW;
            string[] names = { "Sheet Metal to DXF", "Barcodes", "Excel materials", "Sketch to Garmelio", "XML cameras", "Surface to body", "DXF to body" };
            Action[] callbacks =
            {
                () => new SheetMetalForm(this).Show(),
                () => new BarcodeSettingsForm(this).Show(),
                () => new ExcelMaterialForm(this).Show(),
                RunSketchToGarmelio,
                () => new XmlCameraForm(this).Show(),
                RunSurfaceToBody,
                () => new DxfToBodyForm(this).Show()
            };
            for (int i = 0; i < CommandIds.Length; i++)
            {
                SWInstance.AddCommandItem(names[i], (int)CommandIds[i], callbacks[i]);
            }
            return true;
        }

        public bool DisconnectFromSW()
        {
            foreach (MainItems id in CommandIds)
            {
                SWInstance.RemoveCommandItem((int)id);
            }
            SWInstance = null;
            return true;
        }

        public UserProgressBar GetUserProgressBar()
        {
            return SWInstance.GetUserProgressBar();
        }

        /// <summary>
        /// Writes the sketch selected in the host to the XML file that the user picks.
        /// </summary>
        private void RunSketchToGarmelio()
        {
            // The null-conditional operator sends a missing document to the same message as a
            // missing sketch. When several sketches are selected, only the first one is written.
            Sketch sketch = SWInstance.GetActiveDocument()?.SelectionManager.SelectedObjects.OfType<Sketch>().FirstOrDefault();
            if (sketch == null)
            {
                MessageBox.Show("Please select a sketch.");
                return;
            }
            using (SaveFileDialog d = new SaveFileDialog())
            {
                d.Filter = "XML Files|*.xml";
                if (d.ShowDialog() == DialogResult.OK)
                {
                    GarmelioSketch.FromSwSketch(sketch).Serialize(d.FileName);
                }
            }
        }

        private void RunSurfaceToBody()
        {
            ModelDocument doc = SWInstance.GetActiveDocument();
            // OfType keeps only the selected faces, in selection order, and drops any other
            // selected objects.
            var faces = doc.SelectionManager.SelectedObjects.OfType<Face>().ToList();
            // The values 0.01 and 0.005 and the double-sided thicken type are fixed here, so every
            // run uses the same settings. What each value means is up to SurfaceToBodyModel.
            new SurfaceToBodyModel(doc, 0.01, 0.005, Options.ThickenThicknessType.DoubleSided, faces).RunSurfaceToBody();
        }
    }
}
