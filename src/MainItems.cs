/*
 * Names the main items with numeric IDs counting up from one.
 */
namespace galtaNo
{
    enum MainItems
    {
        /// <summary>
        /// Starting at 1 gives DxfToBody the value 10, and no member equals zero.
        /// </summary>
        SheetMetalToDxfID = 1,
        BoundingBoxID,
        BarcodeID,
        ExcelMaterialsID,
        DesignTablesID,
        AboutID,
        SketchToGarmelioID,
        XmlCamerasID,
        SurfaceToBodyID,
        DxfToBody
    }
}
