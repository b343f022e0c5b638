using System.Data;
using System.IO;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ElmeNex
{
    /// <summary>
    /// Writes a table to an .xls workbook of one sheet and reads the first sheet of one back.
    /// Every cell is written and read as text.
    /// </summary>
    public class Excel
    {
        private readonly string author;
        private readonly string title;

        public Excel(string author, string title)
        {
            this.author = author;
            this.title = title;
        }

        /// <summary>
        /// The first row holds the column names and each table row follows. An empty sheetName
        /// leaves the sheet its default name. An existing file is replaced.
        /// </summary>
        public void Export(DataTable table, string sheetName, string fileName)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            SummaryInformation summary = PropertySetFactory.CreateSummaryInformation();
            summary.Author = author;
            summary.Title = title;
            workbook.SummaryInformation = summary;
            ISheet sheet = sheetName == "" ? workbook.CreateSheet() : workbook.CreateSheet(sheetName);
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < table.Columns.Count; c++)
                header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
            for (int r = 0; r < table.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < table.Columns.Count; c++)
                    row.CreateCell(c).SetCellValue(table.Rows[r][c].ToString());
            }
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                workbook.Write(fs);
        }

        /// <summary>
        /// Columns are named after the first row's cells, and every row of the sheet, the first
        /// included, becomes a table row.
        /// </summary>
        public DataTable Import(string fileName)
        {
            DataTable table = new DataTable();
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                ISheet sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                IRow header = sheet.GetRow(sheet.FirstRowNum);
                for (int c = 0; c < header.LastCellNum; c++)
                    table.Columns.Add(header.GetCell(c)?.ToString() ?? "");
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row == null)
                        continue;
                    DataRow dataRow = table.NewRow();
                    for (int c = 0; c < table.Columns.Count; c++)
                        dataRow[c] = row.GetCell(c)?.ToString() ?? "";
                    table.Rows.Add(dataRow);
                }
            }
            return table;
        }
    }
}
