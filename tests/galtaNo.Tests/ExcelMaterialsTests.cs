/*
 * Drives ExcelMaterialsModel and ExcelMaterialForm against the test host. Materials of the active
 * part or assembly go into an .xls workbook with one sheet per checked configuration. A cell is
 * then edited with NPOI, and reading the workbook back must apply only the changed material. The
 * calls run in a fixed order: RetrieveMaterialDataFromSW, WriteRetrievedDataToExcel,
 * RetrieveMaterialDataFromExcel, then UpdateActiveDocumentFromRetrievedData. The button tests
 * click real form buttons with fixed dialog answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using galtaNo.ExcelMaterials;
using NPOI.HSSF.UserModel;
using SW_API;
using Xunit;

namespace galtaNo.Tests
{
    public class ExcelMaterialsTests
    {
        /// <summary>
        /// Checks exactly the named configurations and turns on IncludeBodies, so body rows are
        /// written as well as part rows.
        /// </summary>
        private static ExcelMaterialsModel Model(TestHost test, out ExcelMaterialForm form, params string[] configs)
        {
            form = new ExcelMaterialForm(test.Addin);
            for (int i = 0; i < form.configsClb.Items.Count; i++)
                form.configsClb.SetItemChecked(i, configs.Contains(form.configsClb.Items[i]));
            return new ExcelMaterialsModel(test.Addin, form) { IncludeBodies = true };
        }

        /// <summary>
        /// The workbook is read fully and its stream closed before File.Create truncates the same
        /// path. Rows and columns are zero-based.
        /// </summary>
        private static void SetCell(string path, string sheet, int row, int column, string value)
        {
            HSSFWorkbook workbook;
            using (var stream = File.OpenRead(path))
                workbook = new HSSFWorkbook(stream);
            workbook.GetSheet(sheet).GetRow(row).GetCell(column).SetCellValue(value);
            using (var stream = File.Create(path))
                workbook.Write(stream);
        }

        [Fact]
        public void PartMaterialsGoToAWorkbookAndChangedOnesComeBack()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var model = Model(test, out var form, "Default", "Long");
            var xls = test.PathOf("Bracket.xls");
            model.RetrieveMaterialDataFromSW();
            model.WriteRetrievedDataToExcel(xls);

            using (var stream = File.OpenRead(xls))
            {
                var sheet = new HSSFWorkbook(stream).GetSheet("Long");
                // Layout: row 0 holds the document path and row 1 the configuration. Row 4 is the
                // header, row 5 the part and row 6 the single body, with the material name in
                // column 4.
                Assert.Equal(test.Doc.PathName, sheet.GetRow(0).GetCell(1).StringCellValue);
                Assert.Equal("Long", sheet.GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal("Material Name", sheet.GetRow(4).GetCell(4).StringCellValue);
                Assert.Equal(new[] { "Bracket", "Long", "", "SOLIDWORKS Materials", "Plain Carbon Steel", test.Doc.PathName },
                    Enumerable.Range(0, 6).Select(c => sheet.GetRow(5).GetCell(c).StringCellValue));
                Assert.Equal("AISI 304", sheet.GetRow(6).GetCell(4).StringCellValue);
                // No row follows the body, so the sheet holds one part and one body.
                Assert.Null(sheet.GetRow(7));
            }

            SetCell(xls, "Long", 6, 4, "AISI 316");
            model.RetrieveMaterialDataFromExcel(xls);
            model.UpdateActiveDocumentFromRetrievedData();

            var part = (PartDocument)test.Doc;
            Assert.Equal(new[] { "AISI 316", "SOLIDWORKS Materials" }, part.Bodies.Single().GetMaterialProperty("Long"));
            // Default keeps an empty body material because only Long's sheet was edited.
            Assert.Equal(new[] { "", "" }, part.Bodies.Single().GetMaterialProperty("Default"));
            Assert.Contains("Material updated for body Plate at Bracket.", form.progressTb.Text);
            // The part row was unchanged, so only the body update is reported.
            Assert.DoesNotContain("for part", form.progressTb.Text);
        }

        [Fact]
        public void AssemblyUpdatesItsPartFromTheWorkbook()
        {
            var test = new TestHost("Bracket.SLDASM");
            var model = Model(test, out var form, "Default");
            var xls = test.PathOf("Bracket.xls");
            model.RetrieveMaterialDataFromSW();
            model.WriteRetrievedDataToExcel(xls);
            // In the assembly's sheet, row 5 is the component part, so Brass goes to that part's
            // material.
            SetCell(xls, "Default", 5, 4, "Brass");

            model.RetrieveMaterialDataFromExcel(xls);
            model.UpdateActiveDocumentFromRetrievedData();

            var part = (PartDocument)test.Host.Documents.Single(d => d.IsPart);
            Assert.Equal(new[] { "Brass", "SOLIDWORKS Materials" }, part.GetMaterialProperty("Default"));
            Assert.Contains("Material updated for part Bracket", form.progressTb.Text);
        }

        /// <summary>
        /// Dialogs answers every dialog shown during the click with the given result and records
        /// their texts. PerformClick raises Click only when the button can be selected, which is
        /// why the button tests call Show first.
        /// </summary>
        private static void Click(ExcelMaterialForm form, string button, DialogResult answer, params string[] dialogs)
        {
            using (var answered = new Dialogs(answer))
            {
                ((Button)form.Controls[button]).PerformClick();
                Assert.Equal(dialogs, answered.Texts);
            }
        }

        [Fact]
        public void CancellingTheFolderOfWriteToExcelKeepsTheEditedWorkbook()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var form = new ExcelMaterialForm(test.Addin);
            form.Show();
            // With OK, the workbook is written beside the part, where the later edit finds it.
            Click(form, "writeMatsToExcelBtn", DialogResult.OK, "Browse For Folder");
            var xls = test.PathOf("Bracket.xls");
            SetCell(xls, "Default", 5, 4, "Brass");

            // Cancelling the folder dialog must stop the write, so the edited cell survives.
            Click(form, "writeMatsToExcelBtn", DialogResult.Cancel, "Browse For Folder");

            using (var stream = File.OpenRead(xls))
                Assert.Equal("Brass", new HSSFWorkbook(stream).GetSheet("Default").GetRow(5).GetCell(4).StringCellValue);
            Assert.Equal("", form.progressTb.Text);
        }

        [Fact]
        public void BrowseForAWorkbookOfANeverSavedPartOpensTheDialog()
        {
            var test = new TestHost();
            test.Host.NewPart();
            var form = new ExcelMaterialForm(test.Addin);
            form.Show();

            // A part with no path still gets the Open dialog, with no message before it.
            Click(form, "browseFileButton", DialogResult.Cancel, "Open");
        }

        [Fact]
        public void WorkbookWithoutTheSheetOfACheckedConfigurationIsRefused()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var xls = test.PathOf("Bracket.xls");
            var model = Model(test, out var form, "Default");
            model.RetrieveMaterialDataFromSW();
            model.WriteRetrievedDataToExcel(xls);

            // Index 1 is Long, but the workbook has only Default's sheet, so reading must fail and
            // name the missing sheet.
            form.configsClb.SetItemChecked(1, true);
            var error = Assert.Throws<Exception>(() => model.RetrieveMaterialDataFromExcel(xls));
            Assert.Contains("Long", error.Message);
        }
    }
}
