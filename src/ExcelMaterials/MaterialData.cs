/*
 * Holds one material assignment row: part name and path, its configuration, an optional body name,
 * and the material name and database.
 */
namespace galtaNo.ExcelMaterials
{
  public class MaterialData
  {
    public string BodyName { get; set; }
    public string PartName { get; set; }
    public string ReferencedConfiguration { get; set; }
    public string MaterialDatabase { get; set; }
    public string MaterialName { get; set; }
    public string PartPath { get; set; }
  }
}
