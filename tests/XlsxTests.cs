/*
 * Writes one workbook to disk with the Open XML SDK: three sheets with the second hidden, a
 * stylesheet, a theme, and a picture plus an OLE anchor on the first sheet. It loads pages of that
 * file through XlsxFilter.LoadPage with a recording engine. The first page is loaded once and
 * shared by most tests, which read the filter's parsed sheet through Sheet and CellAt: its sorted
 * cells, grid, merges, conditional formats and embedded objects. Other tests call the helpers of
 * Module1, aliased M, directly on the loaded exporter, or build a second book with a different
 * picture effect.
 */
extern alias xlsx;
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using xlsx::ChartsWindows;
using xlsx::XlsxWindows;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using M = xlsx::Module1;

// The XLSX filter (004) through its start, on workbooks built here with the Open XML SDK.
public unsafe class XlsxTests
{
    /// <summary>
    /// Both namespace declarations are spliced into each worksheet and stylesheet string, so that
    /// the SDK's string constructors can parse them.
    /// </summary>
    const string NS = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";
    /// <summary>
    /// The first sheet's picture is fed from this base64 PNG; the picture test expects it to be 4x1
    /// pixels.
    /// </summary>
    const string Png4x1 = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAABCAIAAAB2XpiaAAAAEElEQVR42mP4z8DAAMZAAAAd7wX75UXW0AAAAABJRU5ErkJggg=="; // red, green, blue, white

    /// <summary>
    /// The sheet XML refers to these cell formats by index: 1 is the bold size-14 font, 2 a solid
    /// fill, 3 indent 2 with wrap, 4 centered across, 5 font 2 with a left border, 6 wrap off, and
    /// 7 a left border only.
    /// </summary>
    const string Styles = "<styleSheet " + NS + "><fonts>"
        + "<font><sz val=\"11\"/><color theme=\"1\"/><name val=\"Calibri\"/></font>"
        + "<font><b/><sz val=\"14\"/><color theme=\"4\"/><name val=\"Arial\"/></font>"
        + "<font><i/><strike/><u/><color indexed=\"10\"/><name val=\"Times New Roman\"/></font></fonts>"
        + "<fills><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill>"
        + "<fill><patternFill patternType=\"solid\"><fgColor rgb=\"FFFFFF00\"/></patternFill></fill></fills>"
        + "<borders><border><left/><right/><top/><bottom/></border><border><left style=\"thin\"/><right/><top/><bottom/></border></borders>"
        + "<cellXfs count=\"8\"><xf fontId=\"0\" fillId=\"0\" borderId=\"0\"/><xf fontId=\"1\" fillId=\"0\" borderId=\"0\" applyFont=\"1\"/>"
        + "<xf fontId=\"0\" fillId=\"2\" borderId=\"0\" applyFill=\"1\"/>"
        + "<xf fontId=\"0\" fillId=\"0\" borderId=\"0\" applyAlignment=\"1\"><alignment indent=\"2\" wrapText=\"1\"/></xf>"
        + "<xf fontId=\"0\" fillId=\"0\" borderId=\"0\" applyAlignment=\"1\"><alignment horizontal=\"centerContinuous\"/></xf>"
        + "<xf fontId=\"2\" fillId=\"0\" borderId=\"1\" applyFont=\"1\" applyBorder=\"1\"/>"
        + "<xf fontId=\"0\" fillId=\"0\" borderId=\"0\" applyAlignment=\"1\"><alignment wrapText=\"0\"/></xf>"
        + "<xf fontId=\"0\" fillId=\"0\" borderId=\"1\" applyBorder=\"1\"/></cellXfs></styleSheet>";

    /// <summary>
    /// Slots use sysClr, srgbClr, prstClr, hslClr and scrgbClr, so every colour kind is resolved;
    /// the expected theme list starts with lt1 before dk1 and lt2 before dk2.
    /// </summary>
    const string Theme = "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"T\"><a:themeElements><a:clrScheme name=\"T\">"
        + "<a:dk1><a:sysClr val=\"windowText\" lastClr=\"000000\"/></a:dk1><a:lt1><a:sysClr val=\"window\" lastClr=\"FFFFFF\"/></a:lt1>"
        + "<a:dk2><a:srgbClr val=\"44546A\"/></a:dk2><a:lt2><a:srgbClr val=\"E7E6E6\"/></a:lt2><a:accent1><a:srgbClr val=\"4472C4\"/></a:accent1>"
        + "<a:accent2><a:srgbClr val=\"ED7D31\"/></a:accent2><a:accent3><a:sysClr val=\"highlight\" lastClr=\"0078D7\"/></a:accent3><a:accent4><a:prstClr val=\"gold\"/></a:accent4>"
        + "<a:accent5><a:hslClr hue=\"14400000\" sat=\"100000\" lum=\"50000\"/></a:accent5><a:accent6><a:scrgbClr r=\"50000\" g=\"100000\" b=\"0\"/></a:accent6>"
        + "<a:hlink><a:srgbClr val=\"0563C1\"/></a:hlink><a:folHlink><a:srgbClr val=\"954F72\"/></a:folHlink></a:clrScheme></a:themeElements></a:theme>";

