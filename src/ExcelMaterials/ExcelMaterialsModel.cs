/*
 * Moves material assignments between the active document and Excel workbooks, one sheet per
 * configuration checked in the form's configsClb list. RetrieveMaterialDataFromSW reads rows into
 * ActiveDocMaterials, and WriteRetrievedDataToExcel renders them, throwing if that dictionary is
 * empty. RetrieveMaterialDataFromExcel reads a workbook into SourceExcelMaterials keyed by sheet
 * name, and UpdateActiveDocumentFromRetrievedData applies those rows back, throwing for any
 * checked configuration without a sheet. Both directions build the same template through
 * PrepareExcelTemplate. IncludeBodies decides on both sides whether per-body rows are handled
 * besides the part row.
 */
using SW_API;
using SystemEx;
using System.Windows.Forms;
using System;
using System.Linq;
using EXCEL_API.Templates;
using System.Collections.Generic;
using SW_API.Addin;

namespace galtaNo.ExcelMaterials
{
  public class ExcelMaterialsModel
  {
    private SwAddin UserAddin;
    private UserProgressBar UserAddinProgressBar;
    private ExcelMaterialForm ExcelToolsForm;

    /// <summary>
    /// Rows read from the document, keyed by configuration name; for an assembly one key holds the
    /// rows of its top-level part components, concatenated.
    /// </summary>
    private Dictionary<string, List<MaterialData>> ActiveDocMaterials = new Dictionary<string, List<MaterialData>>();

    /// <summary>
    /// Rows read from a workbook, keyed by sheet name; PrepareExcelTemplate names each sheet after
    /// a configuration, so UpdateActiveDocumentFromRetrievedData looks these keys up by
    /// configuration.
    /// </summary>
    private Dictionary<string, List<MaterialData>> SourceExcelMaterials = new Dictionary<string, List<MaterialData>>();
    /// <summary>
    /// When false, only the part-level row (empty BodyName) is read or applied; when true, one row
    /// per visible body follows it.
    /// </summary>
    internal bool IncludeBodies;

    public ExcelMaterialsModel(SwAddin userAddin, ExcelMaterialForm etForm)
    {
      this.UserAddin = userAddin;
      this.UserAddinProgressBar = userAddin.GetUserProgressBar();
      this.ExcelToolsForm = etForm;
    }

    internal void RetrieveMaterialDataFromSW()
    {
      // Rebuilt on each call, so rows from configurations no longer checked do not survive.
      this.ActiveDocMaterials = new Dictionary<string, List<MaterialData>>();
      var Model = this.UserAddin.SWInstance.GetActiveDocument();

      foreach (var config in this.ExcelToolsForm.configsClb.CheckedItems.OfType<string>().ToArray())
      {
        Model.ShowConfiguration(config);
        if (Model.IsPart)
        {
          var matsData = this.RetriveMaterialDataFromPart(Model as PartDocument, config);
          this.ActiveDocMaterials.Add(config, matsData);
        }
        else if (Model.IsAssembly)
        {
          var asmMatsData = new List<MaterialData>();
          var asmDoc = Model as AssemblyDocument;
          // Each part component is read in its own referenced configuration, not the assembly's;
          // components with a null ModelDocument and subassemblies are skipped, so parts nested
          // below a subassembly get no rows.
          var uniqComps = asmDoc.GetUniqueComponents(ignoreSuppressed: false, topLevelOnly: true);
          foreach (var child in uniqComps)
          {
            var childSwModel = child.ModelDocument;
            if (childSwModel != null && !childSwModel.IsAssembly)
            {
              var childMatsData = this.RetriveMaterialDataFromPart(childSwModel as PartDocument, child.ReferencedConfiguration);
              asmMatsData.AddRange(childMatsData);
            }
          }
          this.ActiveDocMaterials.Add(config, asmMatsData);
        }
        else
        {
          throw new Exception("Unknown document type.");
        }
      }
    }

