/*
 * Builds small workbooks in memory with the Open XML SDK and runs the formula evaluator on them,
 * either directly or through the filter's LoadPage. Book writes Sheet1 from a flat list of
 * reference/value pairs through AddSheet, then adds two fixed sheets and any defined names.
 * Evaluate reopens that stream read-only and sets the exporter's sheets, current sheet index and
 * evaluator in the order the start uses. It then maps each evaluated cell to its value and cached
 * value. Values puts fixed inputs in column A and one formula per row of column B, so a test reads
 * each result back by position.
 */
extern alias xlsx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using xlsx::XlsxWindows;
using Xunit;

// The formula evaluator of 004, driven as the start drives it: an XlsxExporter on an opened workbook,
// its MyWorksheets (worksheet, sheetName), nCurrWorksheet, a FormulaEvaluator, then EvaluateSheet.
public class XlsxFormulaTests
{
    // Sheet1 holds the given cells ("=..." a formula, string a shared string, double, bool); 'My Sheet' holds
    // A1 = 10, A2 = "x"; a hidden sheet Hid holds A1 = 7.
    static MemoryStream Book(object[] cells, params (string name, string text)[] names)
    {
        // Disposing the document at the end of the using block saves the package into this stream,
        // which is then rewound and returned to the caller.
        var stream = new MemoryStream();
        using (var doc = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
        {
            var wb = doc.AddWorkbookPart();
            // Sheets starts empty; AddSheet gives each new Sheet an id one past the current count,
            // so Sheet1 gets 1, My Sheet 2 and Hid 3.
            wb.Workbook = new Workbook(new Sheets());
            // One font, fill, border and cell format, so that the default style index 0 has an
            // entry.
            wb.AddNewPart<WorkbookStylesPart>().Stylesheet = new Stylesheet(new Fonts(new Font()), new Fills(new Fill()), new Borders(new Border()), new CellFormats(new CellFormat()) { Count = 1 });
            // The shared string table has to exist before AddSheet runs, because AddSheet appends
            // each text cell's string to it.
            var sst = wb.AddNewPart<SharedStringTablePart>();
            sst.SharedStringTable = new SharedStringTable();
            // Sheet1 is added first, so it is the first visible sheet and the one Evaluate works
            // on with nCurrWorksheet 0.
            AddSheet(doc, "Sheet1", cells, null);
            AddSheet(doc, "My Sheet", new object[] { "A1", 10.0, "A2", "x" }, null);
            // Evaluate leaves out sheets that have a State, but Hid!$A$1 still resolves in the
            // reference test, where C2 gives x7.
            AddSheet(doc, "Hid", new object[] { "A1", 7.0 }, SheetStateValues.Hidden);
            // A DefinedNames element is written only when names are passed in.
            if (names.Length > 0)
                wb.Workbook.Append(new DefinedNames(names.Select(n => new DefinedName(n.text) { Name = n.name })));
        }
        // Rewinds so that SpreadsheetDocument.Open reads the package from its start.
        stream.Position = 0;
        return stream;
    }

    // Book's cells evaluated: cell -> (value evaluated, cached value).
    static unsafe Dictionary<string, (string value, string cached)> Evaluate(object[] cells, params (string name, string text)[] names)
    {
        var stream = Book(cells, names);
        // The same stream is opened read-only, and sourceStream keeps it next to the document.
        var xlsx = new XlsxExporter { sourceStream = stream, XlsxDoc = SpreadsheetDocument.Open(stream, false) };
        // Only sheets with no State attribute are kept, so Hid drops out and the array holds
        // Sheet1, then My Sheet, in workbook order.
        var sheets = xlsx.XlsxDoc.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Where(s => s.State == null).ToArray();
        // Each sheet's part is looked up by its relationship id, which pairs the sheet name with
        // its Worksheet.
        xlsx.mySheets = sheets.Select(s => new MyWorksheet { sheetName = s.Name, worksheet = ((WorksheetPart)xlsx.XlsxDoc.WorkbookPart.GetPartById(s.Id)).Worksheet }).ToArray();
        // Index 0 into mySheets, which is Sheet1.
        xlsx.nCurrWorksheet = 0;
        int ret;
        // The constructor reports its status through a pointer to the local ret, which is why this
        // method is unsafe; the next line expects 1.
        xlsx.formulaEvaluator = new FormulaEvaluator(xlsx, &ret);
        Assert.Equal(1, ret);
        // Each result row names its cell; ToDictionary throws if the same cell is reported twice.
        return xlsx.formulaEvaluator.EvaluateSheet(xlsx).ToDictionary(r => r.cell, r => (r.value, r.cached));
    }

    [Fact]
    public unsafe void TheStartEvaluatesEveryFormulaOfItsPage()
    {
        // LoadPage takes a file path, so the book is written to a randomly named temp file, which
        // the finally block deletes.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
        // A prebuilt cell that carries both a formula and a cached value of 20; its formula
        // evaluates to 10 * 2 = 20, so value and cached agree.
        var cached = new Cell { CellReference = "B2", CellFormula = new CellFormula("'My Sheet'!A1*A1"), CellValue = new CellValue("20") };
        // C1 and C2 refer to each other and form a cycle; B1 is SUM(A1,3) = 2 + 3 = 5.
        File.WriteAllBytes(path, Book(new object[] { "A1", 2.0, "B1", "=SUM(A1,3)", "B2", cached, "C1", "=C2", "C2", "=B1+C1" }).ToArray());
        try
        {
            using var engine = new RecordingEngine();
            using var filter = new XlsxFilter();
            // Page 1 is Sheet1; filter.Error becomes the assertion message if loading fails.
            Assert.True(filter.LoadPage(path, 1, engine.Handle) == 1, filter.Error);
            Assert.Contains("formula B1 =SUM(A1,3) value=5 cached=", filter.Results);
            Assert.Contains("formula B2 ='My Sheet'!A1*A1 value=20 cached=20", filter.Results);
            Assert.Contains("formula C1 =C2 value=errCIRCULARDEPENDENCE cached=", filter.Results);
            // B1, B2, C1 and C2 are the four formula cells; A1 holds a plain number.
            Assert.Equal(4, filter.Results.Count(r => r.StartsWith("formula ")));   // the formula cells only
        }
        finally
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Even indexes of cells hold a reference and odd indexes hold its value, whose runtime type
    /// chooses how the cell is stored.
    /// </summary>
    static void AddSheet(SpreadsheetDocument doc, string name, object[] cells, SheetStateValues? state)
    {
        var part = doc.WorkbookPart.AddNewPart<WorksheetPart>();
        var data = new SheetData();
        var sst = doc.WorkbookPart.SharedStringTablePart.SharedStringTable;
        for (int i = 0; i < cells.Length; i += 2)
        {
            string reference = (string)cells[i];
            // The row number is made of the reference's digits, so B70000 goes into row 70000.
            uint row = uint.Parse(new string(reference.Where(char.IsDigit).ToArray()));
            // A row made for an earlier cell is reused, so cells join their row in the order
            // given, and rows are appended in the order they are first used, not sorted.
            var r = data.Elements<Row>().FirstOrDefault(x => x.RowIndex == row) ?? data.AppendChild(new Row { RowIndex = row });
            var cell = new Cell { CellReference = reference };
            switch (cells[i + 1])
            {
                // A leading = marks a formula; the = is removed and no cached value is written.
                case string s when s.StartsWith("="): cell.CellFormula = new CellFormula(s.Substring(1)); break;
                // Each string adds a new shared string item, and the cell stores that item's
                // zero-based index, count - 1, as its value.
                case string s: sst.AppendChild(new SharedStringItem(new Text(s))); cell.DataType = CellValues.SharedString; cell.CellValue = new CellValue((sst.ChildElements.Count - 1).ToString()); break;
                // Booleans are stored as 1 or 0 with the boolean data type.
                case bool b: cell.DataType = CellValues.Boolean; cell.CellValue = new CellValue(b ? "1" : "0"); break;
                // The invariant culture keeps the decimal separator a period on any machine
                // culture.
                case double d: cell.CellValue = new CellValue(d.ToString(System.Globalization.CultureInfo.InvariantCulture)); break;
                // A prebuilt Cell replaces the new one entirely, so its own CellReference is kept;
                // the list's reference still decides the row.
                case Cell c: cell = c; break;
            }
            r.Append(cell);
        }
        part.Worksheet = new Worksheet(data);
        var sheets = doc.WorkbookPart.Workbook.Sheets;
        // The relationship id ties this Sheet entry to the worksheet part created above.
        sheets.Append(new Sheet { Name = name, SheetId = (uint)sheets.ChildElements.Count + 1, Id = doc.WorkbookPart.GetIdOfPart(part), State = state });
    }

    // Formulas only, in B1, B2, ...; A1..A5 = 1, 2, "three", 4, TRUE.
    static string[] Values(params string[] formulas)
    {
        // A3 is text and A5 is a boolean, so functions over A1:A5 show how non-numbers are
        // handled.
        var cells = new List<object> { "A1", 1.0, "A2", 2.0, "A3", "three", "A4", 4.0, "A5", true };
        for (int i = 0; i < formulas.Length; i++)
            cells.AddRange(new object[] { "B" + (i + 1), "=" + formulas[i] });
        var result = Evaluate(cells.ToArray());
        // Results come back in the same order as the formulas.
        return formulas.Select((f, i) => result["B" + (i + 1)].value).ToArray();
    }

    [Fact]
    public void OperatorsFollowExcelsPrecedenceAndAssociativity()
    {
        // Worked cases: -2^2 = 4 because negation binds before ^, 2^3^2 = (2^3)^2 = 64, 2*-3^2 =
        // 2*9 = 18, --A1 = 1, and the empty A9 counts as 0, so A9+5 = 5.
        Assert.Equal(new[] { "7", "4", "-4", "64", "0.5", "-0.05", "18", "9", "3", "TRUE", "12TRUE", "FALSE", "a\"b", "3", "y", "1", "5" },
            Values("1+2*3", "-2^2", "0-2^2", "2^3^2", "50%", "-5%", "2*-3^2", "(1+2)*3", "+3", "1+2=3", "1&2&TRUE", "1+1<>2",
                   "\"a\"\"b\"", "SUM( A1 , (A2) )", "IF((A1+1)*2>3,\"y\",\"n\")", "--A1", "A9+5"));
    }

    [Fact]
    public void TextComparesInOrderAndIgnoringCase()
    {
        // Comparison ignores case, text ranks above numbers ("x">5 is TRUE), and booleans rank
        // above text (TRUE<"x" is FALSE).
        Assert.Equal(new[] { "TRUE", "TRUE", "FALSE", "TRUE", "TRUE", "FALSE" },
            Values("\"b\">\"aa\"", "\"A\"=\"a\"", "\"abc\"<>\"ABC\"", "\"a\"<\"B\"", "\"x\">5", "TRUE<\"x\""));
    }

    [Fact]
    public void ReferencesReadCellsOfOtherSheetsNamesAndIntersections()
    {
        // C5 sums the intersection B1:B2 = 2 + 4 = 6; C6 meets only B2 = 4; C7's ranges do not
        // meet, giving #NULL!. D2 takes the range cell on its own row, A2 = 3, times 10 = 30,
        // while D9 shares no row with A1:A3 and gives #VALUE!.
        var result = Evaluate(new object[] { "A1", 1.0, "B1", 2.0, "A2", 3.0, "B2", 4.0, "A3", 5.0,
            "C1", "='My Sheet'!A1*2", "C2", "='My Sheet'!A2&Hid!$A$1", "C3", "=Rate+1", "C4", "=SUM(Vals)",
            "C5", "=SUM(A1:B3 B1:B2)", "C6", "=A1:B2 B2", "C7", "=A1:B1 A2:B2", "D2", "=A1:A3*10", "C9", "=-A2+A9",
            "D9", "=A1:A3", "C10", "=ROW(A70000)", "B70000", "=ROW()" },
            ("Rate", "'My Sheet'!$A$1"), ("Vals", "Sheet1!$A$1:$A$3"));
        Assert.Equal(new[] { "20", "x7", "11", "9", "6", "4", "#NULL!", "30", "-3", "#VALUE!", "70000", "70000" },
            new[] { "C1", "C2", "C3", "C4", "C5", "C6", "C7", "D2", "C9", "D9", "C10", "B70000" }.Select(c => result[c].value));
    }

    [Fact]
    public void ErrorsPropagateAndUnknownNamesGiveNameError()
    {
        // A3 holds the text three, so A3*2 is #VALUE!, and the sheet Gone does not exist, so
        // Gone!A1 is #REF!.
        Assert.Equal(new[] { "#DIV/0!", "#N/A", "#NAME?", "#NAME?", "#VALUE!", "#VALUE!", "#DIV/0!", "#REF!" },
            Values("1/0", "#N/A+1", "NoSuchName", "NOFUNC(1)", "A3*2", "-\"x\"", "SUM(A1,1/0)", "Gone!A1"));
    }

    [Fact]
    public void CircularReferencesGiveTheCircularDependenceError()
    {
        // A1 and B1 form a cycle and C1 refers to itself, but D1 = E1*2 = 3*2 = 6 has no cycle;
        // F40 = 1 + 39 = 40.
        var cells = new List<object> { "A1", "=B1+1", "B1", "=A1", "C1", "=C1", "D1", "=E1*2", "E1", "=3", "F1", 1.0 };
        for (int row = 2; row <= 40; row++)
            cells.AddRange(new object[] { "F" + row, $"=F{row - 1}+1" });   // a chain longer than the guard's 20, evaluated in order
        var result = Evaluate(cells.ToArray());
        Assert.Equal("errCIRCULARDEPENDENCE", result["A1"].value);
        Assert.Equal("errCIRCULARDEPENDENCE", result["B1"].value);
        Assert.Equal("errCIRCULARDEPENDENCE", result["C1"].value);
        Assert.Equal("6", result["D1"].value);
        Assert.Equal("40", result["F40"].value);
    }

    [Fact]
    public void SharedFormulasMoveTheirRelativeReferences()
    {
        // The master B1 gives 1*10 + 1 = 11; the child in B2 moves the relative A1 down to A2,
        // giving 2*10 + 1 = 21, while $A$1 stays fixed.
        var master = new Cell { CellReference = "B1", CellFormula = new CellFormula("A1*10+$A$1") { FormulaType = CellFormulaValues.Shared, Reference = "B1:B2", SharedIndex = 0 } };
        var child = new Cell { CellReference = "B2", CellFormula = new CellFormula { FormulaType = CellFormulaValues.Shared, SharedIndex = 0 } };
        var result = Evaluate(new object[] { "A1", 1.0, "B1", master, "A2", 2.0, "B2", child, "B3", "=B2" });
        Assert.Equal(new[] { "11", "21", "21" }, new[] { "B1", "B2", "B3" }.Select(c => result[c].value));
    }

    [Fact]
    public void LogicalFunctions()
    {
        // AND skips the text in A3 when it comes from a reference, but AND(A3) alone has no values
        // and gives #VALUE!. IF with no else gives FALSE, and IF with an empty then-argument gives
        // 0. ISERR excludes #N/A, which ISERROR counts.
        Assert.Equal(new[] { "TRUE", "FALSE", "TRUE", "#VALUE!", "FALSE", "yes", "FALSE", "0", "ok", "5", "TRUE", "FALSE", "TRUE", "TRUE", "FALSE" },
            Values("AND(A1,A5,A3)", "AND(1,0)", "OR(0,A1:A3)", "AND(A3)", "NOT(2)", "IF(A1>0,\"yes\",\"no\")", "IF(A1>5,1)",
                   "IF(A1,,1)", "IFERROR(1/0,\"ok\")", "IFERROR(5,0)", "ISERR(1/0)", "ISERR(#N/A)", "ISERROR(#N/A)", "TRUE()", "FALSE()"));
    }

    [Fact]
    public void TextFunctionsAndFindVersusSearch()
    {
        // LEFT takes 1 character by default. FIND is case-sensitive and fails on H, while SEARCH
        // finds it at 2 and supports * and ?, with ~ escaping a wildcard (3 in ab**). An empty
        // FIND text gives 1, and 1/3 is joined with 15 significant digits.
        Assert.Equal(new[] { "1three2TRUE", "thr", "t", "", "#VALUE!", "5", "#VALUE!", "2", "2", "3", "#VALUE!", "1", "3", "3", "0.3333333333333330.3" },
            Values("CONCATENATE(A1,A3,A2,A5)", "LEFT(A3,3)", "LEFT(A3)", "LEFT(A3,0)", "LEFT(A3,-1)",
                   "FIND(\"e\",\"three\",5)", "FIND(\"H\",\"three\")", "SEARCH(\"H\",\"three\")", "SEARCH(\"h*e\",\"three\")",
                   "SEARCH(\"r?e\",\"three\")", "FIND(\"x\",\"three\")", "FIND(\"\",\"abc\")", "SEARCH(\"~*\",\"ab**\")", "FIND(\"c\",\"abcabc\",2)", "CONCATENATE(1/3,0.1+0.2)"));
    }

    [Fact]
    public void MathFunctions()
    {
        // A range passed to SUM skips text and booleans (1+2+4 = 7), while direct arguments are
        // converted ("3" and TRUE give 1+3+1 = 5).
        var values = Values("SUM(A1:A5)", "SUM(A1,\"3\",TRUE)", "SUM(A1:A2,A3)", "INT(-2.5)", "MOD(-7,3)", "MOD(7,-3)", "MOD(1,0)",
                            "EVEN(1.5)", "EVEN(-1)", "ODD(0)", "ODD(2)", "ODD(-1.5)", "RAND()", "SUM(\"x\")");
        // INT rounds down (-3), MOD takes the divisor's sign (2 and -2), and EVEN and ODD round
        // away from zero (EVEN(-1) = -2, ODD(-1.5) = -3).
        Assert.Equal(new[] { "7", "5", "3", "-3", "2", "-2", "#DIV/0!", "2", "-2", "1", "3", "-3" }, values.Take(12));
        // RAND's text is read with the invariant culture and must lie in the range checked next.
        double rand = double.Parse(values[12], System.Globalization.CultureInfo.InvariantCulture);
        Assert.InRange(rand, 0, 0.99999);
        Assert.Equal("#VALUE!", values[13]);
    }

    [Fact]
    public void StatisticsFunctions()
    {
        // Over A1:A5 only 1, 2 and 4 count, so the median is 2. MAX of text alone is 0, but MEDIAN
        // of it is #NUM!, and an error argument propagates through MIN.
        Assert.Equal(new[] { "4", "1", "2", "1.5", "9", "0", "#NUM!", "#DIV/0!", "-1" },
            Values("MAX(A1:A5)", "MIN(A1:A5)", "MEDIAN(A1:A5)", "MEDIAN(A1,A2)", "MAX(A1:A4,9)", "MAX(A3)", "MEDIAN(A3)", "MIN(A1,1/0)", "MIN(-1,A5)"));
    }

    [Fact]
    public void LookupFunctionsAndCountifCriteria()
    {
        // In A1:A4 the numbers ascend with 30 appearing twice, B4 holds an empty string, and C1:C3
        // descend for MATCH type -1.
        var result = Evaluate(new object[] { "A1", 10.0, "B1", "apple", "A2", 20.0, "B2", "Banana", "A3", 30.0, "B3", "cherry", "A4", 30.0, "B4", "",
            "D1", "=MATCH(25,A1:A4)", "D2", "=MATCH(30,A1:A4,1)", "D3", "=MATCH(\"BANANA\",B1:B3,0)", "D4", "=MATCH(\"ch*\",B1:B3,0)",
            "C1", 30.0, "C2", 20.0, "C3", 10.0,
            "D5", "=MATCH(5,A1:A4)", "D6", "=MATCH(25,C1:C3,-1)", "D7", "=INDEX(A1:B3,2,2)", "D8", "=INDEX(A1:A3,3)", "D9", "=INDEX(A1:B1,2)",
            "D10", "=INDEX(A1:B3,4,1)", "D11", "=INDEX(A1:B3,MATCH(20,A1:A3,0),2)",
            "E1", "=COUNTIF(A1:A4,30)", "E2", "=COUNTIF(A1:A4,\">15\")", "E3", "=COUNTIF(B1:B4,\"*an*\")", "E4", "=COUNTIF(B1:B4,\"<>apple\")",
            "E5", "=COUNTIF(A1:B4,\"\")", "E6", "=COUNTIF(B1:B3,\"<c\")", "E7", "=COUNTIF(A1:A4,\"<=20\")", "E8", "=COUNTIF(A1:B5,\"=\")" });
        // Expected results follow the reference list below in the same order. For example,
        // MATCH(25,A1:A4) = 2 (20 is the last value not above 25), MATCH(30,...,1) = 4 (the last
        // duplicate), INDEX(A1:B1,2) = apple (one row, so the number picks a column), and row 4 of
        // a three-row range is #REF!.
        Assert.Equal(new[] { "2", "4", "2", "3", "#N/A", "1", "Banana", "30", "apple", "#REF!", "Banana", "2", "3", "1", "3", "1", "2", "2", "2" },
            new[] { "D1", "D2", "D3", "D4", "D5", "D6", "D7", "D8", "D9", "D10", "D11", "E1", "E2", "E3", "E4", "E5", "E6", "E7", "E8" }.Select(c => result[c].value));
    }

    [Fact]
    public void DateFunctionsGiveExcelsResults()
    {
        // 43830 = 2019-12-31, 43845 = 2020-01-15, 43905 = 2020-03-15, 44196 = 2020-12-31, 44206 = 2021-01-10, 45000 = 2023-03-15.
        var values = Values("DATEDIF(43845,44206,\"Y\")", "DATEDIF(43845,44206,\"M\")", "DATEDIF(43845,44206,\"D\")", "DATEDIF(43845,44206,\"MD\")",
                            "DATEDIF(43845,44206,\"YM\")", "DATEDIF(43845,44206,\"YD\")", "DATEDIF(44206,43845,\"D\")", "DATEDIF(43845,43905,\"MD\")",
                            "DATEDIF(43845,44206,\"X\")", "WEEKDAY(45000)", "WEEKDAY(45000,2)", "WEEKDAY(45000,3)", "WEEKDAY(45000,16)", "WEEKDAY(1)",
                            "WEEKDAY(0)", "WEEKDAY(45000,4)", "TODAY()-INT(NOW())");
        // DATEDIF D is 44206 - 43845 = 361. Swapped dates or an unknown unit give #NUM!. WEEKDAY
        // of one serial gives 4, 3, 2 and 5 for types 1, 2, 3 and 16, and type 4 is #NUM!.
        Assert.Equal(new[] { "0", "11", "361", "26", "11", "361", "#NUM!", "0", "#NUM!", "4", "3", "2", "5", "1", "7", "#NUM!", "0" }, values);
    }
}
