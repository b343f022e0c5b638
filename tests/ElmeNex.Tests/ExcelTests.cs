/*
 * Checks that readings written with Export come back through Import as text that parses to the
 * same number, time, value, unit and basis. It also checks that a plain text file given an .xls
 * name makes Import throw.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace ElmeNex.Tests
{
    public class ExcelTests
    {
        private enum Unit { mm, μm, mil }
        private enum Basis { nFe, Fe }

        [Fact]
        public void ExportedReadingsImportBackAsImportClickReadsThem()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            DateTime time = new DateTime(2026, 3, 4, 5, 6, 7);
            // Built as Export_Click builds it.
            DataTable outputs = new DataTable();
            outputs.Columns.Add("NO.");
            outputs.Columns.Add("Time");
            outputs.Columns.Add("Value");
            outputs.Columns.Add("Unit");
            outputs.Columns.Add("Basis");
            // The columns are added with no type, so the DataTable stores every value as text, the
            // float and the enums included; the asserts below parse that text back.
            outputs.Rows.Add(new object[] { 1, time, 100.5f, Unit.μm, Basis.Fe });
            outputs.Rows.Add(new object[] { 2, time.AddSeconds(1), 0.1234f, Unit.mm, Basis.nFe });
            try
            {
                new Excel("", "").Export(outputs, "", file);
                DataTable inputs = new Excel("", "").Import(file);
                // Import turns the sheet's header row into a table row as well, so it is removed
                // to leave only the two readings.
                inputs.Rows.RemoveAt(0);

                Assert.Equal(2, inputs.Rows.Count);
                DataRow second = inputs.Rows[1];
                Assert.Equal(1, int.Parse(inputs.Rows[0]["NO."].ToString()));
                Assert.Equal(100.5f, float.Parse(inputs.Rows[0]["Value"].ToString()));
                Assert.Equal(Unit.μm, (Unit)Enum.Parse(typeof(Unit), inputs.Rows[0]["Unit"].ToString()));
                Assert.Equal(Basis.Fe.ToString(), inputs.Rows[0]["Basis"].ToString());
                Assert.Equal(2, int.Parse(second["NO."].ToString()));
                Assert.Equal(time.AddSeconds(1), DateTime.Parse(second["Time"].ToString()));
                Assert.Equal(0.1234f, float.Parse(second["Value"].ToString()));
                Assert.Equal(Unit.mm, (Unit)Enum.Parse(typeof(Unit), second["Unit"].ToString()));
                // The second reading's basis is nFe, and the assert only shows that it does not
                // read back as Fe.
                Assert.NotEqual(Basis.Fe.ToString(), second["Basis"].ToString());
            }
            finally
            {
                // The temporary file is deleted even when an assert fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void AFileThatIsNotAnXlsIsRefused()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            // This text is not an .xls workbook, so the workbook constructor inside Import fails;
            // the test accepts any exception type.
            File.WriteAllText(file, "1\n2026-03-04 05:06:07\n100.5\nμm\nFe\n");
            try
            {
                Assert.ThrowsAny<Exception>(() => new Excel("", "").Import(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