    internal void WriteRetrievedDataToExcel(string outputPath)
    {
      if (ActiveDocMaterials == null || ActiveDocMaterials.Count == 0)
        throw new Exception("No existing data to write. Retrieve them from document first.");
      // With populateTableData true each configuration's rows are attached to its sheet; a
      // configuration missing from ActiveDocMaterials gets a sheet with header cells and no rows.
      ExcelTemplate excelTemplate = this.PrepareExcelTemplate(populateTableData: true);

      excelTemplate.Render2(outputPath);
    }

    /// <summary>
    /// Returns the part-level row first, with BodyName empty, which is how UpdatePartMaterialData
    /// tells it apart from body rows; element 0 of the material property array is stored as the
    /// name and element 1 as the database.
    /// </summary>
    private List<MaterialData> RetriveMaterialDataFromPart(PartDocument partDoc, string configName)
    {
      partDoc.ShowConfiguration(configName);
      var matsData = new List<MaterialData>();
      var partMatProps = partDoc.GetMaterialProperty(configName);
      var matData = new MaterialData
      {
        PartName = partDoc.PartName,
        PartPath = partDoc.PathName,
        ReferencedConfiguration = configName,
        BodyName = "",
        MaterialName = partMatProps[0],
        MaterialDatabase = partMatProps[1]
      };
      matsData.Add(matData);
      if (!this.IncludeBodies)
        return matsData;
      // Only visible bodies are listed, so hidden bodies get no row.
      var bodies = partDoc.GetAllVisibleBodies();
      foreach (var body in bodies)
      {
        var bodyMatProps = body.GetMaterialProperty(configName);
        var bodyMatData = new MaterialData
        {
          PartName = partDoc.PartName,
          PartPath = partDoc.PathName,
          ReferencedConfiguration = configName,
          BodyName = body.Name,
          MaterialName = bodyMatProps[0],
          MaterialDatabase = bodyMatProps[1],
        };
        matsData.Add(bodyMatData);
      }
      return matsData;
    }

    #region Input Excel
    /// <summary>
    /// Builds the template without rows, lets SetRowsDataFromSource fill the sheets, then replaces
    /// SourceExcelMaterials with one list per template sheet; the template's sheets are the
    /// currently checked configurations.
    /// </summary>
    internal void RetrieveMaterialDataFromExcel(string excelSourcePath)
    {
      var excelTemplate = this.PrepareExcelTemplate(populateTableData: false);
      excelTemplate.SetRowsDataFromSource<MaterialData>(excelSourcePath);
      this.SourceExcelMaterials = new Dictionary<string, List<MaterialData>>();
      foreach (var sheetTemplate in excelTemplate.Sheets)
      {
        // Cast throws if any row object is not a MaterialData.
        var rowsData = sheetTemplate.Table.RowsData.Cast<MaterialData>().ToList();
        this.SourceExcelMaterials.Add(sheetTemplate.SheetName, rowsData);
      }
    }
    #endregion

