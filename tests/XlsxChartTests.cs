/*
 * Tests how the charts of a worksheet are drawn. Book builds an in-memory workbook holding one
 * sheet, a theme and a single chart anchored over a cell range. Draw opens that workbook, runs
 * XlsxModule.DrawSheetCharts against a RecordingEngine, and returns the recorded drawing calls as
 * text lines. Field, Text, Drawn and Texts parse those lines, so the tests compare positions,
 * sizes, colours and label texts instead of pixels. Two tests instead write the workbook to a temp
 * file and go through XlsxFilter.LoadPage.
 */
extern alias xlsx;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;
using XlsxExporter = xlsx::XlsxWindows.XlsxExporter;
using MyWorksheet = xlsx::XlsxWindows.MyWorksheet;
using XlsxModule = xlsx::Module1;
using A = DocumentFormat.OpenXml.Drawing;
using C = DocumentFormat.OpenXml.Drawing.Charts;

// The charts of a sheet, drawn through XlsxModule.DrawSheetCharts on the recording engine:
// one workbook per chart family, built here with a theme whose accents are 112233, 445566, 778899, AABBCC.
public class XlsxChartTests
{
    /// <summary>
    /// Declares the c and a prefixes on the chartSpace root, so the title, plot area and legend
    /// fragments spliced into it can use the prefixes without declaring them.
    /// </summary>
    const string Ns = "xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"";

    /// <summary>
    /// One series with a cached name, string categories and numeric values, each behind a cell
    /// reference. Values are formatted with the invariant culture, so a culture with a decimal
    /// comma cannot put a comma into the XML. ptCount is taken from each array, so the categories
    /// and values can differ in length.
    /// </summary>
    static string Series(int idx, string name, string[] cats, double[] vals) =>
        $"<c:ser><c:idx val=\"{idx}\"/><c:order val=\"{idx}\"/><c:tx><c:strRef><c:f>S!$A$1</c:f><c:strCache><c:ptCount val=\"1\"/><c:pt idx=\"0\"><c:v>{name}</c:v></c:pt></c:strCache></c:strRef></c:tx>" +
        "<c:cat><c:strRef><c:f>S!$B$1</c:f><c:strCache><c:ptCount val=\"" + cats.Length + "\"/>" + string.Concat(cats.Select((c, i) => $"<c:pt idx=\"{i}\"><c:v>{c}</c:v></c:pt>")) + "</c:strCache></c:strRef></c:cat>" +
        "<c:val><c:numRef><c:f>S!$B$2</c:f><c:numCache><c:formatCode>General</c:formatCode><c:ptCount val=\"" + vals.Length + "\"/>" +
        string.Concat(vals.Select((v, i) => $"<c:pt idx=\"{i}\"><c:v>{v.ToString(CultureInfo.InvariantCulture)}</c:v></c:pt>")) + "</c:numCache></c:numRef></c:val></c:ser>";

    /// <summary>
    /// A category axis with id 1 and a value axis with id 2 that cross each other, titled Region
    /// and Units, with major gridlines on the value axis. catPos and valPos choose the sides: b and
    /// l for columns and lines, l and b for horizontal bars.
    /// </summary>
    static string Axes(string catPos, string valPos) =>
        $"<c:catAx><c:axId val=\"1\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/><c:axPos val=\"{catPos}\"/><c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>Region</a:t></a:r></a:p></c:rich></c:tx></c:title><c:majorTickMark val=\"out\"/><c:crossAx val=\"2\"/></c:catAx>" +
        $"<c:valAx><c:axId val=\"2\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/><c:axPos val=\"{valPos}\"/><c:majorGridlines/><c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>Units</a:t></a:r></a:p></c:rich></c:tx></c:title><c:numFmt formatCode=\"General\" sourceLinked=\"1\"/><c:majorTickMark val=\"cross\"/><c:crossAx val=\"1\"/><c:crossBetween val=\"between\"/></c:valAx>";

    /// <summary>
    /// Set by each Draw to the count DrawSheetCharts returned. A test should read it right after
    /// its own Draw call.
    /// </summary>
    static int drawn;

