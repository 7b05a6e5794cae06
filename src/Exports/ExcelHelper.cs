/*
 * Builds Excel workbooks in memory and returns them as byte arrays, taking each data cell's value
 * from a callback given a zero-based row and column offset. One overload opens an existing .xlsx
 * template, repeats one styled row down a sheet and fills it. The other creates a new .xls sheet
 * with a merged title, a bordered header row and bordered data rows. Both work synchronously and
 * wrap the bytes in a completed Task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Zalvotia.Abp.ExcelTool.Exports
{
    public class ExcelHelper
    {
        /// <summary>
        /// sheetIndex, beginRow and beginCol are zero-based, and the filled block starts at
        /// beginRow and beginCol; for example, beginRow 3 with rowCount 2 fills rows 3 and 4. The
        /// file is only read into the workbook here, and the filled copy goes to the returned
        /// bytes.
        /// </summary>
        public static Task<byte[]> GetExportDataAsync(string excelFile, int sheetIndex, int beginRow,int rowCount, int beginCol, int colCount, Func<int, int, object> cellValueCallback)
        {
            using FileStream file = new(excelFile, FileMode.Open, FileAccess.ReadWrite);
            var workbook = new NPOI.XSSF.UserModel.XSSFWorkbook(file);
            var sheet = workbook.GetSheetAt(sheetIndex);
            //复制一行作为模版行
            var templateRow = sheet.GetRow(beginRow) ?? sheet.CreateRow(beginRow);
            // Starting at 1 keeps the template itself as the first data row. With rowCount 0 or 1,
            // no copy is made.
            for (int i = 1; i < rowCount; i++)
            {
                templateRow.CopyRowTo(i + beginRow);
            }
            //设置数据行
            for (int i = 0; i < rowCount; i++)
            {
                // Reuses the template row and its copies, so their styles stay.
                var row = sheet.GetRow(i + beginRow);
                for (int j = 0; j < colCount; j++)
                {
                    var value = cellValueCallback(i, j);
                    // A null leaves the cell as it is, so the template's content in that cell
                    // stays.
                    if (value == null)
                        continue;
                    var cell = row.GetCell(j + beginCol) ?? row.CreateCell(j + beginCol);
                    // Matching is on the simple type name, so only int and double become numeric
                    // cells. Long, decimal, DateTime and all other types are written as text.
                    switch (value.GetType().Name)
                    {
                        case "Int32":
                            cell.SetCellValue(Convert.ToInt32(value));
                            break;
                        case "Double":
                            cell.SetCellValue(Convert.ToDouble(value));
                            break;
                        default:
                            cell.SetCellValue(value.ToString());
                            break;
                    }
                }
            }
            using (var ms = new MemoryStream())
            {
                workbook.Write(ms,true);
                ms.Seek(0, SeekOrigin.Begin);
                var data = ms.ToArray();
                ms.Close();
                workbook.Close();
                return Task.FromResult(data);
            }
            
        }
        /// <summary>
        /// Row 0 holds the title, row 1 holds the headers and data starts at row 2, so the sheet
        /// has rowCount + 2 rows. The callback's column index is the position in columns.
        /// </summary>
        public static Task<byte[]> GetExportDataAsync(string title, List<Column> columns, int rowCount, Func<int, int, object> cellValueCallback, Action<NPOI.SS.UserModel.ISheet> afterFunc = null)
        {
            var workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
            var sheet = workbook.CreateSheet("sheet1");
            var row = sheet.CreateRow(0);
            var cell = row.CreateCell(0);
            cell.SetCellValue(title);
            var cellStyle = workbook.CreateCellStyle();
            var font = workbook.CreateFont();
            // FontHeight counts twentieths of a point, so 340 gives a 17-point title.
            font.FontHeight = 340;
            cellStyle.SetFont(font);
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cell.CellStyle = cellStyle;
            // Merges the title across every header column, so its centring spans the whole table
            // width; a single column needs no merge.
            if (columns.Count > 1)
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columns.Count - 1));

            var cellTitleStyle = workbook.CreateCellStyle();
            cellTitleStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellTitleStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellTitleStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellTitleStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellTitleStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;


            var columnHeader = sheet.CreateRow(1);
            for (int i = 0; i < columns.Count; i++)
            {
                var column = columns[i];
                var headerCell = columnHeader.CreateCell(i);
                headerCell.SetCellValue(column.Title);
                headerCell.CellStyle = cellTitleStyle;
                // Widths are in 1/256 of a character, so Width 4 gives 2000 units, about 7.8
                // characters.
                sheet.SetColumnWidth(i, column.Width * 500);
            }
            int beginRow = 2;
            int beginCol = 0;
            int colCount = columns.Count;
            for (int i = 0; i < rowCount; i++)
            {
                var dataRow = sheet.CreateRow(i + beginRow);
                for (int j = 0; j < colCount; j++)
                {
                    var value = cellValueCallback(i, j);
                    if (value == null)
                        continue;

                    var dataCell = dataRow.CreateCell(j + beginCol);
                    switch (value.GetType().Name)
                    {
                        case "Int32":
                            dataCell.SetCellValue(Convert.ToInt32(value));
                            break;
                        case "Double":
                            dataCell.SetCellValue(Convert.ToDouble(value));
                            break;
                        default:
                            dataCell.SetCellValue(value.ToString());
                            break;
                    }
                    // Data cells share the bordered header style. A null value creates no cell, so
                    // that position has no border.
                    dataCell.CellStyle = cellTitleStyle;
                }

            }
            // Runs after every row is filled and before writing, so its changes to the sheet
            // appear in the bytes.
            if (afterFunc != null) afterFunc(sheet);

            using (var ms = new MemoryStream())
            {
                workbook.Write(ms, false);
                ms.Seek(0, SeekOrigin.Begin);
                var data = ms.ToArray();
                ms.Close();
                workbook.Close();
                return Task.FromResult(data);
            }
        }
        /// <summary>
        /// Title is the header text, and Width is multiplied by 500 to set the column width.
        /// </summary>
        public class Column
        {
            public string Title { get; set; }
            public int Width { get; set; }
        }
    }
}
