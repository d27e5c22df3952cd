/*
 * Exercises SheetMetalToDxfModel.RunSheetMetalExport. For each checked configuration, every flat
 * pattern of each sheet-metal body is saved as DXF and/or STEP into a folder named by material and
 * thickness. File names are built from the part, configuration, flat pattern, material and
 * thickness. Export fills the form in code and points OutputDir at an out folder under the test
 * directory, so each test can list exactly what was written.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using galtaNo.SheetMetalToDxf;
using SolidWorks.Interop.swconst;
using SW_API;
using Xunit;

namespace galtaNo.Tests
{
    public class SheetMetalTests
    {
        private static (SheetMetalForm form, SheetMetalToDxfModel model, string output) Export(TestHost test, bool dxf, bool step, params string[] configs)
        {
            var form = new SheetMetalForm(test.Addin);
            for (int i = 0; i < form.configsClb.Items.Count; i++)
                form.configsClb.SetItemChecked(i, configs.Contains(form.configsClb.Items[i]));
            form.exportToDxfCb.Checked = dxf;
            form.exportToStepCb.Checked = step;
            var output = test.PathOf("out");
            var model = new SheetMetalToDxfModel(test.Addin, form) { OutputDir = output };
            return (form, model, output);
        }

        [Fact]
        public void PartExportsDxfAndStepForEachConfiguration()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var (form, model, output) = Export(test, true, true, "Default", "Long");
            using (var dialogs = new Dialogs())
            {
                model.RunSheetMetalExport();
                Assert.Equal(new[] { "Sheet Metal Export complete!" }, dialogs.Texts);
            }

            // Each configuration's material picks its folder: Default uses Plain Carbon Steel and
            // Long uses AISI 304, both 2 mm.
            string plain = Path.Combine(output, "SheetMetal-Plain Carbon Steel-2mm", "Bracket-Default-Flat-Pattern1-Plain Carbon Steel-2mm");
            string steel = Path.Combine(output, "SheetMetal-AISI 304-2mm", "Bracket-Long-Flat-Pattern1-AISI 304-2mm");
            // The fixture's flat pattern is four lines, so the DXF holds four LINE entities.
            Assert.Equal(4, Regex.Matches(File.ReadAllText(plain + ".DXF"), "\nLINE\n").Count);
            Assert.True(File.Exists(steel + ".DXF"));
            Assert.Contains("PartDocument", File.ReadAllText(plain + ".step"));
            Assert.True(File.Exists(steel + ".step"));
            // Two configurations times two formats give exactly four files and nothing else.
            Assert.Equal(4, Directory.GetFiles(output, "*", SearchOption.AllDirectories).Length);
            // The export leaves the STEP protocol preference at 203.
            Assert.Equal(203, test.Host.GetUserPreferenceIntegerValue(swUserPreferenceIntegerValue_e.swStepAP));
            Assert.Contains("Sheet Metal Export completed.", form.progressTb.Text);
        }

        [Fact]
        public void PartWithTwoSheetMetalBodiesGivesAFilePerBody()
        {
            var test = new TestHost("Bracket.SLDPRT");
            var part = (PartDocument)test.Doc;
            var flat = part.Features.Single(f => f.TypeName == "FlatPattern");
            // A second flat pattern on the same sketch, plus a Tab body listed in the cut-list
            // folder, gives the part two sheet-metal bodies.
            part.Features.Add(new Feature { Name = "Flat-Pattern2", TypeName = "FlatPattern", Sketch = flat.Sketch });
            part.Features.Single(f => f.TypeName == "CutListFolder").Bodies.Add("Tab");
            part.Bodies.Add(new Body { Name = "Tab", Features = { "Sheet-Metal1", "Flat-Pattern2" } });
            // The edited part is saved and opened again before the export.
            part.SaveAs(test.PathOf("Bracket.SLDPRT"), 0);
            test.Host.OpenDocument(test.PathOf("Bracket.SLDPRT"));

            var (_, model, output) = Export(test, true, true, "Default");
            using (new Dialogs())
                model.RunSheetMetalExport();

            // Each flat pattern gets its own DXF and STEP pair in the shared material folder.
            var names = Directory.GetFiles(Path.Combine(output, "SheetMetal-Plain Carbon Steel-2mm")).Select(Path.GetFileName).OrderBy(n => n);
            Assert.Equal(new[]
            {
                "Bracket-Default-Flat-Pattern1-Plain Carbon Steel-2mm.DXF", "Bracket-Default-Flat-Pattern1-Plain Carbon Steel-2mm.step",
                "Bracket-Default-Flat-Pattern2-Plain Carbon Steel-2mm.DXF", "Bracket-Default-Flat-Pattern2-Plain Carbon Steel-2mm.step"
            }, names);
        }

        [Fact]
        public void AssemblyHoldingThePartTwiceGivesTheCountedName()
        {
            var test = new TestHost("Bracket.SLDASM");
            var (_, model, output) = Export(test, true, true, "Default");
            using (new Dialogs())
                model.RunSheetMetalExport();

            var names = Directory.GetFiles(output, "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n);
            // The two instances give one pair whose names end in (2), with no unsuffixed files.
            Assert.Equal(new[] { "Bracket-Default-Flat-Pattern1-Plain Carbon Steel-2mm(2).DXF", "Bracket-Default-Flat-Pattern1-Plain Carbon Steel-2mm(2).step" }, names);
            // Afterwards only the assembly is open, and it is the same object as the test's
            // document.
            Assert.Same(test.Host.Documents.Single(), test.Doc);
        }

        [Fact]
        public void ExportRefusesWithoutFormatOrConfiguration()
        {
            var test = new TestHost("Bracket.SLDPRT");
            using (var dialogs = new Dialogs())
            {
                Export(test, false, false, "Default").model.RunSheetMetalExport();
                Export(test, true, false).model.RunSheetMetalExport();
                // A missing format is checked before a missing configuration, and each has its own
                // message.
                Assert.Equal(new[] { "Please select an export option.", "Please select at least one configuration." }, dialogs.Texts);
            }
            // Neither refused run creates the output folder.
            Assert.False(Directory.Exists(test.PathOf("out")));
        }
    }
}
