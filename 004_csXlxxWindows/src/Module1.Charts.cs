/*
 * Draws the charts of a spreadsheet onto a drawing engine. DrawSheetCharts turns each drawing
 * anchor into a pixel rectangle with GetChartCellOffset, skips anchors that miss the page, and
 * passes the rest to DrawChartPart. DrawChart reads each recognized chart group into a native
 * ChartData record through ReadChartData. It then lets DrawChartFrame paint the background, title
 * and legend while shrinking the rectangle, and hands what is left to the pie, radar or axis
 * renderer chosen by the first group's type. DrawPie3DChart takes the same frame-then-plot path
 * for one 3D pie. Every shape goes through DrawChartShape or DrawChartPolyline, which make a pen
 * and brush per call and draw nothing for colour 0. Titles and chart data are allocated natively
 * and registered as chart resources, so callers release them with FreeTitle and FreeChartData once
 * drawing ends.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using C = DocumentFormat.OpenXml.Drawing.Charts;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

// The chart drawing functions that DrawChartPart, ApplyShapeFill and the Free* functions call, and
// DrawSheetCharts, which draws the charts anchored on a sheet's page through DrawChartPart.
// Sizes are in pixels at generalProps.dpi (times generalProps.scale); colours are 0xFFBBGGRR, 0 for none.
internal partial class Module1
{
    /// <summary>
    /// Brush style written into each tagLOGBRUSH here and passed to SetDrawBrush; even a gradient
    /// fill is turned into one solid colour, so this is the only style the code produces.
    /// </summary>
    const uint BS_SOLID = 0;

    // ---------------------------------------------------------
    // Purpose:  Draws every chart anchored on a sheet whose rectangle meets the page
    //
    // Inputs:   Xlsx      - Xlsx object (document, Options.uXResolution, culture, utilEngine)
    //           MySheet   - Sheet whose drawing part anchors the charts (its grid is used if built)
    //           engine    - Engine to draw on
    //           pageRect  - The page in sheet pixels, drawn with its top-left at (0, 0); null: the whole sheet
    //
    // Outputs:  Number of charts drawn
    //
    internal static unsafe int DrawSheetCharts(XlsxWindows.XlsxExporter Xlsx, XlsxWindows.MyWorksheet MySheet, ltdrw.Engine* engine, L_RECTD* pageRect)
    {
        // Counts only anchors that pass the page test and reach DrawChartPart; anchors with no
        // chart reference are not counted.
        int count = 0;
        WorksheetPart wsPart = MySheet.worksheet.WorksheetPart;
        // Without a drawings part or its worksheet drawing the sheet anchors nothing, so the
        // function returns 0 before any setup work.
        if (wsPart == null || wsPart.DrawingsPart == null || wsPart.DrawingsPart.WorksheetDrawing == null)
            return 0;

        ChartsWindows.GeneralProperties generalProps = new ChartsWindows.GeneralProperties();
        // A resolution of 0 falls back to 96 dpi, so the EMU-to-pixel factor below and ChartPx
        // never work from a zero dpi.
        generalProps.dpi = Xlsx.Options.uXResolution != 0 ? Xlsx.Options.uXResolution : 96;
        generalProps.scale = 1.0;
        generalProps.culture = Xlsx.culture;
        // Text is measured on utilEngine when the exporter has one (see MeasureChartText), else on
        // the engine being drawn to.
        generalProps.utilEngine = Xlsx.utilEngine != null ? Xlsx.utilEngine : engine;
        if (Xlsx.XlsxDoc.WorkbookPart.ThemePart != null)
        {
            // Keeping the theme lets GetChartThemeColor resolve scheme colours against the
            // workbook's own colour scheme; without a theme part they come from its built-in
            // table.
            generalProps.theme = Xlsx.XlsxDoc.WorkbookPart.ThemePart.Theme;
            // The minor Latin typeface becomes the default face in GetChartTextFont; the major
            // face is read too but only stored.
            A.FontScheme fonts = generalProps.theme.ThemeElements != null ? generalProps.theme.ThemeElements.FontScheme : null;
            if (fonts != null && fonts.MajorFont != null && fonts.MajorFont.LatinFont != null)
                generalProps.themeMajorFont = fonts.MajorFont.LatinFont.Typeface;
            if (fonts != null && fonts.MinorFont != null && fonts.MinorFont.LatinFont != null)
                generalProps.themeMinorFont = fonts.MinorFont.LatinFont.Typeface;
        }

        // Each top-level child of the drawing is an anchor; pictures and shapes carry no chart
        // reference and are passed over by the check below.
        foreach (OpenXmlElement anchor in wsPart.DrawingsPart.WorksheetDrawing.ChildElements)
        {
            C.ChartReference chartRef = null;
            // Only the first chart reference under an anchor is used, even when a grouped shape
            // holds several charts.
            foreach (C.ChartReference r in anchor.Descendants<C.ChartReference>())
            {
                chartRef = r;
                break;
            }
            if (chartRef == null || chartRef.Id == null)
                continue;
            // The relationship id is resolved in the drawings part; the as cast gives null when
            // the target part is not a chart part.
            ChartPart chartPart = wsPart.DrawingsPart.GetPartById(chartRef.Id) as ChartPart;

            /* Anchor -> rectangle: from/to markers are cells plus offsets (EMU), else position and extent */
            L_RECTD rc = new L_RECTD();
            // EMU per inch is 914400, so at 96 dpi one pixel is 9525 EMU; an offset of 190500 EMU
            // becomes 20 px.
            double emuToPx = generalProps.dpi / 914400.0;
            Xdr.FromMarker from = anchor.GetFirstChild<Xdr.FromMarker>();
            Xdr.ToMarker to = anchor.GetFirstChild<Xdr.ToMarker>();
            Xdr.Extent ext = anchor.GetFirstChild<Xdr.Extent>();
            Xdr.Position pos = anchor.GetFirstChild<Xdr.Position>();
            if (from != null)
            {
                // Marker column and row ids are zero-based while GetChartCellOffset takes a
                // 1-based index, hence the +1. From column 2 (the third column) gives index 3,
                // which sums the widths of the first two columns and lands on the third's left
                // edge.
                rc.x = GetChartCellOffset(MySheet, Convert.ToUInt32(from.ColumnId.Text) + 1, 1, generalProps.dpi) + Convert.ToInt64(from.ColumnOffset.Text) * emuToPx;
                rc.y = GetChartCellOffset(MySheet, Convert.ToUInt32(from.RowId.Text) + 1, 0, generalProps.dpi) + Convert.ToInt64(from.RowOffset.Text) * emuToPx;
            }
            else if (pos != null)
            {
                // An absolute anchor gives its position directly in EMU; when there is neither a
                // from marker nor a position, x and y stay 0.
                rc.x = pos.X * emuToPx;
                rc.y = pos.Y * emuToPx;
            }
            if (to != null)
            {
                // Width and height are the to-point minus the from-point, so a two-cell anchor
                // grows with its cells. Without a to marker or an extent they stay 0.
                rc.width = GetChartCellOffset(MySheet, Convert.ToUInt32(to.ColumnId.Text) + 1, 1, generalProps.dpi) + Convert.ToInt64(to.ColumnOffset.Text) * emuToPx - rc.x;
                rc.height = GetChartCellOffset(MySheet, Convert.ToUInt32(to.RowId.Text) + 1, 0, generalProps.dpi) + Convert.ToInt64(to.RowOffset.Text) * emuToPx - rc.y;
            }
            else if (ext != null)
            {
                rc.width = ext.Cx * emuToPx;
                rc.height = ext.Cy * emuToPx;
            }

            if (pageRect != null)
            {
                // Rectangle overlap test with exclusive edges: a chart that only touches the
                // page's border is skipped. For example, a page spanning x 0 to 800 and a chart
                // starting at x 800 do not overlap.
                if (rc.x >= pageRect->x + pageRect->width || rc.x + rc.width <= pageRect->x || rc.y >= pageRect->y + pageRect->height || rc.y + rc.height <= pageRect->y)
                    continue;
                // Moves the chart into page coordinates. A chart that only partly overlaps keeps
                // its full size, so its rectangle may start negative or run past the page.
                rc.x -= pageRect->x;
                rc.y -= pageRect->y;
            }
            // The chart is drawn at the fixed scale of 1.0 set above, so all sizes follow
            // generalProps.dpi alone.
            DrawChartPart(generalProps, engine, chartPart, &rc, generalProps.scale);
            count++;
        }
        return count;
    }

    // ---------------------------------------------------------
    // Purpose:  Offset in pixels of a column's left or a row's top (1-based) from the sheet's top-left:
    //           the grid's if it is built, else from <cols>, the rows' heights and <sheetFormatPr>
    //
    internal static double GetChartCellOffset(XlsxWindows.MyWorksheet MySheet, uint index, int isColumn, double dpi)
    {
        double offset = 0;
        DocumentFormat.OpenXml.Spreadsheet.SheetFormatProperties fmt = MySheet.worksheet.SheetFormatProperties;

        // A built grid supplies the offset directly and the dpi argument is not used, so grid
        // offsets must already be in drawing pixels.
        if (MySheet.grid != null && MySheet.grid.IsInitialized() != 0)
            return isColumn != 0 ? MySheet.grid.GetXOffset(index) : MySheet.grid.GetYOffset(index);

        if (isColumn != 0)
        {
            /* Column widths are in characters of the normal font's widest digit (7 px at 96 dpi), padding included */
            DocumentFormat.OpenXml.Spreadsheet.Columns cols = MySheet.worksheet.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Columns>();
            // The default width is the base width in digit widths times 7 px plus 5 px padding,
            // rounded up to a multiple of 8. Base width 8 gives 8*7+5 = 61, then ceil(61/8)*8 = 64
            // px at 96 dpi.
            double defWidth = Math.Ceiling(((fmt != null && fmt.BaseColumnWidth != null ? fmt.BaseColumnWidth.Value : MySheet.dDefColWidth) * 7 + 5) / 8) * 8;
            // An explicit default column width replaces the base-width figure through
            // truncate((256*w + 18) / 256 * 7), where 18 is truncate(128/7). Width 8.43 gives
            // (2158.08+18)/256*7 = 59.5, which truncates to 59 px.
            if (fmt != null && fmt.DefaultColumnWidth != null)
                defWidth = Math.Truncate((256 * fmt.DefaultColumnWidth.Value + Math.Truncate(128.0 / 7)) / 256 * 7);
            // Only the columns before index are summed, so index 1 returns 0 and each further
            // column adds its own width.
            for (uint col = 1; col < index; col++)
            {
                // Every <col> element covering the column is applied in turn without a break, so a
                // later element wins over an earlier overlapping one. A hidden column adds 0, and
                // a <col> without a width keeps the default.
                double width = defWidth;
                if (cols != null)
                    foreach (DocumentFormat.OpenXml.Spreadsheet.Column c in cols.Elements<DocumentFormat.OpenXml.Spreadsheet.Column>())
                        if (col >= c.Min && col <= c.Max)
                            width = (c.Hidden != null && c.Hidden.Value) ? 0 : (c.Width != null ? Math.Truncate((256 * c.Width.Value + Math.Truncate(128.0 / 7)) / 256 * 7) : defWidth);
                // The widths above are pixels at 96 dpi, scaled to the target dpi: 64 px becomes
                // 128 px at 192 dpi.
                offset += width * dpi / 96;
            }
            return offset;
        }

        // Row heights are in points; the sheet format's default height wins over
        // MySheet.dDefRowHeight.
        double defHeight = fmt != null && fmt.DefaultRowHeight != null ? fmt.DefaultRowHeight.Value : MySheet.dDefRowHeight;
        // Rows are indexed once by their r attribute so the loop below looks each one up directly.
        // Rows without an index are left out, and a repeated index keeps the last row seen.
        Dictionary<uint, DocumentFormat.OpenXml.Spreadsheet.Row> rows = new Dictionary<uint, DocumentFormat.OpenXml.Spreadsheet.Row>();
        DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData = MySheet.worksheet.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.SheetData>();
        if (sheetData != null)
            foreach (DocumentFormat.OpenXml.Spreadsheet.Row r in sheetData.Elements<DocumentFormat.OpenXml.Spreadsheet.Row>())
                if (r.RowIndex != null)
                    rows[r.RowIndex.Value] = r;
        // As for columns, only rows before index are summed; a missing row gets the default
        // height, and a hidden one gets 0.
        for (uint row = 1; row < index; row++)
        {
            double height = defHeight;
            DocumentFormat.OpenXml.Spreadsheet.Row r;
            if (rows.TryGetValue(row, out r))
                height = (r.Hidden != null && r.Hidden.Value) ? 0 : (r.Height != null ? r.Height.Value : defHeight);
            // Points to pixels is dpi/72, so a 15 pt row adds 20 px at 96 dpi.
            offset += height * dpi / 72;
        }
        return offset;
    }

    // ---------------------------------------------------------
    // Purpose:  Draws a chart (bar, line, area, scatter, radar, pie): chart area, title, legend, plot area,
    //           axes with their marks, labels and titles, gridlines, and the series from their cached values
    //
    // Outputs:  1
    //
    internal static unsafe int DrawChart(C.ChartSpace chartSpace, ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engineDispatch, L_RECTD* chartRect)
    {
        C.Chart chart = chartSpace.GetFirstChild<C.Chart>();
        C.PlotArea plotArea = chart.GetFirstChild<C.PlotArea>();
        List<OpenXmlCompositeElement> groups = new List<OpenXmlCompositeElement>();
        List<ChartsWindows._CHARTTYPE> types = new List<ChartsWindows._CHARTTYPE>();
        L_RECTD rect = *chartRect;

        // Only plot-area children that GetChartGroupType recognizes become groups, kept in
        // document order; axes, layouts and shape properties fall out here.
        foreach (OpenXmlElement element in plotArea.ChildElements)
        {
            ChartsWindows._CHARTTYPE type = GetChartGroupType(element);
            if (type != ChartsWindows._CHARTTYPE.CHART_NONE)
            {
                groups.Add((OpenXmlCompositeElement)element);
                types.Add(type);
            }
        }

        ChartsWindows.ChartData*[] datas = new ChartsWindows.ChartData*[groups.Count];
        int nSeries = 0;
        // The running series count is passed as firstSeries, so series without c:idx keep taking
        // new default colours across groups. Two series in the first group use accents 1 and 2,
        // and the next group starts at index 2.
        for (int g = 0; g < groups.Count; g++)
        {
            datas[g] = ReadChartData(generalProps, groups[g], types[g], nSeries);
            nSeries += datas[g]->nSeries;
        }

        // DrawChartFrame shrinks rect to the room left after the border inset, title and legend,
        // and the renderers below draw only inside it.
        ChartsWindows.Title* title = DrawChartFrame(generalProps, engineDispatch, chartSpace, groups, types, datas, &rect);

        if (groups.Count > 0)
        {
            // The first group alone picks the renderer. A pie or radar first group draws only that
            // group, while other first types send every group to DrawAxisChart. With no groups
            // only the frame is drawn.
            if (types[0] == ChartsWindows._CHARTTYPE.CHART_PIE)
                DrawPieChart(generalProps, engineDispatch, groups[0], datas[0], &rect);
            else if (types[0] == ChartsWindows._CHARTTYPE.CHART_RADAR)
                DrawRadarChart(generalProps, engineDispatch, plotArea, groups[0], datas[0], &rect);
            else
                DrawAxisChart(generalProps, engineDispatch, plotArea, groups, types, datas, &rect);
        }

        // The title and each group's data were allocated natively and registered as chart
        // resources, so they are freed only once all drawing is done.
        FreeTitle(0, null, title);
        for (int g = 0; g < groups.Count; g++)
            FreeChartData(0, null, datas[g]);
        return 1;
    }

    // ---------------------------------------------------------
    // Purpose:  Draws a 3D pie chart: chart area, title, legend, and the slices of the first series
    //           as a tilted disc (c:view3D rotX, rotY = first slice angle, depthPercent)
    //
    // Outputs:  1
    //
    internal static unsafe int DrawPie3DChart(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engineDispatch, C.ChartSpace chartSpace, L_RECTD* chartRect, double scale)
    {
        C.Chart chart = chartSpace.GetFirstChild<C.Chart>();
        // Only the first c:pie3DChart of the plot area is read, and only the first series of it is
        // drawn.
        C.Pie3DChart pie = chart.GetFirstChild<C.PlotArea>().GetFirstChild<C.Pie3DChart>();
        C.View3D view = chart.GetFirstChild<C.View3D>();
        ChartsWindows.PIE3DCHART_PARAMETERS parameters = new ChartsWindows.PIE3DCHART_PARAMETERS();
        List<OpenXmlCompositeElement> groups = new List<OpenXmlCompositeElement>();
        List<ChartsWindows._CHARTTYPE> types = new List<ChartsWindows._CHARTTYPE>();
        L_RECTD rect = *chartRect;
        int i;

        groups.Add(pie);
        types.Add(ChartsWindows._CHARTTYPE.CHART_PIE3D);
        // firstSeries is 0 here, so default slice colours start at the first accent.
        ChartsWindows.ChartData*[] datas = new ChartsWindows.ChartData*[] { ReadChartData(generalProps, pie, ChartsWindows._CHARTTYPE.CHART_PIE3D, 0) };
        ChartsWindows.ChartData* data = datas[0];

        ChartsWindows.Title* title = DrawChartFrame(generalProps, engineDispatch, chartSpace, groups, types, datas, &rect);

        // The title text is copied into a managed string because the native title is freed at the
        // end of this function.
        parameters.chartTitle = title != null ? new string(title->text) : null;
        // rotX defaults to 30 degrees of tilt and rotY to 0. rotY also becomes the start angle, so
        // turning the view turns the slices.
        parameters.nXRotatAngle = view != null && view.RotateX != null && view.RotateX.Val != null ? view.RotateX.Val.Value : 30;
        parameters.nYRotatAngle = view != null && view.RotateY != null && view.RotateY.Val != null ? view.RotateY.Val.Value : 0;
        parameters.nStartAngle = parameters.nYRotatAngle;
        parameters.pChartRect = &rect;
        parameters.nBrCount = data->nPoints;
        // At least one brush is allocated so a pie with no points still gets a valid block to
        // free.
        parameters.sliceBrushs = (tagLOGBRUSH*)L_LocalAlloc((ulong)Math.Max(1, data->nPoints), (ulong)sizeof(tagLOGBRUSH), 0, null);
        parameters.legendNames = new List<string>();
        parameters.legendValues = new List<double>();
        for (i = 0; i < data->nPoints; i++)
        {
            parameters.sliceBrushs[i].lbStyle = BS_SOLID;
            parameters.sliceBrushs[i].lbColor = data->colors[i];
            parameters.legendNames.Add(new string(data->categories[i]));
            // Series 0 fills the first nPoints entries of values, so values[i] is the first
            // series' point i; with no series every slice is NaN and nothing is drawn.
            parameters.legendValues.Add(data->nSeries > 0 ? data->values[i] : double.NaN);
        }

        /* The disc: tilted by rotX, as thick as depthPercent of a quarter of its radius, fit in the rect */
        double tilt = Math.Sin(parameters.nXRotatAngle * Math.PI / 180);
        // Thickness is a fraction of the radius: depthPercent/400 times cos(rotX). With the
        // default 100 and rotX 30 this is 0.25*0.866 = 0.2165.
        double thickness = (view != null && view.DepthPercent != null && view.DepthPercent.Val != null ? view.DepthPercent.Val.Value : 100) / 400.0 * Math.Cos(parameters.nXRotatAngle * Math.PI / 180);
        // The projected disc is 2*radius*tilt tall plus radius*thickness of wall, so the radius is
        // limited by both dimensions and kept at 90%. A 400x300 rect at rotX 30 gives min(200,
        // 300/1.2165) = 200, then 180 px.
        double radius = Math.Min(rect.width / 2, rect.height / (2 * tilt + thickness)) * 0.9;
        // With the example above, the wall depth is (int)(180*0.2165) = 38 px.
        parameters.nDepth = (int)(radius * thickness);
        // The centre sits half the depth above the middle so the top face plus the wall below it
        // are centred in the rect.
        double cx = rect.x + rect.width / 2, cy = rect.y + (rect.height - parameters.nDepth) / 2;
        double total = 0, angle;
        // Only positive values count toward the total and get a slice; zero, negative and NaN
        // points are left out.
        foreach (double v in parameters.legendValues)
            if (v > 0)
                total += v;

        // All side walls are drawn in the first pass and all top faces in the second, so the faces
        // cover the walls behind them; a total of 0 draws nothing.
        for (int face = 0; face < 2 && total > 0; face++)
        {
            angle = parameters.nStartAngle;
            for (i = 0; i < parameters.nBrCount; i++)
            {
                double v = parameters.legendValues[i];
                if (!(v > 0))
                    continue;
                // Sweep is the value's share of 360 degrees: values 1 and 3 give 90 and 270
                // degrees.
                double sweep = v / total * 360;
                List<L_POINTD> points = new List<L_POINTD>();
                uint color = parameters.sliceBrushs[i].lbColor;
                if (face == 0)
                {
                    /* Side walls: the slice's rim where it is in front (90 to 270 degrees, in either turn), down by the depth */
                    for (int turn = 0; turn <= 360; turn += 360)
                    {
                        // The wall shows only on the front half, 90 to 270 degrees clockwise from
                        // 12 o'clock. The second turn catches slices whose angles run past 360: a
                        // slice from 300 to 480 is drawn from 450 to 480, the same as 90 to 120.
                        double a0 = Math.Max(angle, 90 + turn), a1 = Math.Min(angle + sweep, 270 + turn);
                        if (a0 >= a1)
                            continue;
                        points.Clear();
                        // The top rim is walked forward and the rim one depth lower is walked
                        // back, so the two arcs close into one band.
                        AddPieArc(points, cx, cy, radius, radius * tilt, a0, a1);
                        AddPieArc(points, cx, cy + parameters.nDepth, radius, radius * tilt, a1, a0);
                        // Walls get a darker shade of the slice colour and no outline so they read
                        // as its side.
                        DrawChartPolygon(engineDispatch, DarkenColor(color, 255 * 0.3), 0, 0, points);
                    }
                }
                else
                {
                    AddPieSlice(points, cx, cy, radius, radius * tilt, angle, sweep);
                    // Faces are outlined with the first series' line colour, which ReadChartData
                    // sets to the theme's lt1 for pies unless c:spPr says otherwise.
                    DrawChartPolygon(engineDispatch, color, data->lineColors[0], ChartPx(generalProps) * 0.75, points);
                }
                angle += sweep;
            }
        }

        // The brush block, the title and the chart data are all released here, after the last use
        // of sliceBrushs and data.
        L_LocalFree(parameters.sliceBrushs, 0, null);
        FreeTitle(0, null, title);
        FreeChartData(0, null, data);
        return 1;
    }

    // ---------------------------------------------------------
    // Purpose:  Fills the brush with the colour of a solid fill
    //
    internal static unsafe int ApplySolidFill(ChartsWindows.GeneralProperties chartStruct, A.SolidFill solidFill, tagLOGBRUSH* pMyBrush)
    {
        pMyBrush->lbStyle = BS_SOLID;
        // The first child of a:solidFill is its colour element; GetChartFillColor applies any tint
        // or shade under it.
        pMyBrush->lbColor = GetChartFillColor(chartStruct, solidFill.FirstChild);
        pMyBrush->lbHatch = 0;
        return 1;
    }

    // ---------------------------------------------------------
    // Purpose:  Fills the brush from a gradient fill: a solid brush of its first stop's colour
    //
    internal static unsafe int ApplyGradientFill(ChartsWindows.GeneralProperties chartStruct, A.GradientFill gradientFill, tagLOGBRUSH* pMyBrush)
    {
        A.GradientStop first = null;
        // Picks the stop with the lowest position. The first stop is taken, then replaced only by
        // a later stop whose position is lower, so positions 100000 then 0 pick the second stop.
        // With no stops the colour element is null and the brush becomes black.
        if (gradientFill.GradientStopList != null)
            foreach (A.GradientStop stop in gradientFill.GradientStopList.Elements<A.GradientStop>())
                if (first == null || (stop.Position != null && first.Position != null && stop.Position.Value < first.Position.Value))
                    first = stop;
        pMyBrush->lbStyle = BS_SOLID;
        pMyBrush->lbColor = GetChartFillColor(chartStruct, first != null ? first.FirstChild : null);
        pMyBrush->lbHatch = 0;
        return 1;
    }

    // ---------------------------------------------------------
    // Purpose:  Releases the text held by a title
    //
    internal static unsafe void ReleaseTitle(ChartsWindows.Title* p)
    {
        // Text is set to null and the length to 0 after freeing, so a second call finds no text
        // and frees nothing.
        if (p->text != null)
            L_LocalFree(p->text, 0, null);
        p->text = null;
        p->length = 0;
    }

    // ---------------------------------------------------------
    // Purpose:  Releases the arrays and strings held by chart data
    //
    internal static unsafe void ReleaseChartData(ChartsWindows.ChartData* p)
    {
        int i;
        // The strings are freed before the pointer arrays that hold them, and the loops use
        // nSeries and nPoints. These counts must still be the ones used when ReadChartData
        // allocated the arrays.
        for (i = 0; p->seriesNames != null && i < p->nSeries; i++)
            L_LocalFree(p->seriesNames[i], 0, null);
        for (i = 0; p->categories != null && i < p->nPoints; i++)
            L_LocalFree(p->categories[i], 0, null);
        L_LocalFree(p->values, 0, null);
        L_LocalFree(p->xValues, 0, null);
        L_LocalFree(p->seriesNames, 0, null);
        L_LocalFree(p->categories, 0, null);
        L_LocalFree(p->colors, 0, null);
        L_LocalFree(p->lineColors, 0, null);
        p->values = p->xValues = null;
        p->seriesNames = p->categories = null;
        p->colors = p->lineColors = null;
        // Counts are zeroed with the pointers so the string loops run no iterations if the record
        // is released again.
        p->nSeries = p->nPoints = 0;
    }

    // ---------------------------------------------------------
    // Purpose:  Draws the chart area, the title and the legend; leaves in rect the room for the plot area
    //
    // Outputs:  The title drawn (FreeTitle it), null if none
    //
    internal static unsafe ChartsWindows.Title* DrawChartFrame(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engine, C.ChartSpace chartSpace, List<OpenXmlCompositeElement> groups, List<ChartsWindows._CHARTTYPE> types, ChartsWindows.ChartData*[] datas, L_RECTD* rect)
    {
        C.Chart chart = chartSpace.GetFirstChild<C.Chart>();
        C.ChartShapeProperties spPr = chartSpace.GetFirstChild<C.ChartShapeProperties>();
        C.AutoTitleDeleted titleDeleted = chart.GetFirstChild<C.AutoTitleDeleted>();
        ChartsWindows.Title* title = null;
        // px converts points to pixels, and 0.75 pt is the default border width that
        // GetChartLineColor may replace.
        double px = ChartPx(generalProps), lineWidth = 0.75 * px, baseSize = GetChartBaseSize(chartSpace);
        int nSeries = 0;

        /* Chart area: white with a light gray border unless its shape properties say otherwise */
        uint line = GetChartLineColor(generalProps, spPr, 0xFFD9D9D9, &lineWidth);
        // The chart area fill defaults to the theme's lt1 colour and the border to light gray;
        // c:spPr can override either, and noFill gives 0, which draws nothing.
        DrawChartBox(engine, GetChartFillOf(generalProps, spPr, GetChartThemeColor(generalProps, "lt1")), line, lineWidth, rect->x, rect->y, rect->width, rect->height);
        // The plot room is inset by 7 pt on each side; at 96 dpi that is about 9.3 px per side.
        rect->x += 7 * px;
        rect->y += 7 * px;
        rect->width -= 14 * px;
        rect->height -= 14 * px;

        /* Title: its text, else the name of the only series, else "Chart Title"; the only series' name when auto */
        string defText = "Chart Title";
        // The default text becomes the last series-bearing group's first name, but it is reset
        // below unless exactly one series exists. Only a single-series chart is titled with its
        // series name.
        foreach (ChartsWindows.ChartData* data in datas)
        {
            if (data->nSeries > 0)
                defText = new string(data->seriesNames[0]);
            nSeries += data->nSeries;
        }
        if (nSeries != 1)
            defText = "Chart Title";
        // An explicit c:title is always drawn, with its own text or the default. Without one, an
        // automatic title appears only for a single series when c:autoTitleDeleted is not true, at
        // 1.4 times the base size (14 pt by default).
        if (chart.GetFirstChild<C.Title>() != null)
            title = DrawChartTitle(generalProps, engine, chart.GetFirstChild<C.Title>(), defText, baseSize * 1.4, rect, 0);
        else if (nSeries == 1 && !(titleDeleted != null && titleDeleted.Val != null && titleDeleted.Val.Value))
            title = DrawChartTitle(generalProps, engine, null, defText, baseSize * 1.4, rect, 0);

        // The legend is laid out after the title, so it takes its room from what the title left.
        if (chart.GetFirstChild<C.Legend>() != null)
            DrawChartLegend(generalProps, engine, chart.GetFirstChild<C.Legend>(), types, datas, rect);
        return title;
    }

    // ---------------------------------------------------------
    // Purpose:  Reads a title (its text, else defText) into a Title record and draws it on a side of the
    //           rect (0 top, 1 bottom, 2 left: upright text), taking its room from the rect
    //
    // Outputs:  The title (FreeTitle it), null if it has no text
    //
    internal static unsafe ChartsWindows.Title* DrawChartTitle(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engine, OpenXmlElement titleElement, string defText, double defSize, L_RECTD* rect, int side)
    {
        // Axis titles pass a null defText, so an axis c:title without text draws nothing and
        // returns null.
        string text = titleElement != null ? GetChartTitleText(titleElement) : null;
        if (text == null)
            text = defText;
        if (string.IsNullOrEmpty(text))
            return null;

        // The record is registered as a chart resource, and the caller owns it from here on.
        ChartsWindows.Title* title = (ChartsWindows.Title*)@new(352uL);
        L_ResourceAdd(RESOURCE_TYPE.RESOURCE_CHART, title, 0, null);
        title->text = NewChartString(text);
        title->length = text.Length;
        // GetChartTextFont writes the title colour through the pointer while returning the font.
        title->font = GetChartTextFont(generalProps, titleElement, defSize, &title->color);
        L_POINTD size = MeasureChartText(generalProps, engine, text, &title->font);
        // A 4 pt gap separates the title from the room it leaves.
        double gap = 4 * ChartPx(generalProps);

        title->rect = *rect;
        // A left title takes a strip one text line wide from the rect's left edge, plus the gap;
        // its height is the rect's full height.
        if (side == 2)
        {
            title->rect.width = size.y;
            rect->x += size.y + gap;
            rect->width -= size.y + gap;
        }
        else
        {
            title->rect.height = size.y;
            // A top title pushes the rect down, while a bottom title sits at the rect's bottom
            // edge. Either way the rect loses one line plus the gap in height.
            if (side == 0)
                rect->y += size.y + gap;
            else
                title->rect.y = rect->y + rect->height - size.y;
            rect->height -= size.y + gap;
        }
        AddDrawText(engine, title->text, title->length, &title->font, title->rect.x, title->rect.y, title->rect.width, title->rect.height, title->color, 0, ltdrw.Alignment.Center, ltdrw.Alignment.Center);
        return title;
    }

    // ---------------------------------------------------------
    // Purpose:  The text of a title (rich text paragraphs, or its cached reference), null if it has none
    //
    internal static string GetChartTitleText(OpenXmlElement titleElement)
    {
        C.ChartText tx = titleElement.GetFirstChild<C.ChartText>();
        string text = null;
        if (tx == null)
            return null;
        // Runs within a paragraph are joined directly, and paragraphs are joined with a space:
        // paragraphs "Q1" and "Sales" give "Q1 Sales". Rich text with only empty runs gives ""
        // rather than null, which suppresses the title instead of using the default.
        foreach (A.Paragraph para in tx.Descendants<A.Paragraph>())
        {
            string line = "";
            foreach (A.Text t in para.Descendants<A.Text>())
                line += t.Text;
            text = text == null ? line : text + " " + line;
        }
        // Without rich text, the title comes from the first cached c:v under a reference.
        if (text == null)
            foreach (C.NumericValue v in tx.Descendants<C.NumericValue>())
                return v.Text;
        return text;
    }

    // ---------------------------------------------------------
    // Purpose:  Draws the legend on its side of the rect (r, l, t, b, tr), taking its room unless it overlays:
    //           a swatch (a line for line, scatter and radar series) and the name of each series, or of each
    //           point of a pie
    //
    internal static unsafe void DrawChartLegend(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engine, C.Legend legend, List<ChartsWindows._CHARTTYPE> types, ChartsWindows.ChartData*[] datas, L_RECTD* rect)
    {
        List<string> names = new List<string>();
        List<uint> fills = new List<uint>(), lines = new List<uint>();
        List<L_POINTD> sizes = new List<L_POINTD>();
        double px = ChartPx(generalProps), gap = 4 * px, lineH = 0, maxW = 0, total = 0;
        // InnerText gives the XML value ("r", "l", "t", "b" or "tr"); a missing position counts as
        // right.
        string pos = legend.LegendPosition != null && legend.LegendPosition.Val != null ? legend.LegendPosition.Val.InnerText : "r";
        C.Overlay overlayEl = legend.GetFirstChild<C.Overlay>();
        bool overlay = overlayEl != null && overlayEl.Val != null && overlayEl.Val.Value;
        uint color;
        int g, s, i;

        for (g = 0; g < datas.Length; g++)
        {
            ChartsWindows.ChartData* data = datas[g];
            // A pie group adds one entry per point and the break ends the loop, so later groups
            // add nothing. Groups before the pie have already added their series.
            if (types[g] == ChartsWindows._CHARTTYPE.CHART_PIE || types[g] == ChartsWindows._CHARTTYPE.CHART_PIE3D)
            {
                for (i = 0; i < data->nPoints; i++)
                {
                    names.Add(new string(data->categories[i]));
                    fills.Add(data->colors[i]);
                    lines.Add(0);
                }
                break;
            }
            for (s = 0; s < data->nSeries; s++)
            {
                bool line = types[g] == ChartsWindows._CHARTTYPE.CHART_LINE || types[g] == ChartsWindows._CHARTTYPE.CHART_SCATTER || types[g] == ChartsWindows._CHARTTYPE.CHART_RADAR;
                names.Add(new string(data->seriesNames[s]));
                // A series' swatch uses the fill of its first point, so a dPt override on point 0
                // also changes the legend.
                fills.Add(data->colors[s * data->nPoints]);
                // Line, scatter and radar series show a line swatch only when their line colour is
                // not 0; otherwise they fall back to a box.
                lines.Add(line ? data->lineColors[s] : 0);
            }
        }
        if (names.Count == 0)
            return;

        // Legend text takes its size from the legend's c:txPr, else from the chart's base size.
        _DOC_LOGFONT font = GetChartTextFont(generalProps, legend.GetFirstChild<C.TextProperties>(), GetChartBaseSize(legend), &color);
        foreach (string name in names)
        {
            L_POINTD size = MeasureChartText(generalProps, engine, name, &font);
            sizes.Add(size);
            lineH = Math.Max(lineH, size.y);
            maxW = Math.Max(maxW, size.x);
            total += size.x;
        }
        // The swatch is 60% of the tallest entry's height.
        double swatch = lineH * 0.6, x, y;
        bool row = pos == "t" || pos == "b";
        if (row)
        {
            // Each entry takes swatch + gap + text + 2 gaps of spacing, with no spacing after the
            // last. With px = 1, two entries 40 and 60 wide, swatch 8 and gap 4 need 100 +
            // 2*(8+12) - 8 = 132 px, centred in the rect.
            x = rect->x + (rect->width - (total + names.Count * (swatch + 3 * gap) - 2 * gap)) / 2;
            y = pos == "t" ? rect->y : rect->y + rect->height - lineH;
            if (!overlay)
            {
                if (pos == "t")
                    rect->y += lineH + gap;
                rect->height -= lineH + gap;
            }
        }
        else
        {
            // Column entries share the widest name's width. "tr" starts at the top while the
            // others are centred vertically, and the rect loses the column plus 2 gaps.
            double width = swatch + gap + maxW;
            x = pos == "l" ? rect->x : rect->x + rect->width - width;
            y = pos == "tr" ? rect->y : rect->y + (rect->height - names.Count * lineH) / 2;
            // An overlay legend is drawn over the plot area without taking room from it.
            if (!overlay)
            {
                if (pos == "l")
                    rect->x += width + 2 * gap;
                rect->width -= width + 2 * gap;
            }
        }

        for (i = 0; i < names.Count; i++)
        {
            // A line swatch is a 2.25 pt stroke through the entry's middle; a box swatch is a
            // square of the swatch size.
            if (lines[i] != 0)
                DrawChartLine(engine, lines[i], 2.25 * px, x, y + lineH / 2, x + swatch, y + lineH / 2);
            else
                DrawChartBox(engine, fills[i], 0, 0, x, y + (lineH - swatch) / 2, swatch, swatch);
            DrawChartText(engine, names[i], &font, color, x + swatch + gap, y, sizes[i].x, lineH, ltdrw.Alignment.Near);
            // Rows advance by swatch + text + 3 gaps, matching the width used for centring above;
            // columns advance one line.
            if (row)
                x += swatch + sizes[i].x + 3 * gap;
            else
                y += lineH;
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Reads the series of a chart group into a ChartData record: names, cached values (c:val or c:yVal),
    //           x values (c:xVal), categories (c:cat or c:xVal of the first series that has them), the fill of
    //           each point (series fill, else the theme's colour of the series index or, varying, of the point;
    //           c:dPt overrides) and each series' line (none for bars and areas unless set; white for pies)
    //
    // Outputs:  The chart data (FreeChartData it)
    //
    internal static unsafe ChartsWindows.ChartData* ReadChartData(ChartsWindows.GeneralProperties generalProps, OpenXmlCompositeElement group, ChartsWindows._CHARTTYPE type, int firstSeries)
    {
        List<OpenXmlCompositeElement> series = GetChartSeries(group);
        C.VaryColors varyColors = group.GetFirstChild<C.VaryColors>();
        // A c:varyColors element with no val attribute counts as true.
        bool vary = varyColors != null && (varyColors.Val == null || varyColors.Val.Value);
        bool line = type == ChartsWindows._CHARTTYPE.CHART_LINE || type == ChartsWindows._CHARTTYPE.CHART_SCATTER || type == ChartsWindows._CHARTTYPE.CHART_RADAR;
        bool pie = type == ChartsWindows._CHARTTYPE.CHART_PIE || type == ChartsWindows._CHARTTYPE.CHART_PIE3D;
        int nSeries = series.Count, nPoints = 0, s, i;
        string[] categories = null;

        // The first pass finds the largest point count over all series and data kinds, so every
        // series gets the same stride. A 3-point series beside a 5-point one is padded with two
        // NaN values.
        foreach (OpenXmlCompositeElement ser in series)
            foreach (OpenXmlElement el in ser.ChildElements)
                if (el is C.Values || el is C.YValues || el is C.XValues || el is C.CategoryAxisData)
                    nPoints = Math.Max(nPoints, ReadChartPoints(el, null));

        // The record is registered as a chart resource; the caller frees it with FreeChartData.
        ChartsWindows.ChartData* data = (ChartsWindows.ChartData*)@new(64uL);
        L_ResourceAdd(RESOURCE_TYPE.RESOURCE_CHART, data, 0, null);
        data->nSeries = nSeries;
        data->nPoints = nPoints;
        // The arrays are series-major (point i of series s sits at s*nPoints+i), and the +1 keeps
        // an empty chart's allocations nonzero.
        data->values = (double*)L_LocalAlloc((ulong)(nSeries * nPoints + 1), sizeof(double), 0, null);
        data->xValues = (double*)L_LocalAlloc((ulong)(nSeries * nPoints + 1), sizeof(double), 0, null);
        data->seriesNames = (char**)L_LocalAlloc((ulong)(nSeries + 1), (ulong)sizeof(char*), 0, null);
        data->categories = (char**)L_LocalAlloc((ulong)(nPoints + 1), (ulong)sizeof(char*), 0, null);
        data->colors = (uint*)L_LocalAlloc((ulong)(nSeries * nPoints + 1), sizeof(uint), 0, null);
        data->lineColors = (uint*)L_LocalAlloc((ulong)(nSeries + 1), sizeof(uint), 0, null);

        for (s = 0; s < nSeries; s++)
        {
            OpenXmlCompositeElement ser = series[s];
            C.Index index = ser.GetFirstChild<C.Index>();
            C.ChartShapeProperties spPr = ser.GetFirstChild<C.ChartShapeProperties>();
            C.SeriesText tx = ser.GetFirstChild<C.SeriesText>();
            // c:idx picks the default colour and the default name; without it the series' position
            // across the whole chart is used.
            int colorIndex = index != null && index.Val != null ? (int)index.Val.Value : firstSeries + s;
            uint seriesColor = GetChartSeriesColor(generalProps, colorIndex), fill;
            double width = 0;
            string name = null;

            // The name comes from the first c:v under c:tx. Without one, idx 0 gives "Series1".
            if (tx != null)
                foreach (C.NumericValue v in tx.Descendants<C.NumericValue>())
                {
                    name = v.Text;
                    break;
                }
            data->seriesNames[s] = NewChartString(name != null ? name : "Series" + (colorIndex + 1));
            // Default lines are the series colour for line, scatter and radar, the theme's lt1 for
            // pies, and 0 (no line) for bars and areas.
            data->lineColors[s] = GetChartLineColor(generalProps, spPr, line ? seriesColor : (pie ? GetChartThemeColor(generalProps, "lt1") : 0), &width);
            // A line-type series with a line colour uses it as the default fill, so its markers
            // match the line.
            fill = GetChartFillOf(generalProps, spPr, line && data->lineColors[s] != 0 ? data->lineColors[s] : seriesColor);

            string[] values = new string[nPoints], xValues = new string[nPoints];
            // Bar, line, area and pie series keep values in c:val, scatter series in c:yVal.
            ReadChartPoints(ser.GetFirstChild<C.Values>() != null ? (OpenXmlElement)ser.GetFirstChild<C.Values>() : ser.GetFirstChild<C.YValues>(), values);
            ReadChartPoints(ser.GetFirstChild<C.XValues>(), xValues);
            // Categories are taken from the first series that has c:cat or c:xVal and are shared
            // by all series.
            if (categories == null && (ser.GetFirstChild<C.CategoryAxisData>() != null || ser.GetFirstChild<C.XValues>() != null))
            {
                categories = new string[nPoints];
                ReadChartPoints(ser.GetFirstChild<C.CategoryAxisData>() != null ? (OpenXmlElement)ser.GetFirstChild<C.CategoryAxisData>() : ser.GetFirstChild<C.XValues>(), categories);
            }
            for (i = 0; i < nPoints; i++)
            {
                double v;
                // Cached numbers are XML text, so they are parsed with the invariant culture; a
                // missing or unparsable point becomes NaN, which the renderers treat as a gap or
                // skip.
                data->values[s * nPoints + i] = values[i] != null && TryParseDouble(values[i], System.Globalization.CultureInfo.InvariantCulture, out v) ? v : double.NaN;
                data->xValues[s * nPoints + i] = xValues[i] != null && TryParseDouble(xValues[i], System.Globalization.CultureInfo.InvariantCulture, out v) ? v : double.NaN;
                // Varied colours apply per point only for pies or single-series groups, using the
                // point index: three points give accents 1, 2 and 3. Other series use one fill for
                // every point.
                data->colors[s * nPoints + i] = vary && (pie || nSeries == 1) ? GetChartSeriesColor(generalProps, i) : fill;
            }
            // Each c:dPt with an index below nPoints replaces that point's colour. Passing the
            // current colour as the default keeps it when the dPt has no fill.
            foreach (C.DataPoint dPt in ser.Elements<C.DataPoint>())
                if (dPt.Index != null && dPt.Index.Val != null && dPt.Index.Val.Value < nPoints)
                    data->colors[s * nPoints + (int)dPt.Index.Val.Value] = GetChartFillOf(generalProps, dPt.GetFirstChild<C.ChartShapeProperties>(), data->colors[s * nPoints + (int)dPt.Index.Val.Value]);
        }
        // Points without a category label are numbered from 1.
        for (i = 0; i < nPoints; i++)
            data->categories[i] = NewChartString(categories != null && categories[i] != null ? categories[i] : (i + 1).ToString());
        return data;
    }

    // ---------------------------------------------------------
    // Purpose:  Reads the cached points (c:pt idx, c:v) under c:val, c:cat, c:xVal or c:yVal into points[idx]
    //
    // Outputs:  Number of points (c:ptCount, or the last index + 1)
    //
    internal static int ReadChartPoints(OpenXmlElement element, string[] points)
    {
        int count = 0;
        if (element == null)
            return 0;
        // Descendants reaches the cache under numRef/strRef and the literals of numLit/strLit. The
        // count is the larger of ptCount and the highest idx + 1, so ptCount 4 with a pt of idx 5
        // gives 6.
        foreach (OpenXmlElement el in element.Descendants())
        {
            C.PointCount ptCount = el as C.PointCount;
            C.NumericPoint numPt = el as C.NumericPoint;
            C.StringPoint strPt = el as C.StringPoint;
            // With points null the function only counts, which ReadChartData uses to size its
            // arrays.
            if (ptCount != null && ptCount.Val != null)
                count = Math.Max(count, (int)ptCount.Val.Value);
            else if (numPt != null && numPt.Index != null)
            {
                count = Math.Max(count, (int)numPt.Index.Value + 1);
                // The idx places each value, so gaps in the cache stay null; indexes past the
                // array are counted but not stored.
                if (points != null && numPt.Index.Value < points.Length && numPt.NumericValue != null)
                    points[numPt.Index.Value] = numPt.NumericValue.Text;
            }
            else if (strPt != null && strPt.Index != null)
            {
                count = Math.Max(count, (int)strPt.Index.Value + 1);
                if (points != null && strPt.Index.Value < points.Length && strPt.NumericValue != null)
                    points[strPt.Index.Value] = strPt.NumericValue.Text;
            }
        }
        return count;
    }

    /// <summary>
    /// Series are matched by local name "ser", so bar, line, scatter, pie and other series elements
    /// are all collected in document order.
    /// </summary>
    internal static List<OpenXmlCompositeElement> GetChartSeries(OpenXmlCompositeElement group)
    {
        List<OpenXmlCompositeElement> series = new List<OpenXmlCompositeElement>();
        foreach (OpenXmlElement el in group.ChildElements)
            if (el.LocalName == "ser")
                series.Add((OpenXmlCompositeElement)el);
        return series;
    }

    /// <summary>
    /// Any plot-area child not listed here, including c:pie3DChart, axes and layouts, yields
    /// CHART_NONE and is not made into a group by DrawChart.
    /// </summary>
    internal static ChartsWindows._CHARTTYPE GetChartGroupType(OpenXmlElement element)
    {
        if (element is C.BarChart)
            return ChartsWindows._CHARTTYPE.CHART_BAR;
        if (element is C.Bar3DChart)
            return ChartsWindows._CHARTTYPE.CHART_BAR3D;
        if (element is C.LineChart)
            return ChartsWindows._CHARTTYPE.CHART_LINE;
        if (element is C.AreaChart)
            return ChartsWindows._CHARTTYPE.CHART_AREA;
        if (element is C.ScatterChart)
            return ChartsWindows._CHARTTYPE.CHART_SCATTER;
        if (element is C.RadarChart)
            return ChartsWindows._CHARTTYPE.CHART_RADAR;
        if (element is C.PieChart)
            return ChartsWindows._CHARTTYPE.CHART_PIE;
        return ChartsWindows._CHARTTYPE.CHART_NONE;
    }

    // ---------------------------------------------------------
    // Purpose:  Draws the axes and the series of bar, line, area and scatter groups in the rect: axis titles,
    //           the plot area, gridlines, bars/lines/areas/markers, axis lines with tick marks and labels
    //
    internal static unsafe void DrawAxisChart(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engine, C.PlotArea plotArea, List<OpenXmlCompositeElement> groups, List<ChartsWindows._CHARTTYPE> types, ChartsWindows.ChartData*[] datas, L_RECTD* rect)
    {
        double px = ChartPx(generalProps), gap = 4 * px, baseSize = GetChartBaseSize(plotArea), lineWidth;
        // Scatter layout and bar direction are decided by the first group alone.
        bool scatter = types[0] == ChartsWindows._CHARTTYPE.CHART_SCATTER;
        C.BarDirection barDir = groups[0].GetFirstChild<C.BarDirection>();
        // barDir "bar" means horizontal bars: categories run up the left side and values along the
        // bottom.
        bool horizontal = barDir != null && barDir.Val != null && barDir.Val.Value == C.BarDirectionValues.Bar;
        C.ValueAxis valEl = null;
        OpenXmlCompositeElement catEl = null;
        ChartsWindows.Axis valAxis = new ChartsWindows.Axis(), catAxis = new ChartsWindows.Axis();
        double dataMin = double.MaxValue, dataMax = double.MinValue, xMin = double.MaxValue, xMax = double.MinValue;
        int percent = 0, nCat = 0, g, s, i;

        /* The axes: the value axis and the category axis (scatter: the x value axis, at the bottom) */
        foreach (OpenXmlElement el in plotArea.ChildElements)
        {
            C.AxisPosition axPos = el.GetFirstChild<C.AxisPosition>();
            bool atBottom = axPos != null && axPos.Val != null && (axPos.Val.Value == C.AxisPositionValues.Bottom || axPos.Val.Value == C.AxisPositionValues.Top);
            // For scatter, the x axis is the first valAx placed at the bottom or top, else the
            // second valAx met. Otherwise the first valAx is the value axis and the first catAx or
            // dateAx the category axis; further axes are ignored.
            if (el is C.ValueAxis && scatter && catEl == null && (atBottom || valEl != null))
                catEl = (OpenXmlCompositeElement)el;
            else if (el is C.ValueAxis && valEl == null)
                valEl = (C.ValueAxis)el;
            else if ((el is C.CategoryAxis || el is C.DateAxis) && catEl == null)
                catEl = (OpenXmlCompositeElement)el;
        }

        /* The value range: values, or per category the sums of the positive and of the negative values when
           stacked (shares of the total when percent-stacked) */
        for (g = 0; g < groups.Count; g++)
        {
            ChartsWindows.ChartData* data = datas[g];
            ChartsWindows._SeriesGrouping grouping = GetSeriesGrouping(groups[g], types[g]);
            bool stacked = grouping == ChartsWindows._SeriesGrouping.STACKED || grouping == ChartsWindows._SeriesGrouping.PERCENTSTACKED;
            // One percent-stacked group makes the whole value axis a percentage axis.
            if (grouping == ChartsWindows._SeriesGrouping.PERCENTSTACKED)
                percent = 1;
            nCat = Math.Max(nCat, data->nPoints);
            for (i = 0; i < data->nPoints; i++)
            {
                // When stacked, the range covers each category's sum of negatives to sum of
                // positives. Values 3, -2 and 5 give 8 and -2; percent-stacked divides by the
                // absolute total 10, giving 0.8 and -0.2.
                double pos = 0, neg = 0, total = 0;
                for (s = 0; s < data->nSeries; s++)
                {
                    double v = data->values[s * data->nPoints + i], x = data->xValues[s * data->nPoints + i];
                    if (double.IsNaN(v))
                        continue;
                    if (stacked)
                    {
                        if (v >= 0) pos += v; else neg += v;
                        total += Math.Abs(v);
                    }
                    else
                    {
                        dataMin = Math.Min(dataMin, v);
                        dataMax = Math.Max(dataMax, v);
                    }
                    // A missing x value counts as the 1-based point index, as in the scatter
                    // drawing below.
                    xMin = Math.Min(xMin, double.IsNaN(x) ? i + 1 : x);
                    xMax = Math.Max(xMax, double.IsNaN(x) ? i + 1 : x);
                }
                if (stacked && grouping == ChartsWindows._SeriesGrouping.PERCENTSTACKED && total > 0)
                {
                    pos /= total;
                    neg /= total;
                }
                if (stacked)
                {
                    dataMin = Math.Min(dataMin, neg);
                    dataMax = Math.Max(dataMax, pos);
                }
            }
        }
        // With no values at all the range falls back to 0 to 1.
        if (dataMin > dataMax)
        {
            dataMin = 0;
            dataMax = 1;
        }
        ReadChartAxis(&valAxis, valEl);
        ReadChartAxis(&catAxis, catEl);
        // SetChartAxisScale always stretches the range to include 0.
        SetChartAxisScale(&valAxis, valEl, dataMin, dataMax, percent);
        // Only a scatter chart gets a numeric scale on its second axis; other charts place
        // categories by index.
        if (scatter)
            SetChartAxisScale(&catAxis, catEl, xMin <= xMax ? xMin : 0, xMin <= xMax ? xMax : 1, 0);
        double vMin = valAxis.min, vMax = valAxis.max, cMin = catAxis.min, cMax = catAxis.max;

        /* The labels: value ticks, categories (scatter: x value ticks) */
        List<string> valLabels = new List<string>(), catLabels = new List<string>();
        List<double> valTicks = new List<double>(), catTicks = new List<double>();
        string valFormat = GetChartAxisFormat(valEl);
        // The tolerance of 1e-9 units keeps the last tick when repeated additions overshoot
        // slightly; 0 to 50 by 10 gives six ticks.
        for (double v = vMin; v <= vMax + valAxis.majorUnit * 1e-9; v += valAxis.majorUnit)
        {
            valTicks.Add(v);
            // A percent axis without its own format code is labelled with "0%".
            valLabels.Add(FormatChartValue(v, valFormat != null ? valFormat : (percent != 0 ? "0%" : null), generalProps.culture));
        }
        if (scatter)
            for (double v = cMin; v <= cMax + catAxis.majorUnit * 1e-9; v += catAxis.majorUnit)
            {
                catTicks.Add(v);
                catLabels.Add(FormatChartValue(v, GetChartAxisFormat(catEl), generalProps.culture));
            }
        else
            for (i = 0; i < nCat; i++)
            {
                for (g = 0; datas[g]->nPoints <= i; g++) { }     // the first group that has the category
                catLabels.Add(new string(datas[g]->categories[i]));
            }

        /* Layout: axis titles, then the labels' room on the left and at the bottom */
        OpenXmlCompositeElement leftEl = horizontal ? catEl : valEl, bottomEl = horizontal ? valEl : catEl;
        // Horizontal bars swap the axes, putting the category axis on the left and the value axis
        // at the bottom.
        ChartsWindows.Axis* leftAxis = horizontal ? &catAxis : &valAxis;
        ChartsWindows.Axis* bottomAxis = horizontal ? &valAxis : &catAxis;
        List<string> leftLabels = horizontal ? catLabels : valLabels, bottomLabels = horizontal ? valLabels : catLabels;
        uint leftColor, bottomColor;
        _DOC_LOGFONT leftFont = GetChartTextFont(generalProps, leftEl != null ? leftEl.GetFirstChild<C.TextProperties>() : null, baseSize, &leftColor);
        _DOC_LOGFONT bottomFont = GetChartTextFont(generalProps, bottomEl != null ? bottomEl.GetFirstChild<C.TextProperties>() : null, baseSize, &bottomColor);
        // The bottom title is laid out first, so the left title's strip covers only the height
        // left above it.
        ChartsWindows.Title* bottomTitle = bottomEl != null ? DrawChartTitle(generalProps, engine, bottomEl.GetFirstChild<C.Title>(), null, baseSize, rect, 1) : null;
        ChartsWindows.Title* leftTitle = leftEl != null ? DrawChartTitle(generalProps, engine, leftEl.GetFirstChild<C.Title>(), null, baseSize, rect, 2) : null;
        // One line height, measured on "0" in the bottom font, sizes the label row and also
        // centres the left labels.
        double leftW = 0, lineH = MeasureChartText(generalProps, engine, "0", &bottomFont).y;
        if (leftAxis->deleted == 0)
            foreach (string label in leftLabels)
                leftW = Math.Max(leftW, MeasureChartText(generalProps, engine, label, &leftFont).x);

        L_RECTD plot;
        // The plot leaves room for the widest left label plus 2 gaps when that axis is shown, 2
        // gaps above and on the right, and a label row plus 2 gaps below when the bottom axis is
        // shown.
        plot.x = rect->x + (leftAxis->deleted == 0 ? leftW + 2 * gap : 0);
        plot.y = rect->y + 2 * gap;
        plot.width = rect->x + rect->width - 2 * gap - plot.x;
        plot.height = rect->y + rect->height - (bottomAxis->deleted == 0 ? lineH + 2 * gap : 0) - plot.y;

        C.CrossBetween crossBetween = valEl != null ? valEl.GetFirstChild<C.CrossBetween>() : null;
        // Without c:crossBetween, categories sit between ticks except in area charts; bars always
        // do.
        bool between = crossBetween != null && crossBetween.Val != null ? crossBetween.Val.Value == C.CrossBetweenValues.Between : types[0] != ChartsWindows._CHARTTYPE.CHART_AREA;
        if (types[0] == ChartsWindows._CHARTTYPE.CHART_BAR || types[0] == ChartsWindows._CHARTTYPE.CHART_BAR3D)
            between = true;

        /* Positions: a value along the value axis, a category (index) or an x value along the other */
        double ValuePos(double v)
        {
            // Values map linearly, and vertical positions grow upward. With vMin 0, vMax 50,
            // plot.y 10 and height 200, a value of 10 maps to 10 + 200 - 40 = 170.
            double t = (v - vMin) / (vMax - vMin);
            return horizontal ? plot.x + t * plot.width : plot.y + plot.height - t * plot.height;
        }
        double CatPos(double index)
        {
            double length = horizontal ? plot.height : plot.width;
            // In between mode a category sits in the middle of its band; otherwise categories span
            // edge to edge. With 4 categories over 400 px this gives 50, 150, 250, 350 or 0,
            // 133.3, 266.7, 400. Horizontal bars count from the bottom.
            double p = between || nCat < 2 ? (index + 0.5) * length / Math.Max(nCat, 1) : index * length / (nCat - 1);
            return horizontal ? plot.y + plot.height - p : plot.x + p;
        }
        double XPos(double x)
        {
            // The x range comes from the scatter axis scale, so x values at cMin and cMax land on
            // the plot's left and right edges.
            return plot.x + (x - cMin) / (cMax - cMin) * plot.width;
        }

        /* Plot area and gridlines */
        C.ChartShapeProperties plotSpPr = plotArea.GetFirstChild<C.ChartShapeProperties>();
        lineWidth = 0.75 * px;
        // The plot area has no default fill or border, so it is drawn only when its c:spPr sets
        // one.
        DrawChartBox(engine, GetChartFillOf(generalProps, plotSpPr, 0), GetChartLineColor(generalProps, plotSpPr, 0, &lineWidth), lineWidth, plot.x, plot.y, plot.width, plot.height);
        for (int a = 0; a < 2; a++)
        {
            OpenXmlCompositeElement axisEl = a == 0 ? valEl : catEl;
            C.MajorGridlines grid = axisEl != null ? axisEl.GetFirstChild<C.MajorGridlines>() : null;
            // Category-axis gridlines are drawn only for scatter, whose second axis has numeric
            // ticks.
            if (grid == null || (a == 1 && !scatter))
                continue;
            lineWidth = 0.75 * px;
            uint gridColor = GetChartLineColor(generalProps, grid.GetFirstChild<C.ChartShapeProperties>(), 0xFFD9D9D9, &lineWidth);
            foreach (double v in a == 0 ? valTicks : catTicks)
            {
                double p = a == 0 ? ValuePos(v) : XPos(v);
                // Value gridlines are horizontal for columns; those of horizontal bars and of the
                // scatter x axis are vertical.
                if (a == 0 && !horizontal)
                    DrawChartLine(engine, gridColor, lineWidth, plot.x, p, plot.x + plot.width, p);
                else
                    DrawChartLine(engine, gridColor, lineWidth, p, plot.y, p, plot.y + plot.height);
            }
        }

        /* The series */
        for (g = 0; g < groups.Count; g++)
        {
            ChartsWindows.ChartData* data = datas[g];
            ChartsWindows._SeriesGrouping grouping = GetSeriesGrouping(groups[g], types[g]);
            bool stacked = grouping == ChartsWindows._SeriesGrouping.STACKED || grouping == ChartsWindows._SeriesGrouping.PERCENTSTACKED;
            List<OpenXmlCompositeElement> series = GetChartSeries(groups[g]);
            int n = data->nPoints;
            // pos and neg carry each category's running stack top and bottom, and total its
            // absolute sum for percent stacking.
            double[] pos = new double[n], neg = new double[n], total = new double[n];
            // Non-stacked bars and areas start from 0 clamped into the axis: a range of 20 to 50
            // starts bars at 20.
            double baseValue = Math.Max(vMin, Math.Min(0, vMax));

            // Absolute sums make percent-stacked shares work with mixed signs: values 3 and -1
            // become 0.75 and -0.25.
            for (i = 0; i < n; i++)
                for (s = 0; s < data->nSeries; s++)
                    if (!double.IsNaN(data->values[s * n + i]))
                        total[i] += Math.Abs(data->values[s * n + i]);

            if (types[g] == ChartsWindows._CHARTTYPE.CHART_BAR || types[g] == ChartsWindows._CHARTTYPE.CHART_BAR3D)
            {
                /* Bars: gapWidth between the categories' groups, overlap between series (100 when stacked) */
                C.GapWidth gapWidth = groups[g].GetFirstChild<C.GapWidth>();
                C.Overlap overlapEl = groups[g].GetFirstChild<C.Overlap>();
                // The defaults are a gap width of 150% and an overlap of 0, or 100 when stacked,
                // so stacked bars sit on top of one another.
                double gapRatio = (gapWidth != null && gapWidth.Val != null ? gapWidth.Val.Value : 150) / 100.0;
                double overlap = (overlapEl != null && overlapEl.Val != null ? overlapEl.Val.Value : (stacked ? 100 : 0)) / 100.0;
                double band = (horizontal ? plot.height : plot.width) / Math.Max(nCat, 1);
                // One band holds gapRatio*barW plus nSeries bars less the overlapped parts. A 100
                // px band with gap 1.5, two series and no overlap gives 100/3.5 = 28.57 px bars.
                double barW = band / (gapRatio + data->nSeries - (data->nSeries - 1) * overlap);
                for (s = 0; s < data->nSeries; s++)
                {
                    lineWidth = 0.75 * px;
                    // Only the outline width is read here; outline and fill colours come from the
                    // chart data.
                    GetChartLineColor(generalProps, series[s].GetFirstChild<C.ChartShapeProperties>(), 0, &lineWidth);
                    for (i = 0; i < n; i++)
                    {
                        double v = data->values[s * n + i], v0, v1;
                        if (double.IsNaN(v))
                            continue;
                        if (stacked)
                        {
                            if (grouping == ChartsWindows._SeriesGrouping.PERCENTSTACKED)
                                v = total[i] > 0 ? v / total[i] : 0;
                            // Positive values stack upward from the positive top and negative ones
                            // downward from the negative bottom.
                            v0 = v >= 0 ? pos[i] : neg[i];
                            v1 = v0 + v;
                            if (v >= 0) pos[i] = v1; else neg[i] = v1;
                        }
                        else
                        {
                            v0 = baseValue;
                            v1 = v;
                        }
                        // Each bar starts half a gap into its category's band and shifts by the
                        // unoverlapped bar width per series; in the example, bar 0 of category 0
                        // starts at 21.43 px.
                        double c0 = band * i + gapRatio * barW / 2 + s * barW * (1 - overlap);
                        // The two ends are ordered so a negative bar still gets a positive extent.
                        double p0 = Math.Min(ValuePos(v0), ValuePos(v1)), p1 = Math.Max(ValuePos(v0), ValuePos(v1));
                        // Horizontal bars are placed from the plot's bottom, matching CatPos.
                        if (horizontal)
                            DrawChartBox(engine, data->colors[s * n + i], data->lineColors[s], lineWidth, p0, plot.y + plot.height - c0 - barW, p1 - p0, barW);
                        else
                            DrawChartBox(engine, data->colors[s * n + i], data->lineColors[s], lineWidth, plot.x + c0, p0, barW, p1 - p0);
                    }
                }
                // The bar group is finished, so the line, area and scatter code below is skipped
                // for it.
                continue;
            }

            for (s = 0; s < data->nSeries; s++)
            {
                /* Lines, areas, scatter: the points, stacked on the previous series when stacked */
                List<L_POINTD> points = new List<L_POINTD>(), bottom = new List<L_POINTD>();
                C.Marker marker = series[s].GetFirstChild<C.Marker>();
                C.ShowMarker showMarker = groups[g].GetFirstChild<C.ShowMarker>();
                C.ScatterStyle scatterStyle = groups[g].GetFirstChild<C.ScatterStyle>();
                string style = scatterStyle != null && scatterStyle.Val != null ? scatterStyle.Val.InnerText : "lineMarker";
                // Markers are off when c:showMarker is false, when the scatter style is line or
                // smooth, or when the marker symbol is none. Non-scatter groups count as
                // "lineMarker".
                bool markers = (showMarker == null || showMarker.Val == null || showMarker.Val.Value) && style != "line" && style != "smooth" &&
                               !(marker != null && marker.Symbol != null && marker.Symbol.Val != null && marker.Symbol.Val.Value == C.MarkerStyleValues.None);
                // The marker size is in points, 5 when not set.
                double markerSize = (marker != null && marker.Size != null && marker.Size.Val != null ? marker.Size.Val.Value : 5) * px;
                lineWidth = 2.25 * px;
                GetChartLineColor(generalProps, series[s].GetFirstChild<C.ChartShapeProperties>(), 0, &lineWidth);

                for (i = 0; i < n; i++)
                {
                    double v = data->values[s * n + i], x = data->xValues[s * n + i], v0 = baseValue;
                    L_POINTD pt;
                    // Outside area charts, a missing value ends the line: the points so far are
                    // drawn and a new run begins. Areas treat a missing value as 0.
                    if (double.IsNaN(v) && types[g] != ChartsWindows._CHARTTYPE.CHART_AREA)
                    {
                        DrawChartPolyline(engine, data->lineColors[s], lineWidth, points);
                        points.Clear();
                        continue;
                    }
                    if (double.IsNaN(v))
                        v = 0;
                    if (stacked)
                    {
                        if (grouping == ChartsWindows._SeriesGrouping.PERCENTSTACKED)
                            v = total[i] > 0 ? v / total[i] : 0;
                        // Line and area stacking adds every value, negative ones too, onto pos,
                        // and the previous top becomes this series' bottom edge.
                        v0 = pos[i];
                        pos[i] += v;
                        v = pos[i];
                    }
                    // Scatter points use their x value, or index + 1 when missing; others sit at
                    // their category position.
                    pt.x = scatter ? XPos(double.IsNaN(x) ? i + 1 : x) : CatPos(i);
                    pt.y = ValuePos(v);
                    points.Add(pt);
                    pt.y = ValuePos(v0);
                    // The bottom edge is collected in reverse so appending it to points closes the
                    // area along the baseline or the series below.
                    bottom.Insert(0, pt);
                    // Markers use the point's own fill, so varied or dPt colours show on markers.
                    if (markers && types[g] != ChartsWindows._CHARTTYPE.CHART_AREA)
                        DrawChartEllipse(engine, data->colors[s * n + i], data->lineColors[s], 0.75 * px, points[points.Count - 1].x - markerSize / 2, points[points.Count - 1].y - markerSize / 2, markerSize, markerSize);
                }
                // Areas close on the bottom edge and fill with the series' first point colour.
                // Others draw a polyline unless the scatter style is "marker", which leaves
                // markers alone.
                if (types[g] == ChartsWindows._CHARTTYPE.CHART_AREA)
                {
                    points.AddRange(bottom);
                    DrawChartPolygon(engine, data->colors[s * n], data->lineColors[s], lineWidth, points);
                }
                else if (style != "marker")
                    DrawChartPolyline(engine, data->lineColors[s], lineWidth, points);
            }
        }

        /* Axis lines, tick marks and labels: the left axis at the plot's left, the bottom axis where the
           value axis is 0 (else at the plot's bottom) */
        for (int a = 0; a < 2; a++)
        {
            OpenXmlCompositeElement axisEl = a == 0 ? leftEl : bottomEl;
            ChartsWindows.Axis* axis = a == 0 ? leftAxis : bottomAxis;
            List<string> labels = a == 0 ? leftLabels : bottomLabels;
            _DOC_LOGFONT font = a == 0 ? leftFont : bottomFont;
            // The value axis, and a scatter chart's x axis, get ticks at their scale steps; a
            // category axis gets ticks from CatPos.
            bool isValue = axis == &valAxis || scatter;
            double at, tick = 3 * px, slot;
            if (axis->deleted != 0)
                continue;
            lineWidth = 0.75 * px;
            uint color = GetChartLineColor(generalProps, axisEl.GetFirstChild<C.ChartShapeProperties>(), 0xFFBFBFBF, &lineWidth);
            List<double> ticks = new List<double>(), labelPos = new List<double>();
            // Value ticks map through ValuePos, and scatter x ticks through XPos.
            if (isValue)
                foreach (double v in axis == &valAxis ? valTicks : catTicks)
                    ticks.Add(axis == &valAxis ? ValuePos(v) : XPos(v));
            else
                for (i = 0; i <= nCat; i++)
                    if (between || i < nCat)
                        ticks.Add(between ? CatPos(i - 0.5) : CatPos(i));
            // Value labels sit on their ticks, while category labels sit at the category
            // positions, between ticks in between mode.
            if (isValue)
                labelPos.AddRange(ticks);
            else
                for (i = 0; i < nCat; i++)
                    labelPos.Add(CatPos(i));

            if (a == 0)
            {
                // For horizontal bars with a range spanning zero, the left category axis is drawn
                // at the value 0 instead of at the plot's left edge.
                at = !isValue && !scatter && vMin < 0 && vMax > 0 ? ValuePos(0) : plot.x;
                DrawChartLine(engine, color, lineWidth, at, plot.y, at, plot.y + plot.height);
                foreach (double p in ticks)
                    DrawChartTick(engine, color, lineWidth, axis->majorTickMark, at, p, tick, 1);
                // Left labels are right-aligned in the space between the rect's left edge and one
                // gap before the plot.
                for (i = 0; i < labels.Count; i++)
                    DrawChartText(engine, labels[i], &font, leftColor, rect->x, labelPos[i] - lineH / 2, plot.x - gap - rect->x, lineH, ltdrw.Alignment.Far);
            }
            else
            {
                // For columns with a range spanning zero, the bottom category axis runs along the
                // value 0; labels stay below the plot.
                at = !isValue && vMin < 0 && vMax > 0 ? ValuePos(0) : plot.y + plot.height;
                // Each label is centred in a slot as wide as the spacing between label positions;
                // a single label gets the plot's width.
                slot = labelPos.Count > 1 ? Math.Abs(labelPos[1] - labelPos[0]) : plot.width;
                DrawChartLine(engine, color, lineWidth, plot.x, at, plot.x + plot.width, at);
                foreach (double p in ticks)
                    DrawChartTick(engine, color, lineWidth, axis->majorTickMark, p, at, tick, 0);
                for (i = 0; i < labels.Count; i++)
                    DrawChartText(engine, labels[i], &font, bottomColor, labelPos[i] - slot / 2, plot.y + plot.height + gap, slot, lineH, ltdrw.Alignment.Center);
            }
        }

        // The axis titles are freed only after the labels, which are laid out in the room they
        // left, have been drawn.
        FreeTitle(0, null, bottomTitle);
        FreeTitle(0, null, leftTitle);
    }

    // ---------------------------------------------------------
    // Purpose:  Draws a tick mark across an axis line (vertical: a left axis) at (x, y)
    //
    internal static unsafe void DrawChartTick(ltdrw.Engine* engine, uint color, double width, ChartsWindows.Axis._TickMark mark, double x, double y, double length, int vertical)
    {
        // Out reaches away from the plot (left of a left axis, below a bottom axis), in reaches
        // into it, and cross does both.
        double outer = mark == ChartsWindows.Axis._TickMark.OUT || mark == ChartsWindows.Axis._TickMark.CROSS ? length : 0;
        double inner = mark == ChartsWindows.Axis._TickMark.IN || mark == ChartsWindows.Axis._TickMark.CROSS ? length : 0;
        if (mark == ChartsWindows.Axis._TickMark.NONE)
            return;
        if (vertical != 0)
            DrawChartLine(engine, color, width, x - outer, y, x + inner, y);
        else
            DrawChartLine(engine, color, width, x, y - inner, x, y + outer);
    }

    // ---------------------------------------------------------
    // Purpose:  Reads what an axis draws: deleted (or missing), gridlines, major tick mark (out by default)
    //
    internal static unsafe void ReadChartAxis(ChartsWindows.Axis* axis, OpenXmlCompositeElement axisElement)
    {
        C.Delete delete = axisElement != null ? axisElement.GetFirstChild<C.Delete>() : null;
        // A missing axis element counts as deleted, so it gets no line, labels or reserved room.
        axis->deleted = axisElement == null || (delete != null && delete.Val != null && delete.Val.Value) ? 1 : 0;
        axis->majorGridlines = axisElement != null && axisElement.GetFirstChild<C.MajorGridlines>() != null ? 1 : 0;
        axis->majorTickMark = ChartsWindows.Axis._TickMark.OUT;
        if (axisElement != null)
            ReadTickMark(axis, axisElement.GetFirstChild<C.MajorTickMark>(), &axis->majorTickMark);
    }

    // ---------------------------------------------------------
    // Purpose:  The scale of a value axis: from 0 (or the data's negative minimum) to the data's maximum with
    //           5% room, in round major units of 1, 2 or 5 times a power of ten (percent: 0% to 100% by 10%);
    //           c:scaling min/max and c:majorUnit override
    //
    internal static unsafe void SetChartAxisScale(ChartsWindows.Axis* axis, OpenXmlCompositeElement axisElement, double dataMin, double dataMax, int percent)
    {
        C.Scaling scaling = axisElement != null ? axisElement.GetFirstChild<C.Scaling>() : null;
        C.MajorUnit majorUnit = axisElement != null ? axisElement.GetFirstChild<C.MajorUnit>() : null;
        // The range always includes 0, so all-positive data starts at 0.
        double min = Math.Min(dataMin, 0), max = Math.Max(dataMax, 0), unit;

        // When all values are 0 the range becomes 0 to 1.
        if (max <= min)
            max = min + 1;
        if (percent != 0)
        {
            unit = 0.1;
            // Percent ranges round outward to tenths: -0.23 to 0.8 becomes -0.3 to 0.8.
            min = Math.Floor(min * 10 + 1e-9) / 10;
            max = Math.Ceiling(max * 10 - 1e-9) / 10;
        }
        else
        {
            // With 5% headroom, data from 0 to 47 reaches 49.35. A fifth of that is 9.87, which
            // rounds to the step 10, and the top becomes 50. Data from 0 to 3.2 gives 3.36, then
            // 0.672, then step 0.5 and top 3.5.
            double range = max - min;
            if (max > 0)
                max += 0.05 * range;
            if (min < 0)
                min -= 0.05 * range;
            unit = (max - min) / 5;
            double power = Math.Pow(10, Math.Floor(Math.Log10(unit)));
            unit = unit / power;
            // The normalized step, between 1 and 10, snaps to 1 below 1.5, to 2 below 3, to 5
            // below 7, and to 10 otherwise.
            unit = (unit < 1.5 ? 1 : unit < 3 ? 2 : unit < 7 ? 5 : 10) * power;
            min = Math.Floor(min / unit + 1e-9) * unit;
            max = Math.Ceiling(max / unit - 1e-9) * unit;
        }
        // Explicit min, max and majorUnit replace the computed values after rounding and are not
        // snapped to the step.
        if (scaling != null && scaling.GetFirstChild<C.MinAxisValue>() != null)
            min = scaling.GetFirstChild<C.MinAxisValue>().Val.Value;
        if (scaling != null && scaling.GetFirstChild<C.MaxAxisValue>() != null)
            max = scaling.GetFirstChild<C.MaxAxisValue>().Val.Value;
        if (majorUnit != null && majorUnit.Val != null)
            unit = majorUnit.Val.Value;
        axis->min = min;
        // When an explicit bound leaves max not above min, the axis spans exactly one step from
        // min.
        axis->max = max > min ? max : min + unit;
        axis->majorUnit = unit;
    }

    internal static string GetChartAxisFormat(OpenXmlCompositeElement axisElement)
    {
        C.NumberingFormat numFmt = axisElement != null ? axisElement.GetFirstChild<C.NumberingFormat>() : null;
        return numFmt != null && numFmt.FormatCode != null ? numFmt.FormatCode.Value : null;
    }

    // ---------------------------------------------------------
    // Purpose:  A value as an axis labels it: "General" (or none) as the shortest number, else the format code
    //
    internal static string FormatChartValue(double value, string formatCode, System.Globalization.CultureInfo culture)
    {
        // Rounding to 10 decimals removes the noise of repeated tick additions, so 0.1 + 0.2 is
        // labelled 0.3.
        value = Math.Round(value, 10);
        // An empty or General format prints up to 12 significant digits in the given culture.
        if (string.IsNullOrEmpty(formatCode) || formatCode == "General")
            return value.ToString("G12", culture);
        try
        {
            // Other codes go to .NET custom numeric formatting, where "0%" multiplies by 100: 0.3
            // becomes "30%". A code .NET rejects falls back to G12.
            return value.ToString(formatCode, culture);
        }
        catch (FormatException)
        {
            return value.ToString("G12", culture);
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Draws the first series of a pie chart: one slice per positive value, clockwise from
    //           c:firstSliceAng degrees past 12 o'clock, in the middle of the rect
    //
    internal static unsafe void DrawPieChart(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engine, OpenXmlCompositeElement group, ChartsWindows.ChartData* data, L_RECTD* rect)
    {
        C.FirstSliceAngle first = group.GetFirstChild<C.FirstSliceAngle>();
        // The start angle defaults to 0, which is 12 o'clock.
        double angle = first != null && first.Val != null ? first.Val.Value : 0, total = 0;
        // The radius is 90% of half the smaller side, centred in the rect.
        double radius = Math.Min(rect->width, rect->height) / 2 * 0.9, cx = rect->x + rect->width / 2, cy = rect->y + rect->height / 2;
        int i;

        // Only the first nPoints values are summed, which is the first series; a pie with no
        // series has a total of 0 and draws nothing.
        for (i = 0; i < data->nPoints && data->nSeries > 0; i++)
            if (data->values[i] > 0)
                total += data->values[i];
        // Slices run clockwise from the start angle, with one slice per positive value.
        for (i = 0; i < data->nPoints && total > 0; i++)
        {
            if (!(data->values[i] > 0))
                continue;
            List<L_POINTD> points = new List<L_POINTD>();
            double sweep = data->values[i] / total * 360;
            AddPieSlice(points, cx, cy, radius, radius, angle, sweep);
            DrawChartPolygon(engine, data->colors[i], data->lineColors[0], 0.75 * ChartPx(generalProps), points);
            angle += sweep;
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Draws a radar chart: one spoke per category clockwise from 12 o'clock, a ring per value tick
    //           (with gridlines), the category labels past the spokes, the value labels along the first
    //           spoke, and one closed polygon per series (filled when c:radarStyle is filled)
    //
    internal static unsafe void DrawRadarChart(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engine, C.PlotArea plotArea, OpenXmlCompositeElement group, ChartsWindows.ChartData* data, L_RECTD* rect)
    {
        C.ValueAxis valEl = plotArea.GetFirstChild<C.ValueAxis>();
        C.RadarStyle radarStyle = group.GetFirstChild<C.RadarStyle>();
        bool filled = radarStyle != null && radarStyle.Val != null && radarStyle.Val.Value == C.RadarStyleValues.Filled;
        ChartsWindows.Axis valAxis = new ChartsWindows.Axis();
        // The range starts at 0 on both sides, so the axis scale always includes 0.
        double px = ChartPx(generalProps), gap = 4 * px, dataMin = 0, dataMax = 0, lineWidth = 0.75 * px;
        // n is at least 1, so the spoke angle step stays defined when there are no points.
        int n = Math.Max(data->nPoints, 1), s, i;
        uint color;

        // The range covers every series' non-NaN values across all points.
        for (i = 0; i < data->nSeries * data->nPoints; i++)
            if (!double.IsNaN(data->values[i]))
            {
                dataMin = Math.Min(dataMin, data->values[i]);
                dataMax = Math.Max(dataMax, data->values[i]);
            }
        ReadChartAxis(&valAxis, valEl);
        SetChartAxisScale(&valAxis, valEl, dataMin, dataMax, 0);
        _DOC_LOGFONT font = GetChartTextFont(generalProps, null, GetChartBaseSize(plotArea), &color);
        double lineH = MeasureChartText(generalProps, engine, "0", &font).y;
        // The radius leaves one text line plus a gap outside the outer ring for the category
        // labels.
        double radius = Math.Min(rect->width, rect->height) / 2 - lineH - gap, cx = rect->x + rect->width / 2, cy = rect->y + rect->height / 2;
        double vMin = valAxis.min, vMax = valAxis.max;

        L_POINTD Spoke(int index, double v)
        {
            L_POINTD pt;
            // Spoke angles run clockwise from 12 o'clock. The radius grows linearly from vMin at
            // the centre to vMax at the outer ring.
            double a = index * 2 * Math.PI / n, r = (v - vMin) / (vMax - vMin) * radius;
            pt.x = cx + r * Math.Sin(a);
            pt.y = cy - r * Math.Cos(a);
            return pt;
        }

        uint gridColor = GetChartLineColor(generalProps, valEl != null && valEl.MajorGridlines != null ? valEl.MajorGridlines.GetFirstChild<C.ChartShapeProperties>() : null, 0xFFD9D9D9, &lineWidth);
        string format = GetChartAxisFormat(valEl);
        // Each tick step gets a ring through all spokes. Its label is right-aligned left of the
        // centre, at the height where the ring crosses the first spoke.
        for (double v = valAxis.min; v <= valAxis.max + valAxis.majorUnit * 1e-9; v += valAxis.majorUnit)
        {
            List<L_POINTD> ring = new List<L_POINTD>();
            for (i = 0; i < n; i++)
                ring.Add(Spoke(i, v));
            if (valAxis.majorGridlines != 0)
                DrawChartPolygon(engine, 0, gridColor, lineWidth, ring);
            // Value labels are drawn whenever the axis is not deleted, even when no gridline rings
            // are drawn.
            if (valAxis.deleted == 0)
                DrawChartText(engine, FormatChartValue(v, format, generalProps.culture), &font, color, cx - radius, ring[0].y - lineH / 2, radius - gap, lineH, ltdrw.Alignment.Far);
        }
        for (i = 0; i < data->nPoints; i++)
        {
            // The label point lies past the outer ring by half a line plus a gap, converted from
            // pixels to value units.
            L_POINTD end = Spoke(i, valAxis.max), label = Spoke(i, valAxis.max + (lineH / 2 + gap) / radius * (valAxis.max - valAxis.min));
            DrawChartLine(engine, gridColor, lineWidth, cx, cy, end.x, end.y);
            DrawChartText(engine, new string(data->categories[i]), &font, color, label.x - radius / 2, label.y - lineH / 2, radius, lineH, ltdrw.Alignment.Center);
        }
        for (s = 0; s < data->nSeries; s++)
        {
            List<L_POINTD> points = new List<L_POINTD>();
            for (i = 0; i < data->nPoints; i++)
                points.Add(Spoke(i, double.IsNaN(data->values[s * data->nPoints + i]) ? valAxis.min : data->values[s * data->nPoints + i]));
            // A filled radar uses the series' first point colour; otherwise the polygon is only
            // outlined at 2.25 pt. NaN points are drawn at the centre (vMin).
            DrawChartPolygon(engine, filled ? data->colors[s * data->nPoints] : 0, data->lineColors[s], 2.25 * px, points);
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Adds the points of an elliptic arc from angle a0 to a1 (degrees clockwise from 12 o'clock),
    //           one every 5 degrees at most; a slice: the centre, then its arc
    //
    internal static void AddPieArc(List<L_POINTD> points, double cx, double cy, double rx, double ry, double a0, double a1)
    {
        // Steps are at most 5 degrees: a 90-degree arc gives 18 steps and 19 points. When a1 is
        // below a0 the arc runs backwards, which the pie walls rely on.
        int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(a1 - a0) / 5));
        for (int k = 0; k <= steps; k++)
        {
            L_POINTD pt;
            // The angle is interpolated linearly from a0 to a1 in degrees and then converted to
            // radians.
            double a = (a0 + (a1 - a0) * k / steps) * Math.PI / 180;
            pt.x = cx + rx * Math.Sin(a);
            pt.y = cy - ry * Math.Cos(a);
            points.Add(pt);
        }
    }

    internal static void AddPieSlice(List<L_POINTD> points, double cx, double cy, double rx, double ry, double start, double sweep)
    {
        L_POINTD centre;
        centre.x = cx;
        centre.y = cy;
        // A full 360-degree slice leaves out the centre, so no radius line is drawn across the
        // lone slice.
        if (sweep < 360)
            points.Add(centre);
        AddPieArc(points, cx, cy, rx, ry, start, start + sweep);
    }

    // ---------------------------------------------------------
    // Purpose:  Pixels per point of a chart
    //
    internal static double ChartPx(ChartsWindows.GeneralProperties generalProps)
    {
        // Pixels per point are dpi/72 times the scale: 1.333 at 96 dpi. A dpi of 0 and a scale
        // that is not positive fall back to 96 and 1.
        return (generalProps.dpi != 0 ? generalProps.dpi : 96) / 72.0 * (generalProps.scale > 0 ? generalProps.scale : 1.0);
    }

    // ---------------------------------------------------------
    // Purpose:  The chart's text size in points (its c:txPr), 10 by default
    //
    internal static double GetChartBaseSize(OpenXmlElement element)
    {
        C.ChartSpace chartSpace = element as C.ChartSpace;
        // For elements inside a chart, the loop keeps the last ancestor Ancestors returns, the
        // outermost chart space.
        if (chartSpace == null)
            foreach (C.ChartSpace cs in element.Ancestors<C.ChartSpace>())
                chartSpace = cs;
        // The first run property with a size wins; sizes are in hundredths of a point, so 1200 is
        // 12 pt.
        C.TextProperties txPr = chartSpace != null ? chartSpace.GetFirstChild<C.TextProperties>() : null;
        if (txPr != null)
            foreach (A.TextCharacterPropertiesType rPr in txPr.Descendants<A.TextCharacterPropertiesType>())
                if (rPr.FontSize != null)
                    return rPr.FontSize.Value / 100.0;
        return 10;
    }

    // ---------------------------------------------------------
    // Purpose:  The font and colour of a text (the first size, bold and fill its run properties give), else
    //           defSize points in the theme's minor font, in the theme's text colour
    //
    internal static unsafe _DOC_LOGFONT GetChartTextFont(ChartsWindows.GeneralProperties generalProps, OpenXmlElement textElement, double defSize, uint* color)
    {
        _DOC_LOGFONT font = new _DOC_LOGFONT();
        string face = string.IsNullOrEmpty(generalProps.themeMinorFont) ? "Calibri" : generalProps.themeMinorFont;
        double size = 0;
        // -1 marks the weight as unset, so the first run properties giving a bold flag decide it.
        int bold = -1;

        *color = 0;
        if (textElement != null)
            foreach (A.TextCharacterPropertiesType rPr in textElement.Descendants<A.TextCharacterPropertiesType>())
            {
                // The first size and the first solid fill found in document order win.
                if (size == 0 && rPr.FontSize != null)
                    size = rPr.FontSize.Value / 100.0;
                if (bold < 0 && rPr.Bold != null)
                    bold = rPr.Bold.Value ? 1 : 0;
                if (*color == 0 && rPr.GetFirstChild<A.SolidFill>() != null)
                    *color = GetChartFillColor(generalProps, rPr.GetFirstChild<A.SolidFill>().FirstChild);
            }
        // Text without its own colour uses the theme's tx1, so the colour returned is never 0.
        if (*color == 0)
            *color = GetChartThemeColor(generalProps, "tx1");
        // A negative lfHeight asks for a character height rather than a cell height: 10 pt at 96
        // dpi gives -13.
        font.lfHeight = -(int)Math.Round((size > 0 ? size : defSize) * ChartPx(generalProps));
        font.lfWeight = bold > 0 ? 700 : 400;
        // The face name goes into the LOGFONT's 32-character face buffer.
        CopyToNativeString(font.lfFaceName, 32, face);
        return font;
    }

    internal static unsafe L_POINTD MeasureChartText(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engine, string text, _DOC_LOGFONT* font)
    {
        L_POINTD size;
        // The string is pinned while the engine measures it; the utility engine is preferred as in
        // DrawSheetCharts.
        fixed (char* s = text)
            GetDrawTextExtent(generalProps.utilEngine != null ? generalProps.utilEngine : engine, s, text.Length, font, &size);
        return size;
    }

    internal static unsafe void DrawChartText(ltdrw.Engine* engine, string text, _DOC_LOGFONT* font, uint color, double x, double y, double width, double height, ltdrw.Alignment horz)
    {
        fixed (char* s = text)
            AddDrawText(engine, s, text.Length, font, x, y, width, height, color, 0, horz, ltdrw.Alignment.Center);
    }

    internal static unsafe char* NewChartString(string text)
    {
        // The length + 1 leaves room for the terminator; these strings are freed by
        // ReleaseChartData or ReleaseTitle.
        char* p = (char*)L_LocalAlloc((ulong)text.Length + 1, sizeof(char), 0, null);
        CopyToNativeString(p, text.Length + 1, text);
        return p;
    }

    // ---------------------------------------------------------
    // Purpose:  The theme's colour of a scheme name (bg1/tx1/bg2/tx2 as lt1/dk1/lt2/dk2), else the Office theme's
    //
    internal static uint GetChartThemeColor(ChartsWindows.GeneralProperties generalProps, string name)
    {
        // Built-in pairs of scheme name and hex colour, used when the workbook theme lacks the
        // name.
        string[] office = { "dk1", "000000", "lt1", "FFFFFF", "dk2", "44546A", "lt2", "E7E6E6", "accent1", "5B9BD5", "accent2", "ED7D31",
                            "accent3", "A5A5A5", "accent4", "FFC000", "accent5", "4472C4", "accent6", "70AD47", "hlink", "0563C1", "folHlink", "954F72" };
        // Background and text aliases map onto the light and dark slots the scheme actually
        // stores.
        name = name == "bg1" ? "lt1" : name == "tx1" ? "dk1" : name == "bg2" ? "lt2" : name == "tx2" ? "dk2" : name;
        if (generalProps.theme != null && generalProps.theme.ThemeElements != null && generalProps.theme.ThemeElements.ColorScheme != null)
            foreach (OpenXmlElement el in generalProps.theme.ThemeElements.ColorScheme.ChildElements)
                if (el.LocalName == name && el is A.Color2Type)
                    return GetChartColor((A.Color2Type)el);
        // The hex value is wrapped in a colour element so GetChartColor converts it the same way
        // as a theme entry.
        for (int i = 0; i < office.Length; i += 2)
            if (office[i] == name)
                return GetChartColor(new A.Dark1Color(new A.RgbColorModelHex() { Val = office[i + 1] }));
        // An unknown name gives opaque black.
        return 0xFF000000;
    }

    // ---------------------------------------------------------
    // Purpose:  The default colour of series (or point) index: the theme's accents in turn, darker the
    //           second time round, lighter the third
    //
    internal static uint GetChartSeriesColor(ChartsWindows.GeneralProperties generalProps, int index)
    {
        // Indexes cycle through the six accents; index 7 gives accent2 darkened, 13 gives accent2
        // lightened, and 19 gives accent2 unchanged again.
        uint color = GetChartThemeColor(generalProps, "accent" + (index % 6 + 1));
        if (index / 6 % 3 == 1)
            color = DarkenColor(color, 255 * 0.4);
        else if (index / 6 % 3 == 2)
            color = LightenColor(color, 255 * 0.4);
        return color;
    }

    // ---------------------------------------------------------
    // Purpose:  The colour of a DrawingML colour element (scheme colours from the chart's theme), with its
    //           tint, shade, luminance modulation and offset; black if none
    //
    internal static unsafe uint GetChartFillColor(ChartsWindows.GeneralProperties generalProps, OpenXmlElement colorElement)
    {
        uint color;
        if (colorElement == null)
            return 0xFF000000;
        // A scheme colour without val counts as tx1.
        if (colorElement is A.SchemeColor)
            color = GetChartThemeColor(generalProps, ((A.SchemeColor)colorElement).Val != null ? ((A.SchemeColor)colorElement).Val.InnerText : "tx1");
        else
            color = GetChartColor(new A.Dark1Color(colorElement.CloneNode(false)));

        // Other colours are shallow-cloned into a Dark1Color so GetChartColor can read them. The
        // clone has no children, so tint, shade and luminance modifiers are applied from the
        // original element here.
        return ApplyColorModifiers(color, colorElement);
    }

    // ---------------------------------------------------------
    // Purpose:  The fill colour of shape properties (ApplyShapeFill), 0 for a:noFill, else defColor
    //
    internal static unsafe uint GetChartFillOf(ChartsWindows.GeneralProperties generalProps, C.ChartShapeProperties spPr, uint defColor)
    {
        tagLOGBRUSH brush;
        // a:noFill gives 0, which the drawing helpers treat as no fill.
        if (spPr != null && spPr.GetFirstChild<A.NoFill>() != null)
            return 0;
        // ApplyShapeFill returning 1 means it found a fill and wrote the brush colour; anything
        // else keeps the default.
        if (ApplyShapeFill(generalProps, spPr, &brush) == 1)
            return brush.lbColor;
        return defColor;
    }

    // ---------------------------------------------------------
    // Purpose:  The line colour of shape properties (a:ln), 0 for a:noFill, else defColor; *width gets its
    //           width in pixels when set
    //
    internal static unsafe uint GetChartLineColor(ChartsWindows.GeneralProperties generalProps, OpenXmlElement spPr, uint defColor, double* width)
    {
        A.Outline ln = spPr != null ? spPr.GetFirstChild<A.Outline>() : null;
        if (ln == null)
            return defColor;
        // The width is set whenever a:ln has w, even when the line is noFill or uses the default
        // colour.
        if (ln.Width != null)
            *width = ln.Width.Value / 12700.0 * ChartPx(generalProps);
        // a:noFill gives 0, so the outline is not drawn.
        if (ln.GetFirstChild<A.NoFill>() != null)
            return 0;
        if (ln.GetFirstChild<A.SolidFill>() != null)
            return GetChartFillColor(generalProps, ln.GetFirstChild<A.SolidFill>().FirstChild);
        return defColor;
    }

    // ---------------------------------------------------------
    // Purpose:  Draw a rectangle, ellipse, polygon, line or polyline with a new pen and brush (colour 0: none)
    //
    internal static unsafe void DrawChartBox(ltdrw.Engine* engine, uint fill, uint line, double width, double x, double y, double w, double h)
    {
        DrawChartShape(engine, fill, line, width, 0, x, y, w, h, null);
    }

    internal static unsafe void DrawChartEllipse(ltdrw.Engine* engine, uint fill, uint line, double width, double x, double y, double w, double h)
    {
        DrawChartShape(engine, fill, line, width, 1, x, y, w, h, null);
    }

    internal static unsafe void DrawChartPolygon(ltdrw.Engine* engine, uint fill, uint line, double width, List<L_POINTD> points)
    {
        DrawChartShape(engine, fill, line, width, 2, 0, 0, 0, 0, points);
    }

    internal static unsafe void DrawChartShape(ltdrw.Engine* engine, uint fill, uint line, double width, int shape, double x, double y, double w, double h, List<L_POINTD> points)
    {
        ltdrw.DrawPen* pen = null;
        ltdrw.Brush* brush = null;
        // With neither fill nor line there is nothing to draw, and no pen or brush is made.
        if (fill == 0 && line == 0)
            return;
        if (line != 0)
            pen = SetDrawPen(engine, line, 0, width, null, null);
        if (fill != 0)
            brush = SetDrawBrush(engine, fill, BS_SOLID, 0, null);
        if (shape == 0)
            AddDrawRectangle(engine, pen, brush, x, y, w, h);
        else if (shape == 1)
            AddDrawEllipse(engine, pen, brush, x, y, w, h);
        else
        {
            // The points are copied to an array so they can be pinned and passed to
            // AddDrawPolygon.
            L_POINTD[] array = points.ToArray();
            fixed (L_POINTD* p = array)
                AddDrawPolygon(engine, pen, brush, p, array.Length, 0);
        }
        // The pen and brush are freed on every call, so a shape never holds engine objects after
        // it is drawn.
        if (brush != null)
            FreeDrawBrush(engine, brush, null);
        if (pen != null)
            FreeDrawPen(engine, pen, null);
    }

    internal static unsafe void DrawChartLine(ltdrw.Engine* engine, uint color, double width, double x1, double y1, double x2, double y2)
    {
        // A single line is drawn as a two-point polyline, so it also draws nothing for colour 0.
        List<L_POINTD> points = new List<L_POINTD>();
        L_POINTD pt;
        pt.x = x1;
        pt.y = y1;
        points.Add(pt);
        pt.x = x2;
        pt.y = y2;
        points.Add(pt);
        DrawChartPolyline(engine, color, width, points);
    }

    internal static unsafe void DrawChartPolyline(ltdrw.Engine* engine, uint color, double width, List<L_POINTD> points)
    {
        // Colour 0 or fewer than two points draws nothing, which covers a line run of a single
        // point between gaps.
        if (color == 0 || points.Count < 2)
            return;
        ltdrw.DrawPen* pen = SetDrawPen(engine, color, 0, width, null, null);
        // Each segment is added as its own line between neighbouring points, all with the same
        // pen.
        for (int i = 1; i < points.Count; i++)
            AddDrawLine(engine, pen, points[i - 1].x, points[i - 1].y, points[i].x, points[i].y);
        FreeDrawPen(engine, pen, null);
    }

    internal static unsafe void ReleaseDifferentialStyles(XlsxWindows.DifferentialStyle* p, uint flags)
    {
    }
}