    // A1:C1 merged title, hidden column B and row 3, a custom row 1, a centered-across A5, an empty merge E6:F8 without cells,
    // conditional formats, an OLE object anchored on C9:E12
    const string First = "<worksheet " + NS + " xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\" xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\" xmlns:x14=\"http://schemas.microsoft.com/office/spreadsheetml/2009/9/main\">"
        + "<sheetFormatPr defaultRowHeight=\"15\" baseColWidth=\"8\"/>"
        + "<cols><col min=\"1\" max=\"1\" width=\"20\" customWidth=\"1\"/><col min=\"2\" max=\"2\" width=\"9\" hidden=\"1\"/><col min=\"3\" max=\"3\" width=\"12\"/><col min=\"4\" max=\"4\" width=\"8\" style=\"3\"/></cols><sheetData>"
        + "<row r=\"1\" ht=\"30\" customHeight=\"1\"><c r=\"C1\" s=\"1\"/><c r=\"A1\" s=\"1\" t=\"inlineStr\"><is><t>Title</t></is></c></row>"
        + "<row r=\"2\"><c r=\"A2\"><v>2.5</v></c><c r=\"C2\" s=\"3\" t=\"inlineStr\"><is><t>Indented</t></is></c><c r=\"D2\" s=\"5\"><v>42</v></c></row>"
        + "<row r=\"3\" hidden=\"1\"><c r=\"A3\"><v>3</v></c><c r=\"D3\"><v>4</v></c></row>"
        + "<row r=\"4\" s=\"2\" customFormat=\"1\"><c r=\"A4\" s=\"6\" t=\"inlineStr\"><is><t>no wrap</t></is></c><c r=\"C4\"><v>1</v></c></row>"
        + "<row r=\"5\"><c r=\"A5\" s=\"4\" t=\"inlineStr\"><is><t>Across</t></is></c><c r=\"B5\" s=\"4\"/><c r=\"C5\" s=\"4\"/><c r=\"D5\" s=\"7\"/></row></sheetData>"
        + "<mergeCells><mergeCell ref=\"A1:C1\"/><mergeCell ref=\"E6:F8\"/></mergeCells>"
        + "<conditionalFormatting sqref=\"'First'!$A$1:C5 D:D\"><cfRule type=\"containsText\" dxfId=\"0\" priority=\"3\" operator=\"containsText\" text=\"x\"><formula>1</formula></cfRule></conditionalFormatting>"
        + "<conditionalFormatting sqref=\"A2:A10\"><cfRule type=\"cellIs\" dxfId=\"0\" priority=\"2\" operator=\"greaterThan\"><formula>1</formula></cfRule>"
        + "<cfRule type=\"timePeriod\" priority=\"1\" timePeriod=\"yesterday\" stopIfTrue=\"1\"><formula>TODAY()-1</formula></cfRule></conditionalFormatting>"
        + "<oleObjects><mc:AlternateContent><mc:Choice Requires=\"x14\"><oleObject progId=\"Package\" shapeId=\"1025\" r:id=\"rId7\"><objectPr r:id=\"rId8\"><anchor>"
        + "<from><xdr:col>2</xdr:col><xdr:colOff>19050</xdr:colOff><xdr:row>8</xdr:row><xdr:rowOff>9525</xdr:rowOff></from>"
        + "<to><xdr:col>4</xdr:col><xdr:colOff>0</xdr:colOff><xdr:row>11</xdr:row><xdr:rowOff>0</xdr:rowOff></to></anchor></objectPr></oleObject></mc:Choice></mc:AlternateContent></oleObjects></worksheet>";