    /// <summary>
    /// Requires RetrieveMaterialDataFromExcel first: for each checked configuration it throws
    /// unless a sheet of that name was read. A part gets the whole sheet; in an assembly each
    /// top-level part component gets only the rows whose part name and configuration match it.
    /// </summary>
    internal void UpdateActiveDocumentFromRetrievedData()
    {
      var Model = this.UserAddin.SWInstance.GetActiveDocument();
      foreach (var config in this.ExcelToolsForm.configsClb.CheckedItems.OfType<string>().ToArray())
      {
        Model.ShowConfiguration(config);
        // Configurations earlier in the checked list have already been updated when this throws.
        if (!this.SourceExcelMaterials.ContainsKey(config))
          throw new Exception($"Source excel does not contain data for selected config: {config}");
        if (Model.IsPart)
        {
          this.UpdatePartMaterialData(Model as PartDocument, config, this.SourceExcelMaterials[config]);
        }
        else if (Model.IsAssembly)
        {
          var asmDoc = Model as AssemblyDocument;
          var uniqComps = asmDoc.GetUniqueComponents(ignoreSuppressed: false, topLevelOnly: true);
          foreach (var childComp in uniqComps)
          {
            var childSwModel = childComp.ModelDocument;
            if (childSwModel != null && !childSwModel.IsAssembly)
            {
              // Example: a component of part P used in configuration C matches rows with PartName
              // P and ReferencedConfiguration C; with no match the list is empty and that part is
              // left unchanged.
              Func<MaterialData, bool> matchFunction = cmd => cmd.PartName.Equals(childSwModel.PartName) && cmd.ReferencedConfiguration.Equals(childComp.ReferencedConfiguration);
              var partMatsData = this.SourceExcelMaterials[config].FindAll(cmd => matchFunction.Invoke(cmd));
              this.UpdatePartMaterialData(childSwModel as PartDocument, childComp.ReferencedConfiguration, partMatsData);
            }
          }
        }
        else
        {
          throw new Exception("Unknown document type.");
        }
      }
    }

    /// <summary>
    /// Sets the part material from the row with empty BodyName, then, when IncludeBodies is set,
    /// each visible body's material from the row with the same body name. Rows equal to the current
    /// material are skipped, and each attempted change reports success or failure to the form.
    /// </summary>
    private void UpdatePartMaterialData(PartDocument partDoc, string configName, List<MaterialData> partMatsData)
    {
      partDoc.ShowConfiguration(configName);
      var partMatData = partMatsData.Find(pm => string.IsNullOrEmpty(pm.BodyName));
      if (partMatData != null)
      {
        string[] partMatProps = partDoc.GetMaterialProperty(configName);
        if (!this.CheckEqualMaterial(partMatData, partMatProps))
        {
          partDoc.SetMaterialProperty(configName, "", "");
          var isMatSet = partDoc.SetMaterialProperty(configName, partMatData.MaterialDatabase, partMatData.MaterialName);
          if (isMatSet)
            this.ExcelToolsForm.AddProgressText($"Material updated for part {partDoc.PartName}", true);
          else
            this.ExcelToolsForm.AddProgressText($"Could not set material for part {partDoc.PartName}", true);
        }
      }
      if (!this.IncludeBodies)
        return;
      var bodies = partDoc.GetAllVisibleBodies();
      foreach (var body in bodies)
      {
        // Bodies without a row of the same name keep their material.
        var bodyMatData = partMatsData.Find(pmd => pmd.BodyName.Equals(body.Name));
        if (bodyMatData != null)
        {
          string[] bodyMatProps = body.GetMaterialProperty(configName);
          if (!this.CheckEqualMaterial(bodyMatData, bodyMatProps))
          {
            var isMatSet = body.SetMaterialProperty(configName, bodyMatData.MaterialDatabase, bodyMatData.MaterialName);
            if (isMatSet)
              this.ExcelToolsForm.AddProgressText($"Material updated for body {body.Name} at {partDoc.PartName}.", true);
            else
              this.ExcelToolsForm.AddProgressText($"Could not set material for body {body.Name} at {partDoc.PartName}.", true);
          }
        }
      }
    }

    /// <summary>
    /// Compares by exact, case-sensitive string equality; element order matches
    /// RetriveMaterialDataFromPart, so the name is index 0 and the database index 1.
    /// </summary>
    private bool CheckEqualMaterial(MaterialData newMatData, string[] existingMatData) => (existingMatData[0] == newMatData.MaterialName) && (existingMatData[1] == newMatData.MaterialDatabase);

