/*
 * Exports sheet-metal flat patterns of the active SolidWorks part, or of the parts inside the
 * active assembly, to DXF and/or STEP for each configuration checked in the form. Every
 * configuration is first exported into one temporary folder, organised into subfolders by material
 * and thickness. The finished files are then moved into OutputDir with the same subfolder layout,
 * asking before any existing file is overwritten. A single exportedFiles dictionary is threaded by
 * reference through all export calls of a run and counts how often each export name has been
 * produced. STEP saves briefly switch the application's STEP AP preference to 214 and then restore
 * it.
 */
using ibNetwork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using SW_API.Documents.FeatureData;
using SW_API.Exceptions;
using SW_API.Addin;
using SW_API.Documents;
using SW_API;
using SystemEx;
using SolidWorks.Interop.swconst;

namespace galtaNo.SheetMetalToDxf
{
	/// <summary>
	/// RunSheetMetalExport is the entry point; the public export methods write into TempExportDir
	/// and expect it to exist, which only RunSheetMetalExport ensures.
	/// </summary>
	public class SheetMetalToDxfModel
    {
        private SwAddin UserAddin;
        /// <summary>
        /// The form's DXF and STEP checkboxes are read again inside each export method rather than
        /// passed in, and the form also collects the progress text.
        /// </summary>
        private SheetMetalForm SheetMetalForm;

        /// <summary>
        /// Fixed folder under the user's temp path, deleted and recreated at the start of every run
        /// so leftovers from an earlier run are never copied out.
        /// </summary>
        private string TempExportDir;

        /// <summary>
        /// Defaults to the folder of the document active at construction and stays null if none was
        /// active; the copy stage maps temp paths into it by string replacement.
        /// </summary>
        public string OutputDir { set; get; } 

        public SheetMetalToDxfModel(SwAddin userAddin, SheetMetalForm smtdForm)
        {
            TempExportDir = Path.Combine(Path.GetTempPath(), "SheetMetal2DXF");

            UserAddin = userAddin;
            SheetMetalForm = smtdForm;
            if (userAddin.SWInstance.GetActiveDocument() != null)
            {
                OutputDir = Path.GetDirectoryName(userAddin.SWInstance.GetActiveDocument().PathName);
            }
        }