    /// <summary>
    /// Returns the path of a new workbook in a uniquely named temp file. effects goes inside the
    /// picture's blip, so a caller can replace the default brightness/contrast and grayscale with
    /// another effect.
    /// </summary>
    static string Book(string effects = "<a:lum bright=\"20000\" contrast=\"40000\"/><a:grayscl/>")
    {
        string path = Path.Combine(Path.GetTempPath(), "xlsxtest-" + Guid.NewGuid() + ".xlsx");
        using (var doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
        {
            var wb = doc.AddWorkbookPart();
            // The stylesheet and theme parts are parsed from the XML strings above.
            wb.AddNewPart<WorkbookStylesPart>().Stylesheet = new Stylesheet(Styles);
            wb.AddNewPart<ThemePart>().Theme = new A.Theme(Theme);
            var sheets = new Sheets();
            // The second sheet holds one value, and the third sets its own default row height and
            // column width.
            string[] xml = { First, "<worksheet " + NS + "><sheetData><row r=\"1\"><c r=\"A1\"><v>7</v></c></row></sheetData></worksheet>",
                             "<worksheet " + NS + "><sheetFormatPr defaultRowHeight=\"12\" defaultColWidth=\"10\"/><sheetData><row r=\"2\"><c r=\"B2\"><v>0.75</v></c></row></sheetData></worksheet>" };
            string[] names = { "First", "Hidden", "Second" };
            for (int i = 0; i < 3; i++)
            {
                var wsp = wb.AddNewPart<WorksheetPart>();
                wsp.Worksheet = new Worksheet(xml[i]);
                // Only the second sheet, Hidden, gets a State, so with default options the pages
                // come from First and Second.
                sheets.Append(new Sheet { Name = names[i], SheetId = (uint)i + 1, Id = wb.GetIdOfPart(wsp), State = i == 1 ? SheetStateValues.Hidden : null });
                // Only the first sheet gets a drawing part and the picture.
                if (i != 0)
                    continue;
                var drawings = wsp.AddNewPart<DrawingsPart>();
                var image = drawings.AddImagePart(ImagePartType.Png);
                using (var s = new MemoryStream(Convert.FromBase64String(Png4x1)))
                    image.FeedData(s);
                // One-cell anchor at zero-based column 6, row 1. r:embed carries the image part's
                // relationship id, and the picture is named P, as the picture results expect.
                drawings.WorksheetDrawing = new DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing("<xdr:wsDr xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                    + "<xdr:oneCellAnchor><xdr:from><xdr:col>6</xdr:col><xdr:colOff>0</xdr:colOff><xdr:row>1</xdr:row><xdr:rowOff>0</xdr:rowOff></xdr:from><xdr:ext cx=\"100\" cy=\"100\"/>"
                    + "<xdr:pic><xdr:nvPicPr><xdr:cNvPr id=\"2\" name=\"P\"/><xdr:cNvPicPr/></xdr:nvPicPr><xdr:blipFill><a:blip r:embed=\"" + drawings.GetIdOfPart(image) + "\">" + effects + "</a:blip></xdr:blipFill><xdr:spPr/></xdr:pic><xdr:clientData/></xdr:oneCellAnchor></xdr:wsDr>");
                // Links the drawing part to its worksheet by relationship id.
                wsp.Worksheet.Append(new Drawing { Id = wsp.GetIdOfPart(drawings) });
            }
            // The workbook is created only after all three Sheet entries are appended.
            wb.Workbook = new Workbook(sheets);
        }
        return path;
    }

    /// <summary>
    /// Options are applied before LoadPage, and any status other than 1 fails with the filter's
    /// error. The engine's recorded calls are then appended to Results with an engine: prefix,
    /// which is how the grid test finds the measured text extent.
    /// </summary>
    static XlsxFilter Load(string path, int page, Action<XlsxFilter> options = null)
    {
        using var engine = new RecordingEngine();
        var filter = new XlsxFilter();
        options?.Invoke(filter);
        int ret = filter.LoadPage(path, page, engine.Handle);
        Assert.True(ret == 1, filter.Error);
        filter.Results.AddRange(engine.Calls.Select(c => "engine: " + c));
        return filter;
    }

    /// <summary>
    /// The book and its first page are built lazily, once, and shared by every test that uses Sheet
    /// or CellAt, so a change to shared state, such as the grid's scale factor, carries over unless
    /// it is put back.
    /// </summary>
    static readonly Lazy<string> book = new Lazy<string>(() => Book());
    static readonly Lazy<XlsxFilter> page1 = new Lazy<XlsxFilter>(() => Load(book.Value, 1));
    /// <summary>
    /// pageSheet is the sheet the loaded page belongs to.
    /// </summary>
    static MyWorksheet Sheet => page1.Value.pageSheet;
    static CellObject2 CellAt(string cellRef) => Sheet.cellTable[cellRef];

    // Sheets and pages
    [Fact]
    public void PagesSkipHiddenSheetsUnlessAsked()
    {
        // Page 2 skips the hidden sheet and lands on Second.
        var filter = Load(book.Value, 2);
        Assert.Equal("Second", filter.pageSheet.sheetName);
        Assert.Contains("workbook sheets=2 pages=2 page=2 sheet=2 pagesBefore=1 pageInSheet=1 pageSize=816x1056", filter.Results);

        // With hidden sheets shown, page 2 is Hidden, the workbook counts three sheets, and sheet
        // 3 has two pages before it.
        filter = Load(book.Value, 2, f => { f.ShowHiddenSheets = 1; f.Flags = 2; });
        Assert.Equal("Hidden", filter.pageSheet.sheetName);
        Assert.Equal(3, M.GetSheetCount(filter.xlsx));
        Assert.Equal(3, M.GetSheetIndexFromPage(filter.xlsx, 3));
        Assert.Equal(2, M.GetPagesBeforeSheet(filter.xlsx, 3));
    }

    [Fact]
    public void FixedPageSizeIsThePageLessItsMargins()
    {
        // The page is 816x1056; subtracting 48 + 48 and 72 + 24 leaves 720x960.
        var filter = Load(book.Value, 1, f => { f.Flags = 1; f.PageWidth = 816; f.PageHeight = 1056; f.LeftMargin = f.RightMargin = 48; f.TopMargin = 72; f.BottomMargin = 24; });
        Assert.Contains("pageSize=720x960", filter.Results[0]);
    }

    [Fact]
    public void APagePastTheEndOrABrokenFileIsRefused()
    {
        var filter = new XlsxFilter();
        // With the hidden sheet skipped there are only two pages, so page 3 returns -2 and an
        // error naming the page count.
        Assert.Equal(-2, filter.LoadPage(book.Value, 3, null));
        Assert.Contains("no page 3: the workbook has 2 page(s)", filter.Error);

        // A file that is not a zip package makes LoadPage return -1.
        string broken = Path.GetTempFileName();
        File.WriteAllText(broken, "not a zip");
        filter = new XlsxFilter();
        Assert.Equal(-1, filter.LoadPage(broken, 1, null));
        Assert.Contains("not a readable workbook", filter.Error);
    }

    // References
    [Fact]
    public void ConditionalFormatReferencesKeepSheetNamesAbsoluteFlagsAndWholeColumns()
    {
        // The containsText rule with priority 3 comes from sqref 'First'!$A$1:C5 D:D.
        CellRange[] ranges = Sheet.condFmts.Single(c => c.m_topPriority == 3).m_refRanges;
        Assert.Equal("First", ranges[0].sheetName);
        // The first range runs from column 1, row 1, to column 3, row 5, with the quotes dropped
        // from the sheet name.
        Assert.Equal(new uint[] { 1, 1, 3, 5 }, new[] { ranges[0].cellRange[0].col, ranges[0].cellRange[0].row, ranges[0].cellRange[1].col, ranges[0].cellRange[1].row });
        // $A$1 keeps its absolute column, while C5 is relative.
        Assert.Equal((1, 1, 0, 1), (ranges[0].cellRange[0].absCol, ranges[0].cellRange[0].absRow, ranges[0].cellRange[1].absCol, ranges[0].validRange));
        // D:D is read as a whole column.
        Assert.Equal(1, ranges[1].wholeColumn);
    }

    [Fact]
    public void CellReferencesAndTheirInverse()
    {
        // A reference without digits, such as AB, has row 0, and the $ signs are ignored when
        // finding column AB = 26 + 2 = 28.
        Assert.Equal(10u, M.GetRowIndex("B10"));
        Assert.Equal(0u, M.GetRowIndex("AB"));
        Assert.Equal(28, M.GetColumnIndex("$AB$10"));
        string cellRef = null;
        Assert.Equal(1, CellRef.GenCellReference(28, 10, ref cellRef));
        Assert.Equal("AB10", cellRef);
        // Column 16384 and row 1048576 are the last cell, XFD1048576; column 0 is refused with
        // -13.
        CellRef.GenCellReference(16384, 1048576, ref cellRef);
        Assert.Equal("XFD1048576", cellRef);
        Assert.Equal(-13, CellRef.GenCellReference(0, 1, ref cellRef));
        // The reversed corners C5:A1 still give last row 5 and last column 3.
        var bounds = M.GetCellBounds("C5:A1");
        Assert.Equal((5u, 3u), (bounds.RowLast, bounds.ColLast));
        // A sheet-qualified reference counts as a cell reference, a function call does not, and
        // XFE lies past the last column.
        Assert.Equal(1, CellRef.IsCellRef("Sheet1!A1"));
        Assert.Equal(0, CellRef.IsCellRef("SUM(A1)"));
        Assert.Equal(0, new CellRef("XFE1").validRef);
        var range = new CellRange("'My Sheet'!$A$1:C5");
        Assert.Equal(("My Sheet", 1u, 5u, 1), (range.sheetName, range.cellRange[0].row, range.cellRange[1].row, range.validRange));
    }

    // Cells
    [Fact]
    public void CellsAreSortedRowThenColumnWithoutBlankCells()
    {
        // Row 1 lists C1 before A1, but cells come sorted by row then column. B5 and C5, whose
        // style 4 only aligns, are left out, while D5 with its border stays.
        string[] refs = Sheet.sortedCells.Select(c => c.cellRef).ToArray();
        Assert.Equal(new[] { "A1", "C1", "A2", "C2", "D2", "A3", "D3", "A4", "C4", "A5", "D5", "E6" }, refs);
        CellObject2 e6 = CellAt("E6");   // the first cell of a merge without cells, added empty
        // E6 is row 6, column 5, flagged empty, and has no differential format (-1).
        Assert.Equal((1, 6u, (ushort)5, -1), (e6.empty, e6.uRow, e6.uCol, e6.dxfIndex));
        Assert.Equal(0, M.IsCellEmpty((Cell)CellAt("A2").Element));
        // Style 4 only aligns, so a cell with it is blank; a border (style 7) or a fill (style 2)
        // makes it not blank.
        Assert.Equal(1, M.IsCellBlank(page1.Value.xlsx, Sheet, new Cell { StyleIndex = 4 }));
        Assert.Equal(0, M.IsCellBlank(page1.Value.xlsx, Sheet, new Cell { StyleIndex = 7 }));
        Assert.Equal(0, M.IsStyleBlank(page1.Value.xlsx, 2));
    }

    // Merges
    [Fact]
    public void MergedAndCenteredAcrossCellsSpanTheirColumns()
    {
        // The merge A1:C1 spans A 150 + hidden B 0 + C 90 = 240 px, in row 1's 40 px height. A1
        // holds text, so the merge is not all empty.
        Assert.Equal((240f, 40f, 1), (CellAt("A1").fWidth, CellAt("A1").fHeight, CellAt("A1").merged));
        Assert.Equal(0, CellAt("A1").MyMergeCell.bAllEmpty);
        // E6:F8 spans two default columns, 60 + 60 = 120, and three default rows, 3 * 20 = 60.
        Assert.Equal((120f, 60f), (CellAt("E6").fWidth, CellAt("E6").fHeight));
        Assert.Equal(240f, CellAt("A5").fWidth);   // A + hidden B + C; D is not centered across
        Assert.Equal(0, M.IsCellMerged(Sheet, CellAt("D5")));
    }

    // Grid
    [Fact]
    public void GridWidthsComeFromTheDigitWidthTheEngineMeasures()
    {
        XlsxGrid grid = Sheet.grid;
        // The engine measured the digit 0 at 7.5 px wide, which every column width is based on.
        Assert.Contains("engine: GetDrawTextExtent height=15 cx=7.5 cy=15 text=0", page1.Value.Results);
        Assert.Equal(60, grid.GetDefaultColWidth());     // 8 characters of 7.5 px
        // Column widths in characters times 7.5: A is 20 * 7.5 = 150, hidden B is 0, C is 12 * 7.5
        // = 90, and D and the rest are 8 * 7.5 = 60.
        Assert.Equal(new[] { 150.0, 0, 90, 60, 60, 60 }, Enumerable.Range(1, 6).Select(c => grid.GetColWidth((uint)c)));
        Assert.Equal(1, grid.IsColumnHidden(2));
        // The x offset of column 4 is 150 + 0 + 90 = 240.
        Assert.Equal(240, grid.GetXOffset(4));
        // Row 1's custom 30 pt is 40 px, the default 15 pt is 20 px, and hidden row 3 is 0.
        Assert.Equal(new[] { 40.0, 20, 0, 20 }, Enumerable.Range(1, 4).Select(r => grid.GetRowHeight((uint)r)));
        // Row 1 has a custom height, so it is not adjusted, and row 4's customFormat makes its
        // style 2 apply.
        Assert.Equal((0, 1, 1, 2), (grid.AdjustRowHeight(1), grid.IsRowHidden(3), grid.UseRowFormat(4), grid.GetRowStyleIndex(4)));
        // Rows 1 to 4 inclusive: 40 + 20 + 0 + 20 = 80.
        Assert.Equal(80, grid.GetHeightFromTo(1, 4));
        Assert.Equal(100, grid.GetYOffset(6));   // 40 + 20 + 0 + 20 + 20
        // A scale of 2 doubles column A to 300; setting the scale back to 1.0 restores 150 without
        // another ScaleGrid.
        grid.SetScaleFactor(2.0);
        grid.ScaleGrid();
        Assert.Equal(300, grid.GetColWidth(1));
        grid.SetScaleFactor(1.0);
        Assert.Equal(150, grid.GetColWidth(1));
    }

    // Styles and fonts
    [Fact]
    public void FontsIndentsAndWrapOfTheCells()
    {
        var xlsx = page1.Value.xlsx;
        var font = new MyLogFont();
        // A1 has style 1, which uses the bold size-14 font.
        font.SetMyLogFont(M.GetCellFont(xlsx, Sheet, CellAt("A1")));
        Assert.Equal(("Arial", 14.0, 700), (font.lfFaceName, font.lfUnconvertedFontSize, font.lfWeight));   // <b/> without val is bold
        // D2 has style 5, whose font sets italic, strike and underline but no size, and 11 is
        // reported.
        font.SetMyLogFont(M.GetCellFont(xlsx, Sheet, CellAt("D2")));
        Assert.Equal(("Times New Roman", 11.0, 1, 1, 1), (font.lfFaceName, font.lfUnconvertedFontSize, font.lfItalic, font.lfUnderline, font.lfStrikeOut));
        // C2 has style 3: indent 2 with wrap on.
        CellFormat c2 = M.GetCellFormat(xlsx, Sheet, (Cell)CellAt("C2").Element);
        Assert.Equal((2u, true), (M.GetIndent(xlsx, c2), M.GetWrapText(xlsx, c2)));
        Assert.False(M.GetWrapText(xlsx, M.GetCellFormat(xlsx, Sheet, 6)));   // wrapText="0"
        // An index past the eight cell formats falls back to the sheet's default cell format.
        Assert.Same(Sheet.defaultCellXf, M.GetCellFormat(xlsx, Sheet, 99));
        Assert.Equal(2, M.GetDefaultStyleIndex(Sheet, 4, 4));   // the row's format first
        Assert.Equal(3, M.GetDefaultStyleIndex(Sheet, 3, 4));   // then the column's
        // Row 2 has no format and column A no style, so neither gives one.
        Assert.Equal(-1, M.GetDefaultStyleIndex(Sheet, 2, 1));
    }

    // Colours
    [Fact]
    public void ThemeColoursOfEveryColourKind()
    {
        string[] expected = { "#FFFFFF", "#000000", "#E7E6E6", "#44546A", "#4472C4", "#ED7D31", "#0078D7", "#FFD700", "#0000FF", "#7FFF00", "#0563C1", "#954F72" };
        Assert.Equal(expected.Select((c, i) => "theme color " + i + " " + c), page1.Value.Results.Where(l => l.StartsWith("theme color")));
    }

    [Fact]
    public void ColourRules()
    {
        var xlsx = page1.Value.xlsx;
        // Colours come back as 0xAABBGGRR, so hex FF0000 puts FF in the lowest byte; the system
        // colours use the window and window-text colours.
        Assert.Equal(0xFF0000FFu, M.GetLineReferenceColor(xlsx, new A.LineReference(new A.RgbColorModelHex { Val = "FF0000" })));
        Assert.Equal(0xFFFFFFFFu, M.GetColorTypeColor(xlsx, new A.ForegroundColor(new A.SystemColor { Val = A.SystemColorValues.Window })));
        Assert.Equal(0xFF000000u, M.GetLineReferenceColor(xlsx, new A.LineReference(new A.SystemColor { Val = A.SystemColorValues.WindowText })));
        // A hue of 7200000 is 120 degrees, which at full saturation and half lightness is pure
        // green.
        Assert.Equal(0xFF00FF00u, M.GetChartColor(new A.Accent1Color(new A.HslColor { HueValue = 7200000, SatValue = 100000, LumValue = 50000 })));
        Assert.Equal(0xFF00008Bu, M.GetColorTypeColor(xlsx, new A.ForegroundColor(new A.PresetColor { Val = A.PresetColorValues.DarkRed })));
        Assert.Equal(0xFF0000FFu, M.GetChartColor(new A.Accent1Color(new A.RgbColorModelPercentage { RedPortion = 100000, GreenPortion = 0, BluePortion = 0 })));
        // accent2 ED7D31: a 50% tint halfway to white, a 50% shade halfway to black, lumMod 0 black
        Assert.Equal(0xFF98BEF6u, M.GetColorTypeColor(xlsx, new A.ForegroundColor(new A.SchemeColor(new A.Tint { Val = 50000 }) { Val = A.SchemeColorValues.Accent2 })));
        // A 50% shade halves each channel: ED to 76, 7D to 3E, 31 to 18.
        Assert.Equal(0xFF183E76u, M.GetColorTypeColor(xlsx, new A.ForegroundColor(new A.SchemeColor(new A.Shade { Val = 50000 }) { Val = A.SchemeColorValues.Accent2 })));
        Assert.Equal(0xFF000000u, M.GetColorTypeColor(xlsx, new A.ForegroundColor(new A.SchemeColor(new A.LuminanceModulation { Val = 0 }) { Val = A.SchemeColorValues.Accent2 })));
        // A lumMod of 50% halves pure red's lightness, taking FF to 7F in the red byte.
        Assert.Equal(0xFF00007Fu, M.ApplyColorModifiers(0xFF0000FFu, new A.RgbColorModelHex(new A.LuminanceModulation { Val = 50000 }) { Val = "FF0000" }));   // red's hue of 1 is 0
        Assert.Equal(0xFFFFFFFFu, M.GetColorTypeColor(xlsx, new A.ForegroundColor(new A.SchemeColor { Val = A.SchemeColorValues.Background1 })));
        // without a theme: the system's window text and window colours, else the sheet's background
        Assert.Equal((0xFF000000u, 0xFFFFFFFFu, 0xFFFFFFFFu), (M.GetThemeColor(new XlsxExporter(), 1), M.GetThemeColor(new XlsxExporter(), 0), M.GetThemeColor(new XlsxExporter(), 4)));
        // The preset colour 66CDAA comes back byte-reversed as FFAACD66.
        Assert.Equal(0xFFAACD66u, M.GetColorTypeColor(xlsx, new A.ForegroundColor(new A.PresetColor { Val = A.PresetColorValues.MediumAquamarine2010 })));
    }

    // Conditional formats
    [Fact]
    public void ConditionalFormatsAreSortedByPriority()
    {
        // The two groups are ordered by their top priority, 1 and then 3, and rules within a group
        // by priority: the timePeriod rule, priority 1, comes before the cellIs rule listed ahead
        // of it in the XML.
        Assert.Equal(new[] { 1, 3 }, Sheet.condFmts.Select(c => c.m_topPriority));
        CfRule[] rules = Sheet.condFmts[0].m_cfRules;
        // The timePeriod rule has no dxfId, so it reads as -1.
        Assert.Equal((_CfRuleType.CF_RULE_TYPE_TIME_PERIOD, _CfTimePeriod.CF_TIME_PERIOD_YESTERDAY, 1, -1), (rules[0].m_type, rules[0].m_timePeriod, rules[0].m_stopIfTrue, rules[0].m_dxfId));
        Assert.Equal((_CfRuleType.CF_RULE_TYPE_CELL_IS, _CfOperator.CF_OPERATOR_GREATER_THAN, "1", 0), (rules[1].m_type, rules[1].m_operator, rules[1].m_formula, rules[1].m_dxfId));
        Assert.Equal("x", Sheet.condFmts[1].m_cfRules[0].m_text);
        // Parsing null gives -13 for both a format and a rule.
        Assert.Equal(-13, new CondFmt().Parse(null));
        Assert.Equal(-13, new CfRule().Parse(null));
    }

    // Embedded objects
    [Fact]
    public void OleAnchorIsReadIntoAnEmbeddedObject()
    {
        EmbeddedObject o = Sheet.embeddedObjs.Single();
        // The zero-based anchor columns 2 and 4 and rows 8 and 11 become 3, 5, 9 and 12, with the
        // EMU offsets kept. rId is the objectPr's r:id, not the oleObject's.
        Assert.Equal(("rId8", 3u, 19050u, 9u, 9525u, 5u, 12u), (o.rId, o.colFrom, o.colFromOffset, o.rwFrom, o.rwFromOffset, o.colTo, o.rwTo));
    }

    // Picture effects
    [Fact]
    public void PictureEffectsWorkOnThePicturesOwnPixels()
    {
        // red, green, blue, white: brighter by 20%, contrast up 40%, then gray
        Assert.Contains("picture P 4x1 effects=lum,grayscl ret=1 bpp=8 row0=76,150,29,255", page1.Value.Results);
        // A separate book whose picture carries only a biLevel effect, loaded at its page 1.
        var filter = Load(Book("<a:biLevel thresh=\"50000\"/>"), 1);
        // bi-level stays behind the support lock (no unlock key): the pixels stay red, green, blue, white
        Assert.Contains(filter.Results, r => r.StartsWith("picture P 4x1 effects=biLevel ") && r.EndsWith(" bpp=24 row0=#FF0000,#00FF00,#0000FF,#FFFFFF"));
    }

    // Numbers and strings
    [Fact]
    public void NumbersOfTheCells()
    {
        // 2.5 is not whole and is shown as the fraction 5/2.
        Assert.Contains(page1.Value.Results, l => l.StartsWith("cell A2 ") && l.EndsWith("number=2.5 nan=0 whole=0 fraction=5/2"));
        int num, den;
        M.GetFraction(0.75, &num, &den);
        Assert.Equal((3, 4), (num, den));
        // Surrounding spaces, a group separator and an exponent are all accepted: -1234.5e1 =
        // -12345.
        Assert.True(M.TryParseDouble(" -1,234.5e1 ", page1.Value.xlsx.culture, out double value));
        Assert.Equal(-12345, value);
        // IsWholeNumber(-3) is 1, IsIntegral(2.5) is 0, and AreClose(1, 1.1, 0.01) is 0 because
        // 0.1 exceeds the 0.01 tolerance.
        Assert.Equal((1, 0, 1, 0), (M.IsWholeNumber(-3), M.IsIntegral(2.5), M.IsNaN(double.NaN), M.AreClose(1, 1.1, 0.01)));
        // With null, GetTime64 gives the current Unix time, checked within five seconds.
        Assert.InRange(M.GetTime64(null), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);
        Assert.Equal((50000, -1), (M.ParseFormulaValue(page1.Value.xlsx, null, "val 50000"), M.ParseFormulaValue(page1.Value.xlsx, null, "*/ w 1 2")));
    }

    [Fact]
    public void BorrowingAMonthAddsTheDaysOfThePreviousMonth()
    {
        // Each case borrows the previous month's length: from January the year drops and December
        // adds 31 (5 → 36), a leap February adds 29 (34), a common February 28 (33), and April 30
        // (35).
        int[][] cases = { new[] { 2023, 1, 5, 2022, 12, 36 }, new[] { 2023, 8, 5, 2023, 7, 36 }, new[] { 2024, 3, 5, 2024, 2, 34 }, new[] { 2023, 3, 5, 2023, 2, 33 }, new[] { 2023, 5, 5, 2023, 4, 35 } };
        foreach (int[] c in cases)
        {
            int y = c[0], m = c[1], d = c[2];
            M.BorrowMonth(&y, &m, &d);
            Assert.Equal((c[3], c[4], c[5]), (y, m, d));
        }
    }

    [Fact]
    public void NativeStringCopiesTruncateOrRefuse()
    {
        // Room for five characters plus the terminator.
        char* buffer = stackalloc char[6];
        // Truncated to five characters and terminated.
        M.CopyToNativeString(buffer, 6, "Spreadsheet");
        Assert.Equal("Sprea", new string(buffer));
        // Five characters fit exactly with the terminator.
        M.CopyToNativeBuffer(buffer, 6, "Sheet");
        Assert.Equal("Sheet", new string(buffer));
        // Eight characters do not fit, so the buffer ends up holding an empty string.
        M.CopyToWideBuffer(buffer, 6, "Too long");
        Assert.Equal("", new string(buffer));
    }

    // The OpenXml assembly from the program's directory
    [Fact]
    public void OpenXmlAssemblyIsResolvedFromTheProgramsDirectory()
    {
        // The DocumentFormat.OpenXml name resolves to the DLL in the base directory; any other
        // name gives null.
        var assembly = M.ResolveOpenXmlAssembly(null, new ResolveEventArgs("DocumentFormat.OpenXml, Version=2.20.0.0"));
        Assert.Equal(Path.Combine(AppContext.BaseDirectory, "DocumentFormat.OpenXml.dll"), assembly.Location);
        Assert.Null(M.ResolveOpenXmlAssembly(null, new ResolveEventArgs("Other")));
    }
}
