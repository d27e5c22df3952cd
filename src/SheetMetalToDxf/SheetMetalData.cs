/*
 * Plain holder for a sheet-metal body's names, material, sheet thickness and flat pattern name.
 */
namespace galtaNo.SheetMetalToDxf
{
    public class SheetMetalData
    {
        public string BodyName { get; set; }
        public string BodyMaterialName { get; set; }
        public string SheetMetalName { get; set; }
        public double SheetThickness { get; set; }
        public string FlatPatternName { get; set; }
    }
}
