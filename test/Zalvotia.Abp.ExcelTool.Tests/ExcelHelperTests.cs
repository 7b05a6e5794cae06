/*
 * Reads each export's bytes back into a workbook with WorkbookFactory and checks its cells, merged
 * regions, widths and styles. The new-table test expects a merged title in row 0, headers in row 1
 * and data from row 2. The template test writes a small .xlsx to disk, fills it, and expects the
 * rows below the block to move down. Both tests share Rows and AssertBlock, which checks the same
 * values wherever the block starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using Zalvotia.Abp.ExcelTool.Exports;

namespace Zalvotia.Abp.ExcelTool.Tests
{
    public class ExcelHelperTests
    {
        private static readonly object[][] Rows =
        {
            new object[] { "a", 1, 1.5 },
            new object[] { 2L, null, 3m },
        };

        // Checks Rows at the block: int and double are numeric, long and decimal text, null unset.
        private static void AssertBlock(ISheet sheet, int beginRow, int beginCol)
        {
            var first = sheet.GetRow(beginRow);
            Assert.Equal("a", first.GetCell(beginCol).StringCellValue);
            Assert.Equal(1, first.GetCell(beginCol + 1).NumericCellValue);
            Assert.Equal(1.5, first.GetCell(beginCol + 2).NumericCellValue);
            var second = sheet.GetRow(beginRow + 1);
            Assert.Equal(CellType.String, second.GetCell(beginCol).CellType);
            Assert.Equal("2", second.GetCell(beginCol).StringCellValue);
            Assert.Null(second.GetCell(beginCol + 1));
            Assert.Equal("3", second.GetCell(beginCol + 2).StringCellValue);
        }

        [Fact]
        public async Task NewTableHasMergedTitleHeadersAndBorderedRows()
        {
            var columns = new List<ExcelHelper.Column>
            {
                new() { Title = "A", Width = 10 }, new() { Title = "B", Width = 5 }, new() { Title = "C", Width = 5 },
            };
            // The last callback receives the sheet after the table is written, so the row it adds
            // at index 9 must survive in the output.
            var bytes = await ExcelHelper.GetExportDataAsync("Report", columns, Rows.Length, (i, j) => Rows[i][j],
                s => s.CreateRow(9).CreateCell(0).SetCellValue("after"));

            var sheet = WorkbookFactory.Create(new MemoryStream(bytes)).GetSheetAt(0);
            Assert.Equal("Report", sheet.GetRow(0).GetCell(0).StringCellValue);
            // The row 0 title merges across as many columns as are given: three columns give
            // A1:C1.
            Assert.Equal("A1:C1", sheet.GetMergedRegion(0).FormatAsString());
            Assert.Equal(new[] { "A", "B", "C" }, new[] { 0, 1, 2 }.Select(c => sheet.GetRow(1).GetCell(c).StringCellValue));
            // Width is scaled before it is set: a Width of 10 comes out as 5000.
            Assert.Equal(5000, sheet.GetColumnWidth(0));
            AssertBlock(sheet, 2, 0);
            // Row 3, column 2 is the last cell of the last data row (2 + Rows.Length - 1).
            Assert.Equal(BorderStyle.Thin, sheet.GetRow(3).GetCell(2).CellStyle.BorderBottom);
            Assert.Equal("after", sheet.GetRow(9).GetCell(0).StringCellValue);

            // A single column has no title to merge across.
            var single = await ExcelHelper.GetExportDataAsync("One", columns.Take(1).ToList(), 1, (i, j) => "v");
            Assert.Equal("v", WorkbookFactory.Create(new MemoryStream(single)).GetSheetAt(0).GetRow(2).GetCell(0).StringCellValue);
        }

        [Fact]
        public async Task TemplateIsFilledAndRowsBelowMoveDown()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var template = new XSSFWorkbook())
            {
                var s = template.CreateSheet();
                s.CreateRow(0).CreateCell(1).SetCellValue("Head");
                var thick = template.CreateCellStyle();
                thick.BorderBottom = BorderStyle.Thick;
                s.CreateRow(1).CreateCell(1).CellStyle = thick;
                s.CreateRow(2).CreateCell(1).SetCellValue("Total");
                using var fs = File.Create(path);
                template.Write(fs);
            }
            try
            {
                // The block starts at row 1, column 1 and spans three rows by three columns; row
                // index 2 is past the end of Rows, so the callback returns "z".
                var bytes = await ExcelHelper.GetExportDataAsync(path, 0, 1, Rows.Length + 1, 1, 3,
                    (i, j) => i < Rows.Length ? Rows[i][j] : "z");

                var sheet = WorkbookFactory.Create(new MemoryStream(bytes)).GetSheetAt(0);
                Assert.Equal("Head", sheet.GetRow(0).GetCell(1).StringCellValue);
                AssertBlock(sheet, 1, 1);
                Assert.Equal("z", sheet.GetRow(3).GetCell(3).StringCellValue);
                // Row 2 was not in the template, so its thick border shows that the inserted rows
                // take the style of the template row where the block starts.
                Assert.Equal(BorderStyle.Thick, sheet.GetRow(2).GetCell(1).CellStyle.BorderBottom);
                // Total moves from row 2 to row 4, because three rows starting at row 1 need two
                // inserted rows.
                Assert.Equal("Total", sheet.GetRow(4).GetCell(1).StringCellValue);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
