/*
 * Writes an .xlsx through the SAX-style OpenXmlWriter: saveCustomStylesheet builds a fixed style
 * table, create_work_sheet makes the Sheet entry for a worksheet part, writeCellValueSax emits one
 * cell at a time, and createShareStringPart writes the shared string table. The style index a cell
 * uses must match the order of cellFormats in saveCustomStylesheet, and get_decimal_format_id
 * relies on that order. Shared strings are collected in this instance while cells are written, so
 * createShareStringPart has to run after the last cell, and all cells of a workbook must go
 * through the same instance so their indices match that one table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace WriteLargeExcelFileEfficiently {
    /*-----------------------------------------------------------------------------------------------------
    OpenXmlWriter(SAX) 写 Excel 的辅助类：样式表、worksheet、单元格与共享字符串
    样式序号: 0 默认, 1 表头, 2 日期时间, 3 整数, 4.. 小数(1..maxDecimals 位)
    ----------------------------------------------------------------------------------------------------*/
    public class openXmlWriterHelper {
        /// <summary>
        /// Highest number of decimals with its own style; larger counts are clamped to this.
        /// </summary>
        const int maxDecimals = 6;
        /// <summary>
        /// Custom number format ids: 170 is the date-time format and 171..176 hold 1..6 decimals.
        /// Ids below 164 are the built-in formats, such as 1, which is used for integers.
        /// </summary>
        const uint decimalFormatIdBase = 170;
        private readonly List<string> shareStringList = new List<string>();
        /// <summary>
        /// The list keeps the strings in index order for the table; the dictionary maps each string
        /// to its index, so a repeated string is stored once.
        /// </summary>
        private readonly Dictionary<string, int> shareStringIndex = new Dictionary<string, int>();

        public void saveCustomStylesheet(WorkbookPart workbookPart) {
            var numberingFormats = new NumberingFormats();
            numberingFormats.Append(new NumberingFormat { NumberFormatId = decimalFormatIdBase, FormatCode = "yyyy-mm-dd hh:mm:ss" });
            for (int i = 1; i <= maxDecimals; i++) {
                numberingFormats.Append(new NumberingFormat { NumberFormatId = (uint)(decimalFormatIdBase + i), FormatCode = "0." + new string('0', i) });
            }
            // Count must match the appended children: 1 date-time format plus 6 decimal formats
            // gives 7.
            numberingFormats.Count = (uint)numberingFormats.ChildElements.Count;

            // This order fixes the style indexes: 0 default, 1 bold font, 2 date-time, 3 built-in
            // format 1 ("0"), then 4..9 for 1..6 decimals.
            var cellFormats = new CellFormats(
                new CellFormat(),
                new CellFormat { FontId = 1, ApplyFont = true },
                new CellFormat { NumberFormatId = decimalFormatIdBase, ApplyNumberFormat = true },
                new CellFormat { NumberFormatId = 1, ApplyNumberFormat = true });
            for (int i = 1; i <= maxDecimals; i++) {
                cellFormats.Append(new CellFormat { NumberFormatId = (uint)(decimalFormatIdBase + i), ApplyNumberFormat = true });
            }
            cellFormats.Count = (uint)cellFormats.ChildElements.Count;

            var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
            // The first two fills are the None and Gray125 entries Excel reserves; FontId 1 in
            // style 1 points at the bold font.
            stylesPart.Stylesheet = new Stylesheet(
                numberingFormats,
                new Fonts(new Font(), new Font(new Bold())) { Count = 2 },
                new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }),
                          new Fill(new PatternFill { PatternType = PatternValues.Gray125 })) { Count = 2 },
                new Borders(new Border()) { Count = 1 },
                new CellStyleFormats(new CellFormat()) { Count = 1 },
                cellFormats);
            stylesPart.Stylesheet.Save();
        }

        /// <summary>
        /// Maps a decimal count to its style index: 0 or less gives 3 (integer), 2 gives 5 (format
        /// 172, "0.00"), and 10 is clamped to 6, giving 9.
        /// </summary>
        public string get_decimal_format_id(int digitsAfterDot) {
            if (digitsAfterDot <= 0) {
                return "3";
            }
            return (3 + Math.Min(digitsAfterDot, maxDecimals)).ToString();
        }

        public Sheet create_work_sheet(WorkbookPart workbookPart, WorksheetPart workSheetPart, uint sheetId, string sheetName) {
            // Removes the characters Excel forbids in sheet names and cuts the name to Excel's
            // 31-character limit; the returned Sheet still has to be appended to the workbook's
            // Sheets.
            string name = new string(sheetName.Where(c => "[]:*?/\\".IndexOf(c) < 0).ToArray());
            if (name.Length > 31) {
                name = name.Substring(0, 31);
            }
            // Id is the relationship id that ties this entry to its worksheet part.
            return new Sheet { Id = workbookPart.GetIdOfPart(workSheetPart), SheetId = sheetId, Name = name };
        }

        public void writeCellValueSax(OpenXmlWriter writer, string cellValue, CellValues dataType, List<OpenXmlAttribute> attributes) {
            // Works on a copy, so the caller's attribute list does not gain the t attribute.
            var attribs = attributes == null ? new List<OpenXmlAttribute>() : new List<OpenXmlAttribute>(attributes);
            if (dataType == CellValues.SharedString) {
                int index;
                // Repeated strings reuse the first index: "A", "B", "A" are written as 0, 1, 0. A
                // null cellValue fails here, since the dictionary does not accept null keys.
                if (!shareStringIndex.TryGetValue(cellValue, out index)) {
                    index = shareStringList.Count;
                    shareStringList.Add(cellValue);
                    shareStringIndex.Add(cellValue, index);
                }
                // t="s" marks the cell value as an index into the shared string table.
                attribs.Add(new OpenXmlAttribute("t", null, "s"));
                writer.WriteStartElement(new Cell(), attribs);
                writer.WriteElement(new CellValue(index.ToString()));
            }
            else if (dataType == CellValues.InlineString) {
                attribs.Add(new OpenXmlAttribute("t", null, "inlineStr"));
                writer.WriteStartElement(new Cell(), attribs);
                // Inline strings carry their text inside the cell and leave the shared string list
                // untouched.
                writer.WriteElement(new InlineString(new Text(cellValue)));
            }
            else {
                // 数值与日期(OADate 序列号)都按数值单元格写，显示格式由样式决定
                writer.WriteStartElement(new Cell(), attribs);
                writer.WriteElement(new CellValue(cellValue));
            }
            writer.WriteEndElement();
        }

        public void createShareStringPart(WorkbookPart workbookPart) {
            var sharedStringPart = workbookPart.AddNewPart<SharedStringTablePart>();
            using (OpenXmlWriter writer = OpenXmlWriter.Create(sharedStringPart)) {
                writer.WriteStartElement(new SharedStringTable());
                // Writes the strings in index order, so position n in the table matches the value
                // n written in the cells.
                foreach (string str in shareStringList) {
                    writer.WriteStartElement(new SharedStringItem());
                    writer.WriteElement(new Text(str));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
