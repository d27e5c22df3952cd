// Replacement for the EXCEL_API templates library: writes and reads .xls workbooks through NPOI.
// Positions are "column-row", e.g. "B-5".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace EXCEL_API.Templates
{
    public class ExcelTemplate
    {
        public SheetTemplate[] Sheets { get; set; }

        /// <summary>Writes a workbook with one sheet per template: key cells, headers and one row per item.</summary>
        public void Render2(string path)
        {
            var workbook = new HSSFWorkbook();
            for (int s = 0; s < Sheets.Length; s++)
            {
                var template = Sheets[s];
                var sheet = workbook.CreateSheet(template.SheetName);
                if (template.IsLastActiveSheet)
                    workbook.SetActiveSheet(s);
                foreach (var key in template.CustomData ?? new KeyDataTemplate[0])
                {
                    SetCell(sheet, key.HeaderPos, key.HeaderValue, key.HeaderAutoFit);
                    SetCell(sheet, key.DataPos, key.DataValue, key.DataAutoFit);
                }
                var table = template.Table;
                if (table == null)
                    continue;
                var first = Position.Parse(table.FirstDataCell);
                foreach (var header in table.Headers)
                {
                    SetCell(sheet, header.Position, header.Value, false);
                    var style = workbook.CreateCellStyle();
                    style.DataFormat = workbook.CreateDataFormat().GetFormat(header.NumberFormat ?? "General");
                    int row = first.Row, column = Position.Parse(header.Position).Column;
                    foreach (var item in table.RowsData ?? new object[0])
                    {
                        var cell = CellUtil.GetCell(CellUtil.GetRow(row++, sheet), column);
                        cell.CellStyle = style;
                        cell.SetCellValue(header.ValueGetter(item));
                    }
                }
            }
            using (var stream = File.Create(path))
                workbook.Write(stream);
        }

        /// <summary>
        /// Reads each template's sheet back: the rows below FirstDataCell until an empty one, each a
        /// new T filled through the headers' ValueSetters ("" for an empty cell).
        /// </summary>
        public void SetRowsDataFromSource<T>(string path) where T : new()
        {
            IWorkbook workbook;
            using (var stream = File.OpenRead(path))
                workbook = WorkbookFactory.Create(stream);
            var formatter = new DataFormatter();
            foreach (var template in Sheets)
            {
                var sheet = workbook.GetSheet(template.SheetName) ?? throw new Exception($"Sheet {template.SheetName} not found in {path}");
                var rows = new List<T>();
                for (int r = Position.Parse(template.Table.FirstDataCell).Row; ; r++)
                {
                    var values = new List<string>();
                    foreach (var header in template.Table.Headers)
                        values.Add(formatter.FormatCellValue(sheet.GetRow(r)?.GetCell(Position.Parse(header.Position).Column)));
                    if (values.TrueForAll(string.IsNullOrEmpty))
                        break;
                    var item = new T();
                    for (int h = 0; h < values.Count; h++)
                        template.Table.Headers[h].ValueSetter(item, values[h]);
                    rows.Add(item);
                }
                template.Table.RowsData = rows;
            }
        }

        private static void SetCell(ISheet sheet, string position, string value, bool autoFit)
        {
            var at = Position.Parse(position);
            CellUtil.GetCell(CellUtil.GetRow(at.Row, sheet), at.Column).SetCellValue(value);
            if (autoFit)
                sheet.AutoSizeColumn(at.Column);
        }

        /// <summary>"B-5" is column 1, row 4, counted from zero.</summary>
        private struct Position
        {
            public int Column;
            public int Row;

            public static Position Parse(string text)
            {
                var parts = text.Split('-');
                int column = 0;
                foreach (char c in parts[0].ToUpperInvariant())
                    column = column * 26 + c - 'A' + 1;
                return new Position { Column = column - 1, Row = int.Parse(parts[1]) - 1 };
            }
        }
    }

    public class SheetTemplate
    {
        public string SheetName { get; set; }
        public bool IsLastActiveSheet { get; set; }
        public KeyDataTemplate[] CustomData { get; set; }
        public TableTemplate Table { get; set; }
    }

    public class KeyDataTemplate
    {
        public string HeaderPos { get; set; }
        public string HeaderValue { get; set; }
        public string DataPos { get; set; }
        public string DataValue { get; set; }
        public bool HeaderAutoFit { get; set; }
        public bool DataAutoFit { get; set; }
    }

    public class TableTemplate
    {
        public string FirstDataCell { get; set; }
        public TableHeaderTemplate[] Headers { get; set; }
        public IEnumerable RowsData { get; set; }
    }

    public class TableHeaderTemplate
    {
        public string Position { get; set; }
        public string Value { get; set; }
        public string NumberFormat { get; set; }
        public Func<object, string> ValueGetter { get; set; }
        public Action<object, string> ValueSetter { get; set; }
    }
}