    /// <summary>
    /// Builds one sheet per checked configuration, in checklist order, with the document path in B1
    /// and the configuration in B2 beside their labels. Each sheet gets a fresh table from
    /// PrepareTableTemplate, so assigning RowsData to one sheet leaves the others untouched.
    /// </summary>
    private ExcelTemplate PrepareExcelTemplate(bool populateTableData)
    {
      var Model = this.UserAddin.SWInstance.GetActiveDocument();
      var configsChecked = this.ExcelToolsForm.configsClb.CheckedItems.OfType<string>().ToArray();
      var sheetTemplates = new SheetTemplate[configsChecked.Count()];
      for (int i = 0; i < configsChecked.Count(); i++)
      {
        var config = configsChecked[i];
        var sheetTemplate = new SheetTemplate
        {
          SheetName = config,
          IsLastActiveSheet = false,
          CustomData = new KeyDataTemplate[]
          {
            new KeyDataTemplate
            {
              HeaderPos = "A-1",
              HeaderValue = "Document path:",
              DataPos = "B-1",
              HeaderAutoFit = false,
              DataValue = Model.PathName,
              DataAutoFit = false
            },
            new KeyDataTemplate
            {
              HeaderPos = "A-2",
              HeaderValue = "Configuration:",
              DataPos = "B-2",
              HeaderAutoFit = false,
              DataValue = config,
              DataAutoFit = false
            }
          },
          Table = this.PrepareTableTemplate()
        };
        if (populateTableData && ActiveDocMaterials.ContainsKey(config))
          sheetTemplate.Table.RowsData = ActiveDocMaterials[config];
        sheetTemplates[i] = sheetTemplate;
      }
      ExcelTemplate excelTemplate = new ExcelTemplate
      {
        Sheets = sheetTemplates
      };
      return excelTemplate;
    }

    /// <summary>
    /// Headers sit in row 5, columns A to F, and data starts at A6. Each column maps to one
    /// MaterialData property through a getter and a setter that cast the row object. The "@" number
    /// format is Excel's text format, which keeps names and paths from being turned into numbers or
    /// dates.
    /// </summary>
    private TableTemplate PrepareTableTemplate()
    {
      TableTemplate tableTemplate = new TableTemplate
      {
        FirstDataCell = "A-6",
        Headers = new TableHeaderTemplate[]
        {
          new TableHeaderTemplate
          {
            Position = "A-5",
            Value = "Part name",
            NumberFormat = "@",
            ValueGetter = (object row) => ((MaterialData) row).PartName,
            ValueSetter = (object row, string value) => ((MaterialData) row).PartName = value
          },
          new TableHeaderTemplate
          {
            Position = "B-5",
            Value = "Configuration",
            NumberFormat = "@",
            ValueGetter = (object row) => ((MaterialData) row).ReferencedConfiguration,
            ValueSetter = (object row, string value) => ((MaterialData) row).ReferencedConfiguration = value
          },
          new TableHeaderTemplate
          {
            Position = "C-5",
            Value = "Body Name",
            NumberFormat = "@",
            ValueGetter = (object row) => ((MaterialData) row).BodyName,
            ValueSetter = (object row, string value) => ((MaterialData) row).BodyName = value
          },
          new TableHeaderTemplate
          {
            Position = "D-5",
            Value = "Material Database",
            NumberFormat = "@",
            ValueGetter = (object row) => ((MaterialData) row).MaterialDatabase,
            ValueSetter = (object row, string value) => ((MaterialData) row).MaterialDatabase = value
          },
          new TableHeaderTemplate
          {
            Position = "E-5",
            Value = "Material Name",
            NumberFormat = "@",
            ValueGetter = (object row) => ((MaterialData) row).MaterialName,
            ValueSetter = (object row, string value) => ((MaterialData) row).MaterialName = value
          },
          new TableHeaderTemplate
          {
            Position = "F-5",
            Value = "Part Path",
            NumberFormat = "@",
            ValueGetter = (object row) => ((MaterialData) row).PartPath,
            ValueSetter = (object row, string value) => ((MaterialData) row).PartPath = value
          }
        }
      };
      return tableTemplate;
    }
  }
}