        public void RunSheetMetalExport()
        {
            // With neither format selected the run stops here, before the temp folder or progress
            // bar is touched.
            if (!SheetMetalForm.exportToDxfCb.Checked && !SheetMetalForm.exportToStepCb.Checked)
            {
                MessageBox.Show("Please select an export option.");
                return;
            }
            // OfType<string> keeps only string items from the checked list, so the run only counts
            // string entries as configurations.
            var chkedConfNames = SheetMetalForm.configsClb.CheckedItems.OfType<string>().ToArray();
            if (chkedConfNames.Length == 0)
            {
                MessageBox.Show("Please select at least one configuration.");
                return;
            }
            // Keys are sanitised export names and values are how many times each name has been
            // produced in this run, so the same part met in several configurations or components
            // shares one count.
            var exportedFiles = new Dictionary<string, int> ();
            var swModel = UserAddin.SWInstance.GetActiveDocument();
            SW_API.Addin.UserProgressBar progress = UserAddin.GetUserProgressBar();

            if (Directory.Exists(TempExportDir))
                Directory.Delete(TempExportDir, true);
            Directory.CreateDirectory(TempExportDir);

            try
            {
                // The bar runs from 0 to the number of configurations and is advanced once after
                // each configuration finishes.
                progress.Start(0, chkedConfNames.Length, "SheetMetal2DXF...");

                for (int i = 0; i < chkedConfNames.Length; i++)
                {
                    var chkedConfName = chkedConfNames[i];
                    // A part is exported in place and left open (closeAfter false); an assembly
                    // opens each component document, which that path closes again.
                    if (swModel.IsPart)
                        ExportPartFlatPattern(swModel, chkedConfName, false,  ref exportedFiles);
                    else
                        ExportAssemblyFlatPattern(swModel, chkedConfName, ref exportedFiles);
                    progress.UpdateProgress(i + 1);
                }

                // Copy to path
                if (SheetMetalForm.exportToDxfCb.Checked)
                {
                    // The search is recursive because files sit in material and thickness
                    // subfolders; TempExportDir\Sub\A.DXF becomes OutputDir\Sub\A.DXF.
                    string[] dxfPaths = Directory.GetFiles(TempExportDir, "*.DXF", SearchOption.AllDirectories);
                    foreach (string dxfPath in dxfPaths)
                    {
                        var outputPath = dxfPath.Replace(TempExportDir, OutputDir);
                        if (File.Exists(outputPath))
                        {
                            var diagRes = MessageBox.Show($"DXF file at {outputPath} already exists. Overwrite?", "SELDETOR Tools", MessageBoxButtons.YesNo);
                            // Answering No skips the file, and it is then removed with the temp
                            // folder at the end, so that export is discarded.
                            if (!diagRes.Equals(DialogResult.Yes))
                                continue;

                            File.Delete(outputPath);
                        }
                        var outputDir = Path.GetDirectoryName(outputPath);
                        if (!Directory.Exists(outputDir))
                            Directory.CreateDirectory(outputDir);
                        File.Move(dxfPath, outputPath);
                    }
                }

                if (SheetMetalForm.exportToStepCb.Checked)
                {
                    // Same move-and-confirm procedure as for DXF, with its own overwrite prompt
                    // per STEP file.
                    string[] stepPaths = Directory.GetFiles(TempExportDir, "*.step", SearchOption.AllDirectories);
                    foreach (string stepPath in stepPaths)
                    {
                        var outputPath = stepPath.Replace(TempExportDir, OutputDir);
                        if (File.Exists(outputPath))
                        {
                            var diagRes = MessageBox.Show($"File at {outputPath} already exists. Overwrite?", "SELDETOR Tools", MessageBoxButtons.YesNo);
                            if (!diagRes.Equals(DialogResult.Yes))
                                continue;

                            File.Delete(outputPath);
                        }
                        var outputDir = Path.GetDirectoryName(outputPath);
                        if (!Directory.Exists(outputDir))
                            Directory.CreateDirectory(outputDir);
                        File.Move(stepPath, outputPath);
                    }
                }

                MessageBox.Show("Sheet Metal Export complete!", "SELDETOR Tools", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                SheetMetalForm.AddProgressText("Sheet Metal Export completed.", true);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Export procedure failed!", "SELDETOR Tools - Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                SheetMetalForm.AddProgressText($"Sheet Metal Export completed. Error: {exc.Message}", true);
            }

            // Reached after both the success and the error path, so the temp folder and its
            // remaining files are removed either way.
            Directory.Delete(TempExportDir, true);
            progress.End();
        }

        /// <summary>
        /// Activates the configuration, then exports every non-assembly component with the
        /// configuration that component references, closing each component afterwards. A component
        /// whose document cannot be retrieved throws, which aborts the whole run.
        /// </summary>
        public void ExportAssemblyFlatPattern(ModelDocument swModel, string configName, ref Dictionary<string, int> exportedFiles)
        {
            swModel.ShowConfiguration(configName);
            var assm = swModel as AssemblyDocument;
            var comps = assm.GetComponentList(false, true);
            foreach (var comp in comps)
            {
                var compDoc = comp.ModelDocument;
                string compConfigName = comp.ReferencedConfiguration;
                if (compDoc == null)
                    throw new Exception($"Could not retrieve component document {comp.Name}");
                
                if (!compDoc.IsAssembly)
                    ExportPartFlatPattern(compDoc, compConfigName, true, ref exportedFiles);
            }
        }

        /// <summary>
        /// Collects the bodies of cut-list folders that carry both a SheetMetal and a FlatPattern
        /// feature, exports the flat-pattern DXF for the whole part once, then renames each body's
        /// DXF into its material and thickness folder and queues STEP saves.
        /// </summary>
        public void ExportPartFlatPattern(ModelDocument swModel, string configName, bool closeAfter, ref Dictionary<string, int> exportedFiles)
        {
            var swPart = swModel as PartDocument;
            swPart.ShowConfiguration(configName);
            List<Body> flatPatternBodies = new List<Body>();
            List <SheetMetalData> sheetMetalDataCollection = new List<SheetMetalData>();
            Feature feature;
            for (feature = swModel.FirstFeature(); feature != null; feature = feature.GetNext())
            {
                // Only cut-list folders are inspected, so sheet-metal bodies are found through the
                // cut list rather than through the body list.
                if (feature.TypeName.Equals("CutListFolder"))
                {
                    var folder = feature.GetBodyFolderSpecificFeature();
                    var bodies = folder.GetBodies();
                    foreach (var body in bodies)
                    {
                        var bodyFeatures = body.GetFeatures();
                        // Find returns the first matching feature; a body lacking either feature
                        // is treated as an ordinary solid and skipped.
                        var sheetMetalFeature = bodyFeatures.Find((f) => f.TypeName == "SheetMetal");
                        var flatPatternFeature = bodyFeatures.Find((f) => f.TypeName == "FlatPattern");

                        if (sheetMetalFeature != null && flatPatternFeature != null)
                        {
                            var smData = sheetMetalFeature.GetSheetMetalFeatureData();
                            if (smData == null)
                                throw new Exception("Cannot retrieve sheetMetal feature data.");
                            // Material falls back from body to part to the placeholder
                            // "UnknownMaterial", so folder and file names never get an empty
                            // material segment.
                            var materialName = body.GetMaterialProperty(configName)[0];
                            if (string.IsNullOrEmpty(materialName))
                            {
                                materialName = swPart.GetMaterialProperty(configName)[0];
                                if (string.IsNullOrEmpty(materialName))
                                {
                                    materialName = "UnknownMaterial";
                                }
                            }
                            SheetMetalData sheetMetalData = new SheetMetalData();
                            sheetMetalData.BodyName = body.Name;
                            sheetMetalData.BodyMaterialName = materialName;
                            sheetMetalData.SheetMetalName = sheetMetalFeature.Name;
                            sheetMetalData.SheetThickness = smData.Thickness;
                            sheetMetalData.FlatPatternName = flatPatternFeature.Name;

                            // The two lists are filled together and stay index-aligned; the naming
                            // loop below pairs them by position.
                            sheetMetalDataCollection.Add(sheetMetalData);
                            flatPatternBodies.Add(body);
                        }
                    }
                }
            }

            if (sheetMetalDataCollection.Count == 0)
                return;

            int options = 0;
            options |= 1;
            // The part's file name without extension becomes the first segment of every export
            // name.
            string fileName = Path.GetFileNameWithoutExtension(swModel.PathName);
            // Filled in by ExportSheetMetalToDxf through the ref argument and used below to
            // predict the temp DXF file names.
            bool multibody = false;
            if (SheetMetalForm.exportToDxfCb.Checked)
            {
                // The naming loop expects the exporter to write tempDxf.DXF for one body, or
                // "FlatName - tempDxf.DXF" per flat pattern when multibody is set or several
                // bodies qualified.
                var swTempExportDxfPath = Path.Combine(TempExportDir, "tempDxf.DXF");
                var exportRes = swPart.ExportSheetMetalToDxf(swTempExportDxfPath, configName, false, options, ref multibody);
                // If the DXF export fails, the whole part is skipped, so no STEP is produced for
                // it either; it is still closed when closeAfter is true.
                if (!exportRes)
                {
                    SheetMetalForm.AddProgressText($"Failed to export flat pattern dxf for configuration {configName} ({swModel.FileName})", true);
                    if (closeAfter)
                        swModel.Close();
                    return;
                }
            }

            // STEP saves are deferred until all names are known, so one body can be saved as the
            // whole part and several bodies can be split into separate files.
            List<Tuple<Body, string>> postProcessSaveToStep = new List<Tuple<Body, string>>();

            for (int i = 0; i < sheetMetalDataCollection.Count; i++)
            {
                var sheetMetalData = sheetMetalDataCollection.ElementAt(i);
                var flatBody = flatPatternBodies.ElementAt(i);

                string flatName = sheetMetalData.FlatPatternName;
                // Thickness is rendered as a string in the document's user length unit so it can
                // appear in folder and file names.
                string thicknessStr = swModel.GetUserLengthUnit(sheetMetalData.SheetThickness);
                string materialName = sheetMetalData.BodyMaterialName;
                // With bodies "Flat-Pattern1" and "Flat-Pattern2" the temp files are
                // "Flat-Pattern1 - tempDxf.DXF" and "Flat-Pattern2 - tempDxf.DXF"; a lone
                // single-body flat pattern uses "tempDxf.DXF".
                string tempDxfPrefix = multibody || sheetMetalDataCollection.Count > 1 ? $"{flatName} - " : "";
                var tempDxfPath = Path.Combine(TempExportDir, $"{tempDxfPrefix}tempDxf.DXF");
                var tempDxfDir = Path.Combine(TempExportDir, Helpers.RemoveIlegalChars($"SheetMetal-{materialName}-{thicknessStr}"));
                // For part Bracket, configuration Default, flat pattern Flat-Pattern1, material
                // Steel and thickness 2 this is "Bracket-Default-Flat-Pattern1-Steel-2" before
                // Helpers.RemoveIlegalChars is applied.
                var exportName = Helpers.RemoveIlegalChars($"{fileName}-{configName}-{flatName}-{materialName}-{thicknessStr}");

                if (!Directory.Exists(tempDxfDir))
                    Directory.CreateDirectory(tempDxfDir);

                int existCount;
                // A name already produced in this run takes the numbered branch; the count is
                // read, incremented and written back before the new file name is built.
                if (exportedFiles.TryGetValue(exportName, out existCount))
                {
                    // Traced: on the first repeat existCount is 1, giving X.DXF here and X(2).DXF
                    // after the increment; the next repeat gives X(2).DXF and X(3).DXF.
                    var newDxfPath = Path.Combine(tempDxfDir, exportName + (existCount > 1 ? $"({existCount})" : "") + ".DXF");
                    var newStepPath = Path.ChangeExtension(newDxfPath, "step");
                    existCount++;
                    exportedFiles[exportName] = existCount;

                    var newCopyDxfPath = Path.Combine(tempDxfDir, exportName + (existCount > 1 ? $"({existCount})" : "") + ".DXF");
                    var copyStepPath = Path.ChangeExtension(newCopyDxfPath, "step");

                    if (SheetMetalForm.exportToDxfCb.Checked)
                    {
                        File.Delete(newDxfPath);
                        File.Move(tempDxfPath, newCopyDxfPath);
                    }
                    if (SheetMetalForm.exportToStepCb.Checked)
                    {
                        File.Move(newStepPath, copyStepPath);
                    }

                    SheetMetalForm.AddProgressText($"{swModel.FileName}({configName}): {flatName}-{existCount} successfully processed.{Environment.NewLine}", true);
                }
                else
                {                    
                    // First occurrence: the DXF is moved from its temp name into the subfolder,
                    // and the STEP target is queued with its body.
                    var dxfPath = Path.Combine(tempDxfDir, exportName + ".DXF");
                    var stepPath = Path.ChangeExtension(dxfPath, "step");
                    if (SheetMetalForm.exportToDxfCb.Checked)
                    {                       
                        File.Move(tempDxfPath, dxfPath);
                    }
                    if (SheetMetalForm.exportToStepCb.Checked)
                    {
                        postProcessSaveToStep.Add(new Tuple<Body, string>(flatBody, stepPath));
                    }
                    // Add cannot meet a duplicate key here because TryGetValue has just returned
                    // false for this name.
                    exportedFiles.Add(exportName, 1);
                    SheetMetalForm.AddProgressText($"{swModel.FileName}({configName}): {flatName} successfully processed.{Environment.NewLine}", true);
                }
            }

            // Only first-occurrence bodies are queued, so repeated names get no new STEP save.
            if (SheetMetalForm.exportToStepCb.Checked && postProcessSaveToStep.Count != 0)
            {
                // Several queued bodies are split into separate part files; a single body is saved
                // by writing the whole part as STEP.
                if (postProcessSaveToStep.Count > 1)
                {
                    MultiBodyToStep(postProcessSaveToStep, swPart);
                }
                else
                {
                    var stepTuple = postProcessSaveToStep.First();
                    var stepPath = stepTuple.Item2;

                    SaveToStep214(swPart, stepPath);
                }
            }
                
            // Only component documents opened for an assembly are closed; a part exported directly
            // stays open.
            if (closeAfter)
            {
                swModel.Close();
            }
        }

        /// <summary>
        /// Reads the current STEP AP preference, sets it to 214 for this one save, then writes the
        /// old value back so the user's setting is kept afterwards.
        /// </summary>
        private void SaveToStep214(ModelDocument swPart, string stepPath)
        {
            int oldAP = UserAddin.SWInstance.GetUserPreferenceIntegerValue(swUserPreferenceIntegerValue_e.swStepAP);
            UserAddin.SWInstance.SetUserPreferenceIntegerValue(swUserPreferenceIntegerValue_e.swStepAP, 214);

            swPart.SaveAs(stepPath, 3);
            UserAddin.SWInstance.SetUserPreferenceIntegerValue(swUserPreferenceIntegerValue_e.swStepAP, oldAP);
        }

        /// <summary>
        /// Writes each queued body to its own part file in TempBodies through the save-body
        /// feature, opens each file, saves it as STEP to the queued path and closes it. The body,
        /// file and STEP lists come from the same queue and are matched by index.
        /// </summary>
        private void MultiBodyToStep(List<Tuple<Body,string>> postProcessSaveToStep, ModelDocument swModel)
        {
                string tempBodiesDir = Path.Combine(TempExportDir, "TempBodies");

                // TempBodies is recreated for every multibody part so part files from an earlier
                // part cannot be reused; it lies inside TempExportDir and is removed with it at
                // the end of the run.
                if (Directory.Exists(tempBodiesDir))
                    Directory.Delete(tempBodiesDir, true);
                Directory.CreateDirectory(tempBodiesDir);
                var numBodies = postProcessSaveToStep.Count;
                var bodiesInMultiBodyPart = postProcessSaveToStep.Select(tup => tup.Item1).ToList();
                var bodyFilenames = postProcessSaveToStep.Select(tup =>
                {
                    // Part files are named after the body, so each body's STEP save opens the file
                    // that matches its own name.
                    return Path.Combine(tempBodiesDir, $"{tup.Item1.Name}.sldprt");
                }).ToList();
                var tempAssmFileName = Path.Combine(tempBodiesDir, "TempAsm.sldasm");
                var stepFilePaths = postProcessSaveToStep.Select(tup => tup.Item2).ToList();

                swModel.FeatureManager.CreateSaveBodyFeature(bodiesInMultiBodyPart, bodyFilenames, tempAssmFileName);
                for (int i = 0; i < numBodies; i++)
                {
                    var bodyFile = bodyFilenames.ElementAt(i);
                    var stepPath = stepFilePaths.ElementAt(i);
                    var body = UserAddin.SWInstance.ActivateDoc(bodyFile, true, 0);
                    SaveToStep214(body, stepPath);
                    body.Close();
                }

                // The temporary assembly written alongside the body files is activated and closed
                // before returning.
                var asm = UserAddin.SWInstance.ActivateDoc(tempAssmFileName, true, 0);
                asm.Close();
        }
	}
}
