/*
 * Turns one DXF file, or every DXF file at the top level of a folder, into a new part holding a
 * blind extrusion of the file's sketch, saved beside the source. RunExtrudeDxf reads the path from
 * the form and calls CreateExtrudedDxf once per file. Each call reads the thickness and plane from
 * the form and logs its progress there. Failures set the shared ErrorOccured flag, which triggers
 * a single message box at the end of the run.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.IO;

using SW_API.Addin;
using SW_API.Data;

namespace galtaNo.DxfToBody
{
    public class DxfToBodyModel
    {
        private SwAddin UserAddin;

        private DxfToBodyForm DxfToBodyForm;

        /// <summary>
        /// Reset at the start of each run and set by any failed file, so one message covers a whole
        /// batch.
        /// </summary>
        private bool ErrorOccured;
        public DxfToBodyModel(SwAddin userAddin, DxfToBodyForm dtbForm)
        {
            UserAddin = userAddin;
            DxfToBodyForm = dtbForm;
        }

        public void RunExtrudeDxf()
        {
            this.ErrorOccured = false;

            string targetDxfPath = DxfToBodyForm.inputDxfPathTb.Text;

            FileAttributes attr;
            // GetAttributes throws when the path is missing or malformed, so a bad path is caught
            // here before any part is created.
            try
            {
                attr = File.GetAttributes(targetDxfPath);
            }
            catch(Exception)
            {
                this.DxfToBodyForm.AddProgressText("ERROR: Invalid DXF path!", true);
                return;
            }

            //detect whether its a directory or file
            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
            {
                // Only the folder itself is searched, so files in subfolders are ignored.
                string[] dxfList = Directory.GetFiles(targetDxfPath, "*.dxf", System.IO.SearchOption.TopDirectoryOnly);

                if (dxfList.Count() == 0)
                {
                    this.DxfToBodyForm.AddProgressText("WARNING: Directory does not contain any DXF files.", true);
                    return;
                }

                //process all the files in directory
                foreach (string dxfFile in dxfList)
                {
                    // Each file catches its own errors, so one failing file does not stop the
                    // rest.
                    CreateExtrudedDxf(dxfFile);
                }
            }
            else
            {
                CreateExtrudedDxf(targetDxfPath);
            }

            if (ErrorOccured)
            {
                MessageBox.Show("Process completed with errors. Review log and opened parts.");
            }
        }

        private void CreateExtrudedDxf(string dxfFile)
        {
            try
            {
                // The form value is divided by 1000, so an entry of 5 is passed to the extrusion
                // as 0.005.
                double extrudeThickness = (double)DxfToBodyForm.thicknessNumTb.Value / 1000.0;
                string sketchPlaneName = DxfToBodyForm.sketchPlaneTb.SelectedItem.ToString();

                ImportDxfDwg dxfData = UserAddin.SWInstance.GetImporFileData(dxfFile);
                dxfData.ImportMethod = SW_API.ImportDxfDwgImportMethod.UseProfileOnOriginalPlane;

                DxfToBodyForm.AddProgressText("Creating DXF/DWG extrude...", true);

                string newPartPath = Path.ChangeExtension(dxfFile, "SLDPRT");

                var partDoc = UserAddin.SWInstance.NewPart(); //leave name empty

                SW_API.RefPlane selectedPlane = null;

                // Any plane name other than these three leaves selectedPlane null, which throws
                // below and is logged by the catch.
                switch (sketchPlaneName)
                {
                    case "Front Plane": selectedPlane = partDoc.FrontPlane; break;
                    case "Top Plane": selectedPlane = partDoc.TopPlane; break;
                    case "Right Plane": selectedPlane = partDoc.RightPlane; break;
                }

                if(selectedPlane == null)
                {
                    throw new Exception("Failed to determine sketch plane.");
                }

                var dxfSketch = partDoc.FeatureManager.InsertSketchFromDwgOrDxfFile(dxfFile, selectedPlane, dxfData);

                var extrudeFeature = partDoc.FeatureManager.CreateBlindExtrusion(dxfSketch, extrudeThickness, false);

                // With no extrusion, the new part is left open and unsaved so the user can review
                // it.
                if(extrudeFeature == null)
                {
                    this.ErrorOccured = true;
                    this.DxfToBodyForm.AddProgressText($"WARNING: Unable to determine extrude region. File {Path.GetFileName(dxfFile)} needs review.", true);
                }
                else
                {
                    // The DXF path with its extension replaced, so plate.dxf is saved as
                    // plate.SLDPRT in the same folder, overwriting any existing file of that name.
                    newPartPath = Path.ChangeExtension(dxfFile, "SLDPRT");

                    this.DxfToBodyForm.AddProgressText($"Saving to {newPartPath}", true);

                    partDoc.SaveAs(newPartPath, 3);
                    partDoc.Close();
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a missing plane selection on the form, is logged with
                // the file name, and the batch continues.
                this.ErrorOccured = true;
                this.DxfToBodyForm.AddProgressText($"ERROR: Converting {Path.GetFileName(dxfFile)} failed! {ex.Message}", true);
            }

        }


    }
}
