/*
 * Pairs a document path with lists of material rows grouped by a string key; the dictionary starts
 * empty.
 */
using System.Collections.Generic;

namespace galtaNo.ExcelMaterials
{
  public class DocumentMaterials
  {
    public string DocumentPath { get; set; }
    public Dictionary<string, List<MaterialData>> MaterialsData { get; set; } = new Dictionary<string, List<MaterialData>>();
  }
}
