/*
 * Both exports read the same jagged array through an (i, j) callback that returns the value for
 * data row i and column j. The template path comes from the first command-line argument when one
 * is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalvotia.Abp.ExcelTool.Exports;

// Writes a new .xls table and a filled copy of an .xlsx template, then prints both paths.
object[][] rows =
{
    new object[] { "Apples", 3, 1.25 },
    new object[] { "Pears", 12, null },
    new object[] { "Plums", 7, 0.4 },
};
var columns = new List<ExcelHelper.Column>
{
    new() { Title = "Item", Width = 10 },
    new() { Title = "Quantity", Width = 5 },
    new() { Title = "Price", Width = 5 },
};

var table = Path.Combine(AppContext.BaseDirectory, "fruit.xls");
File.WriteAllBytes(table, await ExcelHelper.GetExportDataAsync("Fruit", columns, rows.Length, (i, j) => rows[i][j]));
Console.WriteLine(table);

var template = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "template.xlsx");
var filled = Path.Combine(AppContext.BaseDirectory, "fruit.xlsx");
// Fills rows.Length rows by three columns of the template, starting at row 1, column 0.
File.WriteAllBytes(filled, await ExcelHelper.GetExportDataAsync(template, 0, 1, rows.Length, 0, 3, (i, j) => rows[i][j]));
Console.WriteLine(filled);