    // A workbook of one sheet with the chart anchored from B2 to J16.
    static MemoryStream Book(string plotArea, string title, string legend)
    {
        var stream = new MemoryStream();
        using (var doc = SpreadsheetDocument.Create(stream, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
        {
            var wb = doc.AddWorkbookPart();
            wb.Workbook = new Workbook(new Sheets(new Sheet { Name = "S", SheetId = 1, Id = "rId1" }));
            wb.AddNewPart<WorkbookStylesPart>().Stylesheet = new Stylesheet(new Fonts(new Font()), new Fills(new Fill()), new Borders(new Border()), new CellFormats(new CellFormat()) { Count = 1 });
            var theme = wb.AddNewPart<ThemePart>();
            theme.Theme = new A.Theme("<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"T\"><a:themeElements><a:clrScheme name=\"T\">" +
                "<a:dk1><a:srgbClr val=\"000000\"/></a:dk1><a:lt1><a:srgbClr val=\"FFFFFF\"/></a:lt1><a:dk2><a:srgbClr val=\"222222\"/></a:dk2><a:lt2><a:srgbClr val=\"EEEEEE\"/></a:lt2>" +
                "<a:accent1><a:srgbClr val=\"112233\"/></a:accent1><a:accent2><a:srgbClr val=\"445566\"/></a:accent2><a:accent3><a:srgbClr val=\"778899\"/></a:accent3><a:accent4><a:srgbClr val=\"AABBCC\"/></a:accent4>" +
                "<a:accent5><a:srgbClr val=\"DDEEFF\"/></a:accent5><a:accent6><a:srgbClr val=\"123456\"/></a:accent6><a:hlink><a:srgbClr val=\"0000FF\"/></a:hlink><a:folHlink><a:srgbClr val=\"800080\"/></a:folHlink>" +
                "</a:clrScheme><a:fontScheme name=\"T\"><a:majorFont><a:latin typeface=\"Cambria\"/></a:majorFont><a:minorFont><a:latin typeface=\"Calibri\"/></a:minorFont></a:fontScheme></a:themeElements></a:theme>");
            // The sheet, its drawing and the chart each use rId1. Relationship ids are scoped to
            // the part that owns them, so the same id does not clash.
            var ws = wb.AddNewPart<WorksheetPart>("rId1");
            ws.Worksheet = new Worksheet(new SheetData());
            var drawings = ws.AddNewPart<DrawingsPart>("rId1");
            ws.Worksheet.Append(new Drawing { Id = "rId1" });
            var chart = drawings.AddNewPart<ChartPart>("rId1");
            chart.ChartSpace = new C.ChartSpace($"<c:chartSpace {Ns}><c:chart>{title}<c:plotArea><c:layout/>{plotArea}</c:plotArea>{legend}</c:chart></c:chartSpace>");
            // A two-cell anchor from zero-based column 1, row 1 to column 9, row 16, which is B2
            // to J16: 8 columns and 15 rows. At 64 by 20 px per cell, that gives the 512 x 300
            // chart area the column chart test expects.
            drawings.WorksheetDrawing = new DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing(
                "<xdr:wsDr xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\">" +
                "<xdr:twoCellAnchor><xdr:from><xdr:col>1</xdr:col><xdr:colOff>0</xdr:colOff><xdr:row>1</xdr:row><xdr:rowOff>0</xdr:rowOff></xdr:from>" +
                "<xdr:to><xdr:col>9</xdr:col><xdr:colOff>0</xdr:colOff><xdr:row>16</xdr:row><xdr:rowOff>0</xdr:rowOff></xdr:to>" +
                "<xdr:graphicFrame macro=\"\"><xdr:nvGraphicFramePr><xdr:cNvPr id=\"2\" name=\"Chart 1\"/><xdr:cNvGraphicFramePr/></xdr:nvGraphicFramePr><xdr:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"0\" cy=\"0\"/></xdr:xfrm>" +
                "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/chart\"><c:chart xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" r:id=\"rId1\"/></a:graphicData></a:graphic></xdr:graphicFrame><xdr:clientData/></xdr:twoCellAnchor></xdr:wsDr>");
        }
        // Disposing the document has written the package into the stream, so it is rewound for the
        // reader or for ToArray's callers to start at the zip header.
        stream.Position = 0;
        return stream;
    }

    // The calls drawn for the chart of Book.
    static string[] Draw(string plotArea, string title, string legend = "<c:legend><c:legendPos val=\"r\"/></c:legend>", L_RECTD? page = null)
    {
        // Book's stream is opened read-only. The calls are returned while the engine is still
        // alive, inside the using blocks.
        using (var doc = SpreadsheetDocument.Open(Book(plotArea, title, legend), false))
        using (var engine = new RecordingEngine())
        {
            var xlsx = new XlsxExporter { XlsxDoc = doc };
            var sheet = new MyWorksheet { worksheet = doc.WorkbookPart.WorksheetParts.First().Worksheet };
            L_RECTD pageRect = page ?? default;
            // A null page passes a null pointer; otherwise the address of the local copy is
            // passed, and it stays valid for the duration of the call.
            unsafe { drawn = XlsxModule.DrawSheetCharts(xlsx, sheet, (ltdrw.Engine*)engine.Handle, page == null ? null : &pageRect); }
            return engine.Calls;
        }
    }

    /// <summary>
    /// Finds the key=value field in a space-separated call line and parses its number with the
    /// invariant culture. First throws if the key is missing.
    /// </summary>
    static double Field(string call, string key) =>
        double.Parse(call.Split(' ').First(f => f.StartsWith(key + "=")).Substring(key.Length + 1), CultureInfo.InvariantCulture);

    /// <summary>
    /// Takes everything after " text=", so a label may contain spaces but must be the last field of
    /// its call line.
    /// </summary>
    static string Text(string call) => call.Substring(call.IndexOf(" text=") + 6);

    // The shapes (AddDrawRectangle, AddDrawPolygon, AddDrawLine ...) drawn with a brush, or else a pen, of a colour.
    static List<string> Drawn(string[] calls, string shape, string color)
    {
        var colors = new Dictionary<string, string>();
        var drawn = new List<string>();
        foreach (var call in calls)
        {
            var name = call.Split(' ')[0];
            if (name == "SetDrawBrush" || name == "SetDrawPen")
                colors[call.Split(' ')[1].Substring(3)] = call.Split(' ')[2].Substring(6);
            else if (name == shape)
            {
                var brush = call.Split(' ').FirstOrDefault(f => f.StartsWith("brush="));
                // A shape is matched by its brush unless it has none or brush=0, in which case its
                // pen decides. A shape whose brush or pen was never set is skipped.
                var key = brush != null && brush != "brush=0" ? brush.Substring(6) : call.Split(' ').First(f => f.StartsWith("pen=")).Substring(4);
                if (colors.TryGetValue(key, out var c) && c == color)
                    drawn.Add(call);
            }
        }
        return drawn;
    }

    static string[] Texts(string[] calls) => calls.Where(c => c.StartsWith("AddDrawText ")).Select(Text).ToArray();

    [Fact]
    public unsafe void TheStartDrawsTheChartsOfItsPage()
    {
        // Written to disk because LoadPage takes a path. The finally block removes the file even
        // when an assertion fails.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
        File.WriteAllBytes(path, Book("<c:pieChart><c:varyColors val=\"1\"/>" + Series(0, "Share", new[] { "A", "B" }, new double[] { 1, 3 }) + "</c:pieChart>",
                                      "<c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>Split</a:t></a:r></a:p></c:rich></c:tx></c:title>", "").ToArray());
        try
        {
            using var engine = new RecordingEngine();
            using var filter = new xlsx::XlsxWindows.XlsxFilter();
            Assert.Equal(1, filter.LoadPage(path, 1, engine.Handle));
            Assert.Contains("charts drawn=1", filter.Results);
            Assert.Equal("Split", Texts(engine.Calls).First(t => t != "0"));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public unsafe void TheStartMeasuresTheColumnsAChartPastTheCellsIsAnchoredOn()
    {
        // no cells, every column 20 characters wide: the chart from B2 to J16 is one column in and 8 columns wide
        var book = Book("<c:pieChart><c:varyColors val=\"1\"/>" + Series(0, "Share", new[] { "A" }, new double[] { 1 }) + "</c:pieChart>", "", "");
        using (var doc = SpreadsheetDocument.Open(book, true))
            doc.WorkbookPart.WorksheetParts.First().Worksheet.InsertAt(new Columns(new Column { Min = 1, Max = 30, Width = 20, CustomWidth = true }), 0);
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
        File.WriteAllBytes(path, book.ToArray());
        using var engine = new RecordingEngine();
        using var filter = new xlsx::XlsxWindows.XlsxFilter();
        Assert.Equal(1, filter.LoadPage(path, 1, engine.Handle));
        File.Delete(path);
        var area = engine.Calls.First(c => c.StartsWith("AddDrawRectangle "));
        // x 150 is one column in, and 1200 / 8 = 150, so each 20-character column measures 150 px.
        Assert.Equal(new[] { 150.0, 1200 }, new[] { Field(area, "x"), Field(area, "w") });
    }

    [Fact]
    public void ClusteredColumnChartDrawsOneBarPerValueInTheThemeAccentsWithAxesAndLegend()
    {
        string[] cats = { "A", "B", "C" };
        var calls = Draw("<c:barChart><c:barDir val=\"col\"/><c:grouping val=\"clustered\"/><c:varyColors val=\"0\"/>" +
                         Series(0, "North", cats, new double[] { 10, 20, 40 }) + Series(1, "South", cats, new double[] { 5, 15, 25 }) +
                         "<c:gapWidth val=\"150\"/><c:axId val=\"1\"/><c:axId val=\"2\"/></c:barChart>" + Axes("b", "l"),
                         "<c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>Sales</a:t></a:r></a:p></c:rich></c:tx><c:overlay val=\"0\"/></c:title>");

        // The chart area at B2 (one 64 px column, one 20 px row at 96 dpi), 8 columns x 15 rows
        var area = calls.First(c => c.StartsWith("AddDrawRectangle "));
        Assert.Equal(new[] { 64.0, 20, 512, 300 }, new[] { Field(area, "x"), Field(area, "y"), Field(area, "w"), Field(area, "h") });

        // the legend's swatches first, then the bars
        var north = Drawn(calls, "AddDrawRectangle", "#112233").Skip(1).ToList();
        var south = Drawn(calls, "AddDrawRectangle", "#445566").Skip(1).ToList();
        Assert.Equal(3, north.Count);
        Assert.Equal(3, south.Count);
        // The first North bar stands for 10, so dividing each bar's height by a tenth of it gives
        // back the series values.
        double unit = Field(north[0], "h") / 10;
        Assert.Equal(new[] { 10.0, 20, 40 }, north.Select(b => Math.Round(Field(b, "h") / unit, 2)));
        Assert.Equal(new[] { 5.0, 15, 25 }, south.Select(b => Math.Round(Field(b, "h") / unit, 2)));
        // bars stand on the same baseline, side by side, the second series right of the first
        Assert.Single(north.Concat(south).Select(b => Math.Round(Field(b, "y") + Field(b, "h"), 2)).Distinct());
        // Under clustered grouping, South's bar for category A starts exactly where North's ends.
        Assert.Equal(Field(north[0], "x") + Field(north[0], "w"), Field(south[0], "x"), 2);

        var texts = Texts(calls);
        Assert.Equal("Sales", texts[0]);
        // With a largest value of 40, the value labels run 0 to 50 in tens, and 60 must not
        // appear.
        Assert.Subset(texts.ToHashSet(), new HashSet<string> { "Region", "Units", "North", "South", "A", "B", "C", "0", "10", "20", "30", "40", "50" });
        Assert.DoesNotContain("60", texts);
        // the value labels sit at their gridlines: 50 at the top of the plot, 0 on the baseline
        var label50 = calls.First(c => c.StartsWith("AddDrawText ") && Text(c) == "50");
        var label0 = calls.First(c => c.StartsWith("AddDrawText ") && Text(c) == "0");
        // The pixel gap between the 0 and 50 labels equals 50 units of the bar scale, tying the
        // labels to the bars.
        Assert.Equal(50 * unit, (Field(label0, "y") - Field(label50, "y")), 2);

        // a line group after the bars with one point more: its category labels that point
        texts = Texts(Draw("<c:barChart><c:barDir val=\"col\"/>" + Series(0, "N", new[] { "A", "B" }, new double[] { 1, 2 }) + "</c:barChart><c:lineChart>" +
                           Series(1, "L", cats, new double[] { 3, 1, 2 }) + "</c:lineChart>" + Axes("b", "l"), ""));
        Assert.Contains("C", texts);
    }

    [Fact]
    public void StackedBarChartStacksEachCategorysValuesAlongTheHorizontalValueAxis()
    {
        string[] cats = { "Q1", "Q2" };
        var calls = Draw("<c:barChart><c:barDir val=\"bar\"/><c:grouping val=\"stacked\"/><c:varyColors val=\"0\"/>" +
                         Series(0, "Tea", cats, new double[] { 30, 10 }) + Series(1, "Coffee", cats, new double[] { 10, 25 }) +
                         "<c:gapWidth val=\"100\"/><c:overlap val=\"100\"/><c:axId val=\"1\"/><c:axId val=\"2\"/></c:barChart>" + Axes("l", "b"),
                         "<c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>Drinks</a:t></a:r></a:p></c:rich></c:tx></c:title>", "<c:legend><c:legendPos val=\"b\"/></c:legend>");

        var tea = Drawn(calls, "AddDrawRectangle", "#112233").Skip(1).ToList();
        var coffee = Drawn(calls, "AddDrawRectangle", "#445566").Skip(1).ToList();
        Assert.Equal(2, tea.Count);
        Assert.Equal(2, coffee.Count);
        // The first Tea bar spans 30, so a thirtieth of its width is one unit. Tea's Q2 bar must
        // then be 10 units wide, and Coffee's bars 10 and 25.
        double unit = Field(tea[0], "w") / 30;
        Assert.Equal(10, Field(tea[1], "w") / unit, 2);
        Assert.Equal(new[] { 10.0, 25 }, coffee.Select(b => Math.Round(Field(b, "w") / unit, 2)));
        for (int i = 0; i < 2; i++)
        {
            // each coffee bar starts where the tea bar of its category ends, on the same row
            Assert.Equal(Field(tea[i], "x") + Field(tea[i], "w"), Field(coffee[i], "x"), 2);
            Assert.Equal(Field(tea[i], "y"), Field(coffee[i], "y"), 2);
        }
        // Q1 is the lower row (categories go up from the bottom)
        Assert.True(Field(tea[0], "y") > Field(tea[1], "y"));
        var texts = Texts(calls);
        Assert.Equal("Drinks", texts[0]);
        // The category totals are 40 and 35, and the value labels reach 50.
        Assert.Subset(texts.ToHashSet(), new HashSet<string> { "Q1", "Q2", "Tea", "Coffee", "0", "10", "20", "30", "40", "50" });
    }

    [Fact]
    public void LineChartJoinsOnePointPerValueAndTakesTheOnlySeriesNameAsTitle()
    {
        var calls = Draw("<c:lineChart><c:grouping val=\"standard\"/><c:varyColors val=\"0\"/>" +
                         Series(0, "Visits", new[] { "Jan", "Feb", "Mar", "Apr" }, new double[] { 1, 3, 2, 4 }) +
                         "<c:marker val=\"1\"/><c:axId val=\"1\"/><c:axId val=\"2\"/></c:lineChart>" + Axes("b", "l"),
                         "<c:autoTitleDeleted val=\"0\"/>");

        // Skip(1) drops the legend's line sample, leaving 3 segments joining 4 points. All four
        // ellipses in the series colour are point markers.
        var segments = Drawn(calls, "AddDrawLine", "#112233").Skip(1).ToList();
        var markers = Drawn(calls, "AddDrawEllipse", "#112233");
        Assert.Equal(3, segments.Count);
        Assert.Equal(4, markers.Count);
        // the segments join the points; heights above the lowest point go as the values above 1
        var ys = new List<double> { Field(segments[0], "y1") }.Concat(segments.Select(s => Field(s, "y2"))).ToList();
        for (int i = 1; i < 3; i++)
            Assert.Equal(Field(segments[i - 1], "x2"), Field(segments[i], "x1"), 2);
        // The first two values are 1 and 3, so their height gap is 2 units. Each point's rise
        // above the first, divided by one unit, gives 0, 2, 1 and 3.
        double unit = (ys[0] - ys[1]) / 2;
        Assert.Equal(new[] { 0.0, 2, 1, 3 }, ys.Select(y => Math.Round((ys[0] - y) / unit, 2)));
        // The first marker is centred on the first point.
        Assert.Equal(Field(segments[0], "x1"), Field(markers[0], "x") + Field(markers[0], "w") / 2, 2);

        var texts = Texts(calls);
        // There is no title element and autoTitleDeleted is 0, so the title drawn is the one
        // series name.
        Assert.Equal("Visits", texts[0]);
        Assert.Subset(texts.ToHashSet(), new HashSet<string> { "Jan", "Feb", "Mar", "Apr", "0", "1", "2", "3", "4", "5" });
    }

    [Fact]
    public void PieChartDrawsOneSlicePerValueWithAnglesAsTheSharesInVaryingThemeColours()
    {
        var calls = Draw("<c:pieChart><c:varyColors val=\"1\"/>" +
                         Series(0, "Share", new[] { "W", "X", "Y", "Z" }, new double[] { 1, 2, 3, 4 }) + "<c:firstSliceAng val=\"0\"/></c:pieChart>",
                         "<c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>Market</a:t></a:r></a:p></c:rich></c:tx></c:title>");

        // varyColors gives each slice the next theme accent, so each accent must pick out exactly
        // one polygon.
        string[] accents = { "#112233", "#445566", "#778899", "#AABBCC" };
        double start = 0;
        for (int i = 0; i < 4; i++)
        {
            var slice = Assert.Single(Drawn(calls, "AddDrawPolygon", accents[i]));
            var points = slice.Split(" points=")[1].Split(';').Select(p => p.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            // centre first, then the arc clockwise from 12 o'clock: angles of the first and last arc points
            double Angle(double[] p) => (Math.Atan2(p[0] - points[0][0], points[0][1] - p[1]) * 180 / Math.PI + 360) % 360;
            Assert.Equal(start, Angle(points[1]), 2);
            // The values 1 to 4 sum to 10, so each unit is 36°. The slices end at 36, 108, 216 and
            // 360, and the modulo reports the last as 0.
            start += 36 * (i + 1);
            Assert.Equal(start % 360, Angle(points[points.Length - 1]), 2);
        }
        var texts = Texts(calls);
        Assert.Equal("Market", texts[0]);
        // After the title, the only texts are the four category names, in order.
        Assert.Equal(new[] { "W", "X", "Y", "Z" }, texts.Skip(1));
    }

    [Fact]
    public void OnlyChartsMeetingThePageAreDrawnFromThePagesTopLeft()
    {
        // A single literal value, with no categories and no series name.
        const string pie = "<c:pieChart><c:varyColors val=\"1\"/><c:ser><c:idx val=\"0\"/><c:order val=\"0\"/><c:val><c:numLit><c:ptCount val=\"1\"/><c:pt idx=\"0\"><c:v>1</c:v></c:pt></c:numLit></c:val></c:ser></c:pieChart>";
        // the chart spans x 64 to 576, y 20 to 320 on the sheet
        var calls = Draw(pie, "", page: new L_RECTD { x = 500, y = 0, width = 400, height = 400 });
        Assert.Equal(1, drawn);
        var area = calls.First(c => c.StartsWith("AddDrawRectangle "));
        // Positions are taken from the page's top-left: x 64 - 500 = -436, and y 20 - 0 = 20.
        Assert.Equal(new[] { -436.0, 20 }, new[] { Field(area, "x"), Field(area, "y") });
        // A page starting at x 576 begins exactly at the chart's right edge, so it does not meet
        // the chart. Nothing is drawn and the count is 0.
        Assert.Empty(Draw(pie, "", page: new L_RECTD { x = 576, y = 0, width = 400, height = 400 }));
        Assert.Equal(0, drawn);
    }
}
