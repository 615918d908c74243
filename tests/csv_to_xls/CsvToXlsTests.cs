/*
 * Runs csv_to_xls.exe as a child process, or its converter class in process, on CSV files written
 * to a fresh temp folder. It then opens the resulting workbook with the Open XML SDK to check
 * sheet names, header strings and typed data cells. One test calls the CSV reader directly to
 * check quoted fields that span lines, and another checks the usage path when too few arguments
 * are given.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace tests.csv_to_xls
{
    // csv_to_xls.exe as DataUploadForm runs it: a folder of CSV files becomes one sheet per file.
    public class CsvToXlsTests
    {
        private static (int exitCode, string output) run_exe(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "csv_to_xls.exe");
            // Each argument is wrapped in double quotes, so folder paths and the schema text,
            // which contains spaces and commas, reach the program as single arguments.
            var psi = new ProcessStartInfo(exe, string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var p = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, because waiting first
                // could block once the child fills the redirected pipe.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output);
            }
        }

        [Fact]
        public void Converts_each_csv_to_a_sheet_with_typed_cells()
        {
            var dir = Path.Combine(Path.GetTempPath(), "csv_to_xls_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "voltage.csv"), "time,volt,count,name\n2024-05-01 10:00:00,3.251,12,abc\n");
            File.WriteAllText(Path.Combine(dir, "alarm.csv"), "code,level\nA1,2\n");
            var xlsx = Path.Combine(dir, "out.xlsx");

            // The arguments are the CSV folder, the output path, the file names in sheet order,
            // and a type description for the voltage file only: time as datetime, volt as number
            // and count as digit, with name left untyped.
            var (exitCode, _) = run_exe(dir, xlsx, "voltage,alarm", "{rec_name: voltage, [time: datetime, volt: number, count: digit]}");

            Assert.Equal(0, exitCode);
            using (var doc = SpreadsheetDocument.Open(xlsx, false))
            {
                var wb = doc.WorkbookPart;
                // Header cells hold indexes into the shared string table, so the table is listed
                // once and each header cell is looked up by the number in its CellValue.
                var shared = wb.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
                var sheets = wb.Workbook.Sheets.Elements<Sheet>().ToList();
                Assert.Equal(new[] { "voltage", "alarm" }, sheets.Select(s => s.Name.Value));

                var rows = ((WorksheetPart)wb.GetPartById(sheets[0].Id)).Worksheet.Descendants<Row>().ToList();
                var header = rows[0].Elements<Cell>().Select(c => shared[int.Parse(c.CellValue.Text)]);
                Assert.Equal(new[] { "time", "volt", "count", "name" }, header);
                var data = rows[1].Elements<Cell>().ToList();
                // A datetime cell is stored as an OLE Automation date number; parsing with the
                // invariant culture keeps the decimal separator independent of the machine's
                // locale.
                Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), DateTime.FromOADate(double.Parse(data[0].CellValue.Text, System.Globalization.CultureInfo.InvariantCulture)));
                Assert.Equal("3.251", data[1].CellValue.Text);
                Assert.Equal("12", data[2].CellValue.Text);
                // The untyped name column is checked through InnerText, so it must be stored as
                // inline text; a shared string cell would give its index number instead.
                Assert.Equal("abc", data[3].InnerText);

                var alarmRows = ((WorksheetPart)wb.GetPartById(sheets[1].Id)).Worksheet.Descendants<Row>().ToList();
                // Row index 1 skips the header, so only the alarm data row is compared.
                Assert.Equal(new[] { "A1", "2" }, alarmRows[1].Elements<Cell>().Select(c => c.InnerText));
            }
        }

        [Fact]
        public void Epplus_conversion_releases_its_output_file()
        {
            var dir = Path.Combine(Path.GetTempPath(), "csv_to_xls_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "alarm.csv"), "code,level\nA1,2\n");
            var xlsx = Path.Combine(dir, "out.xlsx");

            Assert.Equal(1, new global::csv_to_xls.csvToXls().convert_epplus(dir, xlsx, "alarm"));
            // Opening with FileShare.None throws if the converter still holds the workbook open,
            // and a non-zero length shows content was written.
            using (var fs = new FileStream(xlsx, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.True(fs.Length > 0);
        }

        [Fact]
        public void A_quoted_field_keeps_its_line_break()
        {
            var csv = Path.GetTempFileName();
            // The second field is quoted and holds a newline, so the first record spans two
            // physical lines; splitting by line would yield three records instead of two.
            File.WriteAllText(csv, "code,\"first\nsecond\",2\nA2,x,3\n");

            var records = Unosquare.Utils.csvReader.Read(csv);

            Assert.Equal(2, records.Count);
            Assert.Equal(new[] { "code", "first\nsecond", "2" }, records[0]);
            Assert.Equal(new[] { "A2", "x", "3" }, records[1]);
        }

        [Fact]
        public void Fewer_than_two_arguments_print_usage_and_exit_minus_two()
        {
            var (exitCode, output) = run_exe("only_one");

            // Only the low byte of the exit codes is compared, so -2 matches whether the process
            // reports it as -2 or as 254.
            Assert.Equal(-2 & 0xFF, exitCode & 0xFF);
            Assert.Contains("Usage:", output);
        }
    }
}
