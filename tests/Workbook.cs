/*
 * Builds spreadsheet input for tests. Sheet records each name and its rows in order, and ToStream
 * writes them all into a new HSSF workbook each time it is called. ToStream returns the result as
 * a MemoryStream at position 0, ready to read. Row only collects its cells into an array, so
 * sheets can be written as lists of Row calls.
 */
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Game.Tests
{
    /// <summary>
    /// Builds an .xls workbook in memory: each sheet is a name and its rows, each cell a string,
    /// a number, a bool or null (left blank).
    /// </summary>
    public class Workbook
    {
        /// <summary>
        /// Sheets keep the order in which they were added, and repeated names are not checked here.
        /// </summary>
        private readonly List<KeyValuePair<string, object[][]>> m_sheets = new List<KeyValuePair<string, object[][]>>();

        public Workbook Sheet(string name, params object[][] rows)
        {
            m_sheets.Add(new KeyValuePair<string, object[][]>(name, rows));
            return this;
        }

        public MemoryStream ToStream()
        {
            var book = new HSSFWorkbook();
            foreach (var sheet in m_sheets)
            {
                ISheet s = book.CreateSheet(sheet.Key);
                for (int r = 0; r < sheet.Value.Length; r++)
                {
                    // Spreadsheet row r is array entry r, so an empty Row() still produces an
                    // empty row.
                    IRow row = s.CreateRow(r);
                    for (int c = 0; c < sheet.Value[r].Length; c++)
                    {
                        object v = sheet.Value[r][c];
                        if (v == null)
                        {
                            // Null cells are skipped, and later cells keep their column index c,
                            // so the gap shows as a blank cell.
                            continue;
                        }
                        ICell cell = row.CreateCell(c);
                        if (v is string)
                        {
                            cell.SetCellValue((string)v);
                        }
                        else if (v is bool)
                        {
                            cell.SetCellValue((bool)v);
                        }
                        else
                        {
                            // Any other value, such as an int, long or decimal, is written as a
                            // double. A value that is not IConvertible makes Convert throw here.
                            cell.SetCellValue(System.Convert.ToDouble(v));
                        }
                    }
                }
            }
            var stream = new MemoryStream();
            // Passing true leaves the MemoryStream open, and rewinding to 0 lets the reader start
            // at the first byte.
            book.Write(stream, true);
            stream.Position = 0;
            return stream;
        }

        public static object[] Row(params object[] cells)
        {
            return cells;
        }
    }
}
