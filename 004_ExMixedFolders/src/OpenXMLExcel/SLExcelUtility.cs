/*
 * SLExcelReader places every cell at the column its reference names and fills gaps with empty
 * strings. It takes the first row as headers and pads each later row to the header count.
 * SLExcelWriter writes every value as an inline string without cell references, so ReadExcel reads
 * such a file back cell by cell in order, and numbers come back as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

// The table the service's CSV job (MixJob.doCSV) reads from an .xlsx import file and the configuration
// window exports and imports its settings with (002 Excel/EditinExcel.cs): the first row of the first
// worksheet holds the headers, every further row one list of cell texts, column by column.
namespace OpenXMLExcel
{
    public static class SLExcelUtility
    {
        public class SLExcelData
        {
            public List<string> Headers { get; set; } = new List<string>();
            public List<List<string>> DataRows { get; set; } = new List<List<string>>();
        }

        public class SLExcelReader
        {
            public SLExcelData ReadExcel(string file)
            {
                SLExcelData data = new SLExcelData();
                // FileShare.ReadWrite lets the file be read while another program holds it open
                // for writing.
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(stream, false))
                {
                    WorkbookPart workbookPart = document.WorkbookPart;
                    // First throws InvalidOperationException when the workbook lists no sheet. It
                    // takes the first sheet in the workbook's list, whichever tab is active.
                    Sheet sheet = workbookPart.Workbook.Descendants<Sheet>().First();
                    WorksheetPart worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
                    // This is null when the file has no shared string table, as in files written
                    // by GenerateExcel, which hold only inline strings.
                    SharedStringTable sharedStrings = workbookPart.SharedStringTablePart?.SharedStringTable;
                    bool first = true;
                    // Rows absent from the file are not counted: if the file holds only rows 1 and
                    // 3, row 3 becomes the first data row.
                    foreach (Row row in worksheetPart.Worksheet.Descendants<Row>())
                    {
                        List<string> values = new List<string>();
                        foreach (Cell cell in row.Elements<Cell>())
                        {
                            // Places each cell at its own column. After A7 alone, values holds one
                            // entry, so C7 (column 2) first adds one "" and lands at index 2. A
                            // cell without a reference, or one whose column has already been
                            // passed, is appended at the end.
                            int column = cell.CellReference != null ? ColumnIndex(cell.CellReference.Value) : values.Count;
                            while (values.Count < column) values.Add("");
                            values.Add(CellText(cell, sharedStrings));
                        }
                        if (first)
                        {
                            data.Headers = values;
                            first = false;
                            continue;
                        }
                        while (values.Count < data.Headers.Count) values.Add("");
                        // Rows are padded to the header count but never cut, so a row wider than
                        // the headers keeps its extra cells.
                        data.DataRows.Add(values);
                    }
                }
                return data;
            }

            private static string CellText(Cell cell, SharedStringTable sharedStrings)
            {
                if (cell.DataType != null && cell.DataType.Value == CellValues.InlineString)
                    return cell.InlineString?.InnerText ?? "";
                string value = cell.CellValue?.Text ?? "";
                if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString && sharedStrings != null)
                    return sharedStrings.ElementAt(int.Parse(value)).InnerText;
                // Numbers, booleans and dates come back as their stored text: a date as its serial
                // number, a boolean as 1 or 0.
                return value;
            }

            // "C7" -> 2
            private static int ColumnIndex(string reference)
            {
                int index = 0;
                // Only the leading letters count, in base 26 with A as 1. "AB12" gives 1*26+2 =
                // 28, and 28 minus 1 gives 27. Lowercase letters count the same as uppercase.
                foreach (char c in reference.TakeWhile(char.IsLetter))
                    index = index * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
                return index - 1;
            }
        }

        public class SLExcelWriter
        {
            public byte[] GenerateExcel(SLExcelData data)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (SpreadsheetDocument document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
                    {
                        WorkbookPart workbookPart = document.AddWorkbookPart();
                        workbookPart.Workbook = new Workbook();
                        WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                        SheetData sheetData = new SheetData();
                        worksheetPart.Worksheet = new Worksheet(sheetData);
                        workbookPart.Workbook.AppendChild(new Sheets()).AppendChild(new Sheet
                        {
                            Id = workbookPart.GetIdOfPart(worksheetPart),
                            SheetId = 1,
                            Name = "Sheet1"
                        });
                        sheetData.AppendChild(MakeRow(data.Headers));
                        foreach (List<string> values in data.DataRows)
                            sheetData.AppendChild(MakeRow(values));
                        workbookPart.Workbook.Save();
                    }
                    // Read only after the inner using has disposed the document, because disposing
                    // is what writes the package into the stream.
                    return stream.ToArray();
                }
            }

            /// <summary>
            /// Writes no RowIndex or CellReference, so cells sit in the order given. A null value
            /// is stored as empty text and is read back as "".
            /// </summary>
            private static Row MakeRow(IEnumerable<string> values)
            {
                Row row = new Row();
                foreach (string value in values)
                    row.AppendChild(new Cell
                    {
                        DataType = CellValues.InlineString,
                        InlineString = new InlineString(new Text(value ?? ""))
                    });
                return row;
            }
        }
    }
}
