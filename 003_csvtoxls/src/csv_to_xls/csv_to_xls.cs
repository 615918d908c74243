/*
 * Converts the .csv files of one folder into the worksheets of one Excel workbook, in either of
 * two ways. Both converters first list the folder's files, reorder them by orderList and delete
 * any existing output file. convert_epplus builds an OfficeOpenXml package with one sheet per file
 * and loads each file whole into memory. convert_openxml makes a first pass that counts each
 * file's data rows and takes its header. It then reads each file again line by line, splits it
 * into sheets of at most sheetMaxRowNum rows, and types each cell by the recMemberTypeList rule
 * that matches its header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Unosquare.Utils;

using OfficeOpenXml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace csv_to_xls {
    public class csvToXls {
        /// <summary>
        /// Number of data rows written to one worksheet before convert_openxml starts the next
        /// sheet of the same file; the header row repeated on top of each sheet is not counted.
        /// </summary>
        const int sheetMaxRowNum = 1000000;

        /*------------------------------------------------------------------------------------------
        使用epplus.dll 生成Excel
        -------------------------------------------------------------------------------------------*/
        public int convert_epplus(string csvFolderPath, string excelFileName, string orderList) {
            IEnumerable<FileInfo> allFiles = get_all_csv_files(csvFolderPath);
            allFiles = build_order_list(allFiles, orderList);
            // An existing output file must be removed first; if deletion throws, no workbook is
            // built and -1 is returned.
            if (del_file(excelFileName) < 0) {
                return -1;
            }

            int count = 0;
            // The package writes into this FileStream, which FileMode.Create truncates; the
            // workbook content only reaches it through package.Save below.
            using (FileStream fs = new FileStream(excelFileName, FileMode.Create))
            using (ExcelPackage package = new ExcelPackage(fs)) {
                foreach (var fi in allFiles) {
                    try {
                        string strSheetName = Path.GetFileNameWithoutExtension(fi.FullName);
                        var ws = package.Workbook.Worksheets.Add(strSheetName);
                        // Zero-length files still get an empty worksheet and are counted; only
                        // non-empty files get the date format and the data.
                        if (fi.Length > 0) {
                            // 设置datetime列的显示格式
                            ws.Column(1).Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";

                            csv_file_to_work_sheet_epplus(fi, ws, fs);
                            ws.Column(1).AutoFit();
                        }
                        // count only counts files whose worksheet was added and loaded without an
                        // exception, so the result can be lower than the number of csv files.
                        count++;
                        Console.WriteLine(count);
                    }
                    catch (Exception) {
                        continue;
                    }
                }

                try {
                    Console.WriteLine(int.MaxValue);
                    package.Save();
                }
                catch (Exception) {
                    // A failed save returns 0 even when worksheets were added.
                    count = 0;
                }
                fs.Position = 0;
            }

            return count;
        }


        /*-----------------------------------------------------------------------------------------------------
        使用OpenXml.dll 生成Excel文件，openxml.dll 库提供的api较为底层，
        已将生成Excel文件的代码写成helper类，csvToXls类中只提供csv文件到 worksheet 的Excel格式转换
        ----------------------------------------------------------------------------------------------------*/
        public int convert_openxml(string csvFolderPath, string excelFileName, string orderList, List<recMemberTypeList> recTypeListList) {
            IEnumerable<FileInfo> allFiles = get_all_csv_files(csvFolderPath);
            allFiles = build_order_list(allFiles, orderList);
            if (del_file(excelFileName) < 0) {
                return -1;
            }

            // Materialized once so the same list is enumerated again by build_csv_info_list and
            // not rebuilt.
            IList<FileInfo> fiList = allFiles as IList<FileInfo> ?? allFiles.ToList();
            // Each tuple holds the file, its number of lines after the header, and its header
            // cells; files with no lines at all are left out and get no sheet.
            List<Tuple<FileInfo, int, List<string>>> lines_list = build_csv_info_list(fiList);
            UInt32 uiTabelCount = 0;
            // Sum over the files of ceil(dataRows / sheetMaxRowNum), used only for the log line; a
            // file with zero data rows adds 0 here, though it still gets one sheet below.
            int iAllSheetCount = lines_list.Sum(x => (int) Math.Ceiling(x.Item2/(float) sheetMaxRowNum));

            Console.WriteLine("{0}, all_sheets_num", iAllSheetCount);

            using (SpreadsheetDocument document = SpreadsheetDocument.Create(excelFileName, SpreadsheetDocumentType.Workbook)) {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                WriteLargeExcelFileEfficiently.openXmlWriterHelper helper = new WriteLargeExcelFileEfficiently.openXmlWriterHelper();
                helper.saveCustomStylesheet(workbookPart);

                // 创建Excel的名为workbook的WorkbookPart部分
                Workbook workBookPart = workbookPart.Workbook = new Workbook();
                // 在Excel的名为workbook的WorkbookPart部分下添加容器Sheets
                Sheets sheets = workBookPart.AppendChild(new Sheets());

                foreach (var fiLines in lines_list) {
                    FileInfo fi = fiLines.Item1;
                    // One reader per file is shared by all of that file's sheets, so each sheet
                    // picks up where the previous one stopped; it is closed after the file's last
                    // sheet.
                    StreamReader reader = new StreamReader(fi.FullName, Encoding.Default);
                    // The header was already captured in build_csv_info_list; reading past it here
                    // makes the first data line land below the written header.
                    reader.ReadLine(); // skip header (maybe empty)

                    List<string> strHeaderList = fiLines.Item3;
                    // Example: 2,500,000 data rows give ceil(2.5) = 3 sheets; 0 data rows give 0,
                    // but the name list always starts with the root name, so one sheet is still
                    // written.
                    int sheetCount = (int)Math.Ceiling(fiLines.Item2 / (float) sheetMaxRowNum); 

                    string strRootName = Path.GetFileNameWithoutExtension(fi.FullName);
                    List<string> strTypeList = create_col_type_list(recTypeListList, strRootName, strHeaderList);

                    // Extra sheets take the file name plus a counter in angle brackets, e.g.
                    // orders, orders<1>, orders<2>.
                    List<string> strSheetNameList = new List<string>() {strRootName};
                    for (int i = 1; i < sheetCount; i++) {
                        strSheetNameList.Add(string.Format("{0}<{1}>", strRootName, i));
                    }

                    foreach (string strSheetName in strSheetNameList) {
                        // 添加当前csv内容在Excel中的worksheet
                        WorksheetPart workSheetPart = workbookPart.AddNewPart<WorksheetPart>();
                        // uiTabelCount is incremented before the call, so sheet ids run 1, 2, 3,
                        // ... across all files in list order.
                        Sheet sheetOne = helper.create_work_sheet(workbookPart, workSheetPart, uiTabelCount += 1, strSheetName);
                        sheets.Append(new OpenXmlElement[] {sheetOne});

                        using (OpenXmlWriter writer = OpenXmlWriter.Create(workSheetPart)) {
                            writer.WriteStartElement(new Worksheet());
                            writer.WriteStartElement(new SheetData());
                            // rowFlag counts the data lines written to this sheet, blank lines
                            // included.
                            int rowFlag = 0;
                            string str;

                            // begin of write to Excel file
                            // writer row has self done
                            open_xml_write_header(helper, writer, strHeaderList);
                            while ((str = reader.ReadLine()) != null) {
                                openxml_write_line(helper, writer, strTypeList, str);
                                // Breaking at sheetMaxRowNum leaves the reader on the next unread
                                // line for the next sheet; if the reader runs out first, later
                                // sheets of the file hold only the header.
                                if ((++rowFlag) >= sheetMaxRowNum) // 当一个sheet数据达到该数时，新建下一sheet
                                {
                                    break;
                                }
                            }
                            // 结束创建Excel的名为workbook的WorkbookPart部分下的WorkSheet子部分
                            writer.WriteEndElement();
                            // 结束创建Excel的名为workbook的WorkbookPart部分下的容器sheets
                            writer.WriteEndElement();

                            writer.Close();
                        }

                        Console.WriteLine("{0}, sheet_count, {1}", uiTabelCount, strSheetName);
                    }

                    reader.Close();
                }

                // Called once, after every sheet is written and before the document is disposed,
                // which writes the package to excelFileName.
                helper.createShareStringPart(workbookPart); // share strings
            }

            // Reaching this point always returns 0; only a failed delete of the output returns -1,
            // and exceptions while reading or writing propagate to the caller.
            return 0; // successs
        }

        private static void open_xml_write_header(WriteLargeExcelFileEfficiently.openXmlWriterHelper helper,
            OpenXmlWriter writer, List<string> strHeaderList) {
            // Header cells are written as shared strings with style index 1.
            writer.WriteStartElement(new Row());
            foreach (var strHeader in strHeaderList) {
                var attribs = new OpenXmlAttribute[] {new OpenXmlAttribute("s", null, "1")}.ToList();
                helper.writeCellValueSax(writer, strHeader, CellValues.SharedString, attribs);
            }
            writer.WriteEndElement();
        }

        private static void openxml_write_line(WriteLargeExcelFileEfficiently.openXmlWriterHelper helper,
            OpenXmlWriter writer, List<string> strTypeList, string strLine) {
            // Each physical line is parsed on its own by csvReader.parseLine, which handles quoted
            // fields and doubled quotes within that line.
            csvReader.csvRecord rec = csvReader.parseLine(strLine);
            writer.WriteStartElement(new Row());
            for (int colIndex = 0; colIndex < rec.Count; colIndex++) {
                // Columns past the end of the type list fall back to "string", so a record with
                // more fields than headers still writes every field.
                string strType = colIndex >= strTypeList.Count ? "string" : strTypeList[colIndex];
                string cell = rec[colIndex];
                // Type names other than the three listed go to the string writer; each typed
                // writer falls back to an inline string when the text does not parse.
                switch (strType) {
                    case "datetime":
                        try_write_open_xml_datetime(helper, writer, cell);
                        break;
                    case "number":
                        try_write_open_xml_decimal(helper, writer, cell);
                        break;
                    case "digit":
                        try_write_open_xml_digit(helper, writer, cell);
                        break;
                    default:
                        try_write_open_xml_string(helper, writer, cell);
                        break;
                }
            }
            writer.WriteEndElement();
        }

        private static void try_write_open_xml_string(WriteLargeExcelFileEfficiently.openXmlWriterHelper helper,
            OpenXmlWriter writer, string str) {
            // Any exception from the helper is swallowed, so that cell is left out of the row
            // without notice.
            try {
                helper.writeCellValueSax(writer, str, CellValues.InlineString, null);
            }
            catch (Exception) {}
        }

        private static void try_write_open_xml_datetime(WriteLargeExcelFileEfficiently.openXmlWriterHelper helper,
            OpenXmlWriter writer, string str) {
            try {
                DateTime datetime;
                // TryParse uses the current culture; on success the value is stored as an OLE
                // Automation date serial with style index 2.
                if (DateTime.TryParse(str, out datetime)) {
                    var attribs = new OpenXmlAttribute[] {new OpenXmlAttribute("s", null, "2")}.ToList();
                    // Invariant formatting keeps '.' as the decimal separator in the serial on any
                    // machine culture.
                    helper.writeCellValueSax(writer, datetime.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture),
                        CellValues.Date, attribs);
                }
                else {
                    helper.writeCellValueSax(writer, str, CellValues.InlineString, null);
                }
            }
            catch (Exception) {}
        }

        private static void try_write_open_xml_decimal(WriteLargeExcelFileEfficiently.openXmlWriterHelper helper,
            OpenXmlWriter writer, string str) {
            try {
                float fVal;
                // Parsing only checks that the text is numeric; the original text, not fVal,
                // becomes the cell value.
                if (float.TryParse(str, out fVal)) {
                    int dotIndex = str.IndexOf('.');
                    // dotIndex becomes the number of characters after the first dot: "12.345" has
                    // the dot at index 2 in length 6, so 6 - 2 - 1 = 3; "42" gives 0. That count
                    // picks the helper's number format id.
                    dotIndex = dotIndex < 0 ? 0 : str.Length - dotIndex - 1;
                    string decimalFormatId = helper.get_decimal_format_id(dotIndex);
                    List<OpenXmlAttribute> attribs = new OpenXmlAttribute[] { new OpenXmlAttribute("s", null, decimalFormatId) }.ToList();
                    helper.writeCellValueSax(writer, str, CellValues.Number, attribs);
                }
                else {
                    helper.writeCellValueSax(writer, str, CellValues.InlineString, null);
                }
            }
            catch (Exception) {}
        }

        private static void try_write_open_xml_digit(WriteLargeExcelFileEfficiently.openXmlWriterHelper helper,
            OpenXmlWriter writer, string str) {
            try {
                int iVal;
                // Only text that fits an int gets style index 3; larger whole numbers and decimals
                // become inline strings.
                if (int.TryParse(str, out iVal)) {
                    var attribs = new OpenXmlAttribute[] {new OpenXmlAttribute("s", null, "3")}.ToList();
                    helper.writeCellValueSax(writer, str, CellValues.Number, attribs);
                }
                else {
                    helper.writeCellValueSax(writer, str, CellValues.InlineString, null);
                }
            }
            catch (Exception) {}
        }

        private static List<string> create_col_type_list(List<recMemberTypeList> recTypeListList, string recName, List<string> headerList) {
            List<string> strTypeList = new List<string>();
            // The rule set is the first one whose recName equals the file name without extension;
            // with none, every column stays "string".
            recMemberTypeList colTypeRec = recTypeListList.Where(x => x.recName == recName).Select(x => x).FirstOrDefault();
            if (colTypeRec != null) {
                List<KeyValuePair<string, string>> colTypeList = colTypeRec.memTypeList;
                foreach (string header in headerList) {
                    // Candidates are the rules whose key occurs anywhere in the header, e.g. keys
                    // "time" and "start_time" both match the header "start_time_utc".
                    List<KeyValuePair<string, string>> temp = colTypeList.Where(kv => header.Contains(kv.Key)).Select(kv => kv).ToList();
                    KeyValuePair<string, string> pair = most_match(temp, header);
                    // With no candidate, most_match returns the default pair, which maps to
                    // "string".
                    strTypeList.Add(is_default(pair) ? "string" : pair.Value);
                }
            }

            // Pads the list to 500 entries; columns beyond that are still handled by the Count
            // check in openxml_write_line.
            for (int i = strTypeList.Count; i < 500; i++) {
                strTypeList.Add("string");
            }

            return strTypeList;
        }

        /// <summary>
        /// A single candidate wins at once, then an exact key match, then the longest key; on equal
        /// lengths the first is kept because the test is strictly greater. For "start_time_utc"
        /// with "time" and "start_time", "start_time" wins.
        /// </summary>
        private static KeyValuePair<string, string> most_match(List<KeyValuePair<string, string>> list, string key) {
            KeyValuePair<string, string> rec = default(KeyValuePair<string, string>);

            // Null or empty input yields default(KeyValuePair), with null key and value, which
            // is_default detects.
            if (list == null || list.Count <= 0) {
                return rec;
            }

            if (list.Count == 1) {
                return list[0];
            }

            foreach (var pair in list) {
                if (pair.Key == key) {
                    return pair;
                }
            }

            int maxLen = -1;
            
            foreach (var pair in list) {
                if (pair.Key.Length > maxLen) {
                    rec = pair;
                    maxLen = pair.Key.Length;
                }
            }

            return rec;
        }

        private static bool is_default<TValue>(TValue value) {
            return EqualityComparer<TValue>.Default.Equals(value, default(TValue));
        }

        private static string replaceHexadecimalSymbols(string txt) {
            string r = "[\x00-\x08\x0B\x0C\x0E-\x1F\x26]";
            return Regex.Replace(txt, r, "", RegexOptions.Compiled);
        }

        /// <summary>
        /// The whole file is read into memory with the system default encoding before any cell is
        /// set.
        /// </summary>
        private static void csv_file_to_work_sheet_epplus(FileInfo fiCsv, ExcelWorksheet workSheet, FileStream fsOut) {
            List<string> strLineList = new List<string>();
            using (StreamReader reader = new StreamReader(fiCsv.FullName, Encoding.Default)) {
                string str;
                while ((str = reader.ReadLine()) != null) {
                    strLineList.Add(str);
                }
            }

            int rowIndex = 1;
            foreach (string str in strLineList) {
                // Each line goes to column 1 of its own row, and LoadFromText spreads it over that
                // row's cells, so sheet row n holds file line n, header included.
                workSheet.Cells[rowIndex, 1].LoadFromText(str);
                rowIndex++;
            }
        }

        private static IEnumerable<FileInfo> get_all_csv_files(string rootDir) {
            DirectoryInfo di = new DirectoryInfo(rootDir);
            var csvFiles = di.GetFiles("*.csv");
            return csvFiles.ToList();
        }

        private static IEnumerable<FileInfo> build_order_list(IEnumerable<FileInfo> csvFiles, string orderList) {
            List<FileInfo> allFiles = new List<FileInfo>();
            // The list from get_all_csv_files is changed in place: each matched file is removed
            // from it.
            IList<FileInfo> files = csvFiles as IList<FileInfo> ?? new List<FileInfo>();

            // Blank entries between commas are dropped; each name is matched as a substring of a
            // file name, not as a whole name.
            string[] orders = orderList.Split(',');
            List<string> orderNames = orders.Where(x => x.Trim().Length > 0).ToList();

            foreach (var str in orderNames) {
                // Only the first file containing the name is taken, and removing it keeps a file
                // from being placed twice; names without a match are ignored. Example: alpha.csv,
                // beta.csv, gamma.csv with orderList "beta,alpha" give beta, alpha, gamma.
                var temp = files.FirstOrDefault(x => x.Name.Contains(str.Trim()));
                if (temp != null) {
                    allFiles.Add(temp);
                    files.Remove(temp);
                }
            }

            // Files that matched no name follow in the order the directory listing returned them.
            allFiles.AddRange(files);

            var names = allFiles.Select(x => x.Name).ToList();
            Console.WriteLine("csv_to_xls, orders: {0}", string.Join(", ", names));
            return allFiles;
        }

        private static List<Tuple<FileInfo, int, List<string>>> build_csv_info_list(IEnumerable<FileInfo> fiList) {
            List<Tuple<FileInfo, int, List<string>>> csv_info_list = new List<Tuple<FileInfo, int, List<string>>>();
            foreach (var fi in fiList) {
                List<string> lines = new List<string>();
                // Every line is read just to count them; the header is split on plain commas and
                // trimmed rather than parsed through csvReader.
                using (StreamReader sr = new StreamReader(fi.FullName, Encoding.Default)) {
                    string line;
                    while ((line = sr.ReadLine()) != null) {
                        lines.Add(line);
                    }
                }
                if (lines.Count > 0) {
                    string[] strArray = lines[0].Split(',');
                    List<string> strList = strArray.Select(s => s.Trim()).ToList();
                    // Item2 is the number of lines after the header, blank lines included.
                    csv_info_list.Add(System.Tuple.Create(fi, lines.Count - 1, strList));
                }
            }
            return csv_info_list;
        }

        /// <summary>
        /// Returns 0 when the file is absent or was deleted, and -1 when deletion throws; both
        /// converters stop with -1 on -1.
        /// </summary>
        private static int del_file(string strFile) {
            if (!File.Exists(strFile)) {
                return 0;
            }
            try {
                File.Delete(strFile);
            }
            catch (Exception) {
                return -1;
            }

            return 0;
        }
    }

    /// <summary>
    /// Column type rules for one csv file: recName is compared with the file name without
    /// extension, and each pair maps a header substring to a type name that openxml_write_line
    /// switches on.
    /// </summary>
    public class recMemberTypeList {
        public string recName { get; private set; }
        public List<KeyValuePair<string, string>> memTypeList { get; private set; }

        public recMemberTypeList(string recName, List<KeyValuePair<string, string>> memTypeList) {
            this.recName = recName;
            // A null rule list becomes an empty one, so the lookups in create_col_type_list never
            // see null.
            this.memTypeList = memTypeList ?? new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Example output: {rec_name: orders, [time: datetime, qty: digit]}.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.AppendFormat("rec_name: {0}, ", recName);
            List<string> strList = memTypeList.Select(x => x.Key + ": " + x.Value).ToList();
            string strMemList = string.Join(", ", strList);
            sb.AppendFormat("[{0}]", strMemList);
            sb.Append("}");
            return sb.ToString();
        }
    }
}
