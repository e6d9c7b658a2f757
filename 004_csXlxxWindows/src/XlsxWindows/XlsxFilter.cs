/*
 * Runs one page load from start to finish. LoadPage copies the public options into an
 * XlsxExporter, opens the package read-only and builds the sheets one by one in order with
 * BuildSheet, adding up page counts so that each sheet's first page number is known. It then maps
 * the requested page to its sheet and measures that page in pixels. ReportSheet, ReportDrawing and
 * the formula and chart steps append key=value lines describing the workbook and that sheet. Every
 * failure path sets Error, releases the document and stream through Close and returns a negative
 * code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace XlsxWindows
    {
    // The filter entry the host calls for one page: opens the workbook, builds every sheet (grid, cells,
    // merges, conditional formats, embedded objects) on the real XlsxExporter, finds the page's sheet and
    // hands back what was computed, one line each in Results. The workbook stays open until Dispose.
    public unsafe class XlsxFilter : IDisposable
        {
        // Options the code reads (XlsxOptions, XlsxExporter)
        public uint                             Dpi = 96;
        public uint                             Flags;              // 1 or 2: fixed page size below, 2: pages counted per sheet
        public double                           PageWidth, PageHeight, TopMargin, BottomMargin, LeftMargin, RightMargin;
        public int                              ShowHiddenSheets;
        public int                              RenderHiddenCells;

        /// <summary>
        /// Error is set only on LoadPage's failure paths and names the file and the cause.
        /// </summary>
        public string                           Error;
        /// <summary>
        /// Results grows during a load; each entry is one line of key=value text.
        /// </summary>
        public readonly List<string>            Results = new List<string>();
        public int                              PagePixelWidth, PagePixelHeight;    // the page loaded, in pixels at Dpi

        /// <summary>
        /// xlsx is null until LoadPage runs; Dispose checks it because Close reads its fields
        /// unchecked.
        /// </summary>
        internal XlsxExporter                   xlsx;
        /// <summary>
        /// The sheet that holds the requested page, set once page mapping has succeeded.
        /// </summary>
        internal MyWorksheet                    pageSheet;

        // ---------------------------------------------------------
        // Purpose:  Loads page pageNumber (1-based) of the workbook fileName
        //
        // Inputs:   engine  - drawing engine (ltdrw.Engine*) used to measure text
        //
        // Outputs:  1 on success, < 0 with Error set
        //
        public int LoadPage(string fileName, int pageNumber, void* engine)
            {
            int ret = 1;

            // HookDomain(1) is paired with HookDomain(0) in Close, which each failure path and
            // Dispose reach.
            Module1.HookDomain(1);
            xlsx = new XlsxExporter();
            xlsx.Options.uPageNumber   = (uint)pageNumber;
            xlsx.Options.uXResolution  = Dpi;
            xlsx.Options.uYResolution  = Dpi;
            xlsx.Options.uFlags        = Flags;
            xlsx.Options.dPageWidth    = PageWidth;
            xlsx.Options.dPageHeight   = PageHeight;
            xlsx.Options.dTopMargin    = TopMargin;
            xlsx.Options.dBottomMargin = BottomMargin;
            xlsx.Options.dLeftMargin   = LeftMargin;
            xlsx.Options.dRightMargin  = RightMargin;
            xlsx.showHiddenSheets      = ShowHiddenSheets;
            xlsx.bRenderHiddenCells    = RenderHiddenCells;
            // The engine pointer is kept by the exporter and passed again to DrawSheetCharts at
            // the end, so the caller must keep it valid for the whole call.
            xlsx.utilEngine            = (ltdrw.Engine*)engine;

            try
                {
                // FileShare.Read lets other readers open the file meanwhile, and opening the
                // package with false makes it read-only.
                xlsx.sourceStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                xlsx.XlsxDoc      = SpreadsheetDocument.Open(xlsx.sourceStream, false);
                // A package without a workbook part, workbook or sheet list is rejected here, so
                // BuildSheet can reach Workbook.Sheets directly.
                if (xlsx.XlsxDoc.WorkbookPart == null || xlsx.XlsxDoc.WorkbookPart.Workbook == null || xlsx.XlsxDoc.WorkbookPart.Workbook.Sheets == null)
                    throw new InvalidDataException("no workbook part");
                }
            catch (Exception e)
                {
                // Return codes: -1 if the file cannot be opened as a workbook, -2 for a page
                // number out of range, -3 for any exception while building or reporting.
                Error = fileName + ": not a readable workbook (" + e.Message + ")";
                Close();
                return -1;
                }

            try
                {
                // The evaluator is created before the sheets are built and is used again after
                // reporting to evaluate formulas.
                xlsx.formulaEvaluator = new FormulaEvaluator(xlsx, &ret);

                int nSheets = Module1.GetSheetCount(xlsx);
                // Sheets must be built in order: BuildSheet sets nFirstPage from totalPageCount,
                // which this loop raises only after each sheet is built.
                xlsx.mySheets = new MyWorksheet[nSheets];
                for (int i = 0; i < nSheets; i++)
                    {
                    BuildSheet(i);
                    xlsx.totalPageCount += xlsx.mySheets[i].nPageCount;
                    }

                // With three sheets of one page each, totalPageCount is 3, so page 0 or page 4
                // returns -2.
                if (pageNumber < 1 || pageNumber > xlsx.totalPageCount)
                    {
                    Error = fileName + ": no page " + pageNumber + ": the workbook has " + xlsx.totalPageCount + " page(s)";
                    Close();
                    return -2;
                    }

                int sheetNo = Module1.GetSheetIndexFromPage(xlsx, pageNumber);
                int nPagesBefore = Module1.GetPagesBeforeSheet(xlsx, sheetNo);
                // nCurrWorksheet is 0-based while sheetNo is 1-based; with two pages before the
                // sheet, page 3 becomes page 1 within it.
                xlsx.nCurrWorksheet   = sheetNo - 1;
                xlsx.nCurrPageInSheet = pageNumber - nPagesBefore;
                pageSheet = xlsx.mySheets[sheetNo - 1];

                int nWidth, nHeight;
                // The page size comes back in pixels at the Dpi copied into the options above.
                Module1.GetPageSize(xlsx, pageSheet, &nWidth, &nHeight);
                PagePixelWidth  = nWidth;
                PagePixelHeight = nHeight;

                Results.Add("workbook sheets=" + nSheets + " pages=" + xlsx.totalPageCount + " page=" + pageNumber + " sheet=" + sheetNo
                            + " pagesBefore=" + nPagesBefore + " pageInSheet=" + xlsx.nCurrPageInSheet + " pageSize=" + nWidth + "x" + nHeight);
                for (int i = 0; i < nSheets; i++)
                    Results.Add("sheet " + (i + 1) + " name=" + xlsx.mySheets[i].sheetName);
                ReportSheet(pageSheet);
                // Each formula reports its computed value next to the cached one, so the two can
                // be compared.
                foreach (var formula in xlsx.formulaEvaluator.EvaluateSheet(xlsx))
                    Results.Add("formula " + formula.cell + " =" + formula.formula + " value=" + formula.value + " cached=" + formula.cached);
                // The chart count is whatever DrawSheetCharts returns for the page's sheet.
                Results.Add("charts drawn=" + Module1.DrawSheetCharts(xlsx, pageSheet, xlsx.utilEngine, null));
                }
            catch (Exception e)
                {
                Error = fileName + ": " + e.Message;
                Close();
                return -3;
                }
            return 1;
            }

        public void Dispose()
            {
            // Dispose does nothing if LoadPage never ran.
            if (xlsx != null)
                Close();
            }

        private void Close()
            {
            // Both objects are disposed and then set to null, so a Dispose after a failed load
            // does not dispose them a second time.
            if (xlsx.XlsxDoc != null)
                xlsx.XlsxDoc.Dispose();
            if (xlsx.sourceStream != null)
                xlsx.sourceStream.Dispose();
            xlsx.XlsxDoc      = null;
            xlsx.sourceStream = null;
            Module1.HookDomain(0);
            }

        // ---------------------------------------------------------
        // Purpose:  Builds sheet i (0-based): its grid, cells, merges, conditional formats and embedded objects
        //
        private void BuildSheet(int i)
            {
            // The sheet is stored and made current before the Module1 helpers below are handed
            // xlsx.
            MyWorksheet mySheet = new MyWorksheet();
            xlsx.mySheets[i] = mySheet;
            xlsx.nCurrWorksheet = i;

            WorkbookPart wbPart = xlsx.XlsxDoc.WorkbookPart;
            mySheet.worksheet = Module1.GetWorksheet(xlsx, i + 1);
            string rId = wbPart.GetIdOfPart(mySheet.worksheet.WorksheetPart);
            // The name is found by matching the sheet's relationship id against the workbook's
            // Sheet entries; First throws if none matches, and LoadPage turns that into -3.
            mySheet.sheetName = wbPart.Workbook.Sheets.Elements<Sheet>().First(s => s.Id == rId).Name;
            // sheetNames maps each name to its relationship id, and a repeated name overwrites the
            // earlier entry.
            xlsx.sheetNames[mySheet.sheetName] = rId;

            mySheet.clBackColor = Module1.GetThemeColor(xlsx, 0);   // background 1

            Stylesheet stylesheet = wbPart.WorkbookStylesPart.Stylesheet;
            // The first cell format is taken as the sheet default; indexing throws if the
            // stylesheet has none.
            mySheet.defaultCellXf = (CellFormat)stylesheet.CellFormats.ChildElements[0];
            if (stylesheet.Fonts != null && stylesheet.Fonts.FirstChild != null)
                {
                mySheet.normalFont.SetMyLogFont((Font)stylesheet.Fonts.FirstChild);
                mySheet.bHasNormalFont = 1;
                }

            SheetFormatProperties sheetFormat = mySheet.worksheet.GetFirstChild<SheetFormatProperties>();
            if (sheetFormat != null)
                {
                // Each default is replaced only when its attribute exists, so otherwise the value
                // MyWorksheet starts with stays; BaseColumnWidth is used only when
                // DefaultColumnWidth is absent.
                if (sheetFormat.DefaultRowHeight != null)
                    mySheet.dDefRowHeight = sheetFormat.DefaultRowHeight;
                if (sheetFormat.DefaultColumnWidth != null)
                    mySheet.dDefColWidth = sheetFormat.DefaultColumnWidth;
                else if (sheetFormat.BaseColumnWidth != null)
                    mySheet.dDefColWidth = sheetFormat.BaseColumnWidth.Value;
                }

            // Merges are read first because the bounds pass and the IsCellMerged test below both
            // use mergedCells.
            Module1.ReadMergedCells(xlsx, mySheet);

            /* Sheet bounds: the dimension, every cell, every merge and every anchor of the drawing */
            SheetData sheetData = mySheet.worksheet.GetFirstChild<SheetData>();
            // Bounds start from the dimension element when there is one and are widened by each
            // cell, merge end and drawing anchor, so a stale dimension cannot leave them too
            // small.
            MyCellBounds bounds = mySheet.sheetBounds.CellsBounds;
            SheetDimension dimension = mySheet.worksheet.GetFirstChild<SheetDimension>();
            if (dimension != null && dimension.Reference != null)
                bounds.op_Assign(Module1.GetCellBounds(dimension.Reference));
            foreach (Cell cell in sheetData.Descendants<Cell>())
                Extend(bounds, Module1.GetRowIndex(cell.CellReference), Module1.GetColumnIndex(cell.CellReference));
            foreach (MyMergedCell merge in mySheet.mergedCells)
                Extend(bounds, merge.MergeCellsRef.RowLast, merge.MergeCellsRef.ColLast);
            DrawingsPart drawingsPart = mySheet.worksheet.WorksheetPart.DrawingsPart;
            // Drawing markers are 0-based, so 1 is added: a marker at row 0, column 2 widens the
            // bounds to row 1, column 3.
            if (drawingsPart != null && drawingsPart.WorksheetDrawing != null)
                foreach (DocumentFormat.OpenXml.Drawing.Spreadsheet.MarkerType marker in drawingsPart.WorksheetDrawing.Descendants<DocumentFormat.OpenXml.Drawing.Spreadsheet.MarkerType>())
                    Extend(bounds, Convert.ToUInt32(marker.RowId.Text) + 1, Convert.ToUInt32(marker.ColumnId.Text) + 1);
            mySheet.sheetBounds.TotalSheetBounds.op_Assign(bounds);

            /* Grid */
            XlsxGridInfo info = new XlsxGridInfo();
            // The grid gets the full bounds including drawing anchors, so rows and columns under
            // objects get sizes too.
            info.utilEngine         = xlsx.utilEngine;
            info.sheetBounds.op_Assign(bounds);
            info.uXResolution       = xlsx.Options.uXResolution;
            info.uYResolution       = xlsx.Options.uYResolution;
            info.defColWidth        = mySheet.dDefColWidth;
            info.dDefRowHeight      = mySheet.dDefRowHeight;
            info.bNormalFontExists  = mySheet.bHasNormalFont;
            info.normalFont.op_Assign(mySheet.normalFont);
            info.bRenderEmptySpace  = xlsx.bRenderEmptySpace;
            info.bRenderHiddenCells = xlsx.bRenderHiddenCells;
            info.cols               = mySheet.worksheet.GetFirstChild<Columns>();
            info.firstRow           = sheetData.GetFirstChild<Row>();
            mySheet.grid = new XlsxGrid(info);
            mySheet.grid.SetScaleFactor(1.0);

            /* Cells */
            mySheet.cellTable = new Dictionary<string, CellObject2>();
            foreach (Cell cell in sheetData.Descendants<Cell>())
                {
                CellObject2 cellObject = new CellObject2();
                cellObject.Element   = cell;
                cellObject.ShapeType = XLSXSHAPETYPE.XLSXSHAPETYPE_CELLS;
                cellObject.uRow      = Module1.GetRowIndex(cell.CellReference);
                cellObject.uCol      = Module1.GetColumnIndex(cell.CellReference);
                cellObject.cellRef   = cell.CellReference;
                cellObject.empty     = Module1.IsCellEmpty(cell);
                // Width and height are those of the cell's own column and row;
                // ExtendCenterAcrossWidth may widen a centre-across cell below.
                cellObject.fWidth    = (float)mySheet.grid.GetColWidth(cellObject.uCol);
                cellObject.fHeight   = (float)mySheet.grid.GetRowHeight(cellObject.uRow);

                /* A formula cell stays even with no value cached: the evaluator reads it */
                if (cell.CellFormula == null && Module1.IsCellBlank(xlsx, mySheet, cell) != 0 && Module1.IsCellMerged(mySheet, cellObject) == 0)
                    continue;

                // Only cells that pass the skip test get merge info, and it sets merged before the
                // centre-across test reads it.
                Module1.UpdateMergeInfo(mySheet, cellObject);
                CellFormat cellFormat = Module1.GetCellFormat(xlsx, mySheet, cell);
                // Centre-across widening applies only to non-empty, unmerged cells whose
                // horizontal alignment is CenterContinuous.
                if (cellObject.empty == 0 && cellObject.merged == 0 && cellFormat != null && cellFormat.Alignment != null && cellFormat.Alignment.Horizontal != null
                      && cellFormat.Alignment.Horizontal == HorizontalAlignmentValues.CenterContinuous)
                    Module1.ExtendCenterAcrossWidth(xlsx, mySheet, cellObject);

                // Each kept cell goes into both the list and the reference-keyed table; a repeated
                // reference replaces the table entry, but both copies stay in the list.
                mySheet.sortedCells.Add(cellObject);
                mySheet.cellTable[cellObject.cellRef] = cellObject;
                }

            /* The first cell of a merge that has no cell of its own */
            foreach (MyMergedCell merge in mySheet.mergedCells)
                {
                // GenCellReference fills anchor with the reference of the merge's first column and
                // row.
                string anchor = null;
                ChartsWindows.CellRef.GenCellReference(merge.MergeCellsRef.ColFirst, merge.MergeCellsRef.RowFirst, ref anchor);
                if (!mySheet.cellTable.ContainsKey(anchor))
                    {
                    Module1.AddEmptyCell((int)merge.MergeCellsRef.RowFirst, (int)merge.MergeCellsRef.ColFirst, null, mySheet.sortedCells);
                    // The new cell is taken as the last list element, so this loop must run before
                    // the sort below.
                    CellObject2 cellObject = mySheet.sortedCells[mySheet.sortedCells.Count - 1];
                    Module1.UpdateMergeInfo(mySheet, cellObject);
                    mySheet.cellTable[cellObject.cellRef] = cellObject;
                    }
                }
            // Sorting waits until the merge anchors have been appended.
            mySheet.sortedCells.Sort(Module1.CompareCells);

            /* Conditional formats */
            List<CondFmt> condFmts = new List<CondFmt>();
            foreach (ConditionalFormatting condFormatting in mySheet.worksheet.Elements<ConditionalFormatting>())
                {
                CondFmt condFmt = new CondFmt();
                // Only blocks whose Parse returns 1 are kept; the others are dropped.
                if (condFmt.Parse(condFormatting) == 1)
                    condFmts.Add(condFmt);
                }
            condFmts.Sort(CondFmt.CompareCondFmts);
            mySheet.condFmts    = condFmts.ToArray();
            mySheet.condFmtCount = mySheet.condFmts.Length;

            /* Embedded OLE objects and ActiveX controls */
            List<EmbeddedObject> embedded = new List<EmbeddedObject>();
            // OLE objects and ActiveX controls share one list, with the OLE objects first.
            ReadAnchors(mySheet.worksheet.GetFirstChild<OleObjects>(), _AltContentType.ALTERNATE_CONTENT_TYPE_OLE, embedded);
            ReadAnchors(mySheet.worksheet.GetFirstChild<Controls>(), _AltContentType.ALTERNATE_CONTENT_TYPE_OCX, embedded);
            mySheet.embeddedObjs = embedded.ToArray();

            double dHeight = 0, dWidth = 0;
            mySheet.grid.GetSheetDimensions(ref dHeight, ref dWidth);
            mySheet.rcSheetSize.width  = dWidth;
            mySheet.rcSheetSize.height = dHeight;
            // nFirstPage is one past the pages of earlier sheets; with two sheets already counted,
            // this sheet starts at page 3. Each sheet counts as one page.
            mySheet.nFirstPage = xlsx.totalPageCount + 1;
            mySheet.nPageCount = 1;
            }

        private static void Extend(MyCellBounds bounds, uint row, uint col)
            {
            // A first row or column of 0 means unset, so the first value passed in always replaces
            // it.
            if (bounds.RowFirst == 0 || row < bounds.RowFirst) bounds.RowFirst = row;
            if (row > bounds.RowLast) bounds.RowLast = row;
            if (bounds.ColFirst == 0 || col < bounds.ColFirst) bounds.ColFirst = col;
            if (col > bounds.ColLast) bounds.ColLast = col;
            }

        private static void ReadAnchors(OpenXmlElement parent, _AltContentType type, List<EmbeddedObject> embedded)
            {
            // A sheet with no oleObjects or controls element adds nothing.
            if (parent == null)
                return;
            foreach (AlternateContent altContent in parent.Elements<AlternateContent>())
                {
                EmbeddedObject embObj = new EmbeddedObject();
                // Each AlternateContent element yields one EmbeddedObject, filled by
                // ReadObjectAnchor.
                Module1.ReadObjectAnchor(altContent, type, embObj);
                embedded.Add(embObj);
                }
            }

        // ---------------------------------------------------------
        // Purpose:  Hands back what was computed for the page's sheet
        //
        private void ReportSheet(MyWorksheet mySheet)
            {
            CultureInfo inv = CultureInfo.InvariantCulture;
            XlsxGrid grid = mySheet.grid;
            MyCellBounds bounds = mySheet.sheetBounds.TotalSheetBounds;

            // The name is copied into a 32-char stack buffer through the native copy helper, so
            // the reported name is what that helper writes; the leading NUL yields an empty string
            // if nothing is written.
            char* name = stackalloc char[32];
            name[0] = '\0';
            Module1.CopyToNativeBuffer(name, 32, mySheet.sheetName);
            Results.Add("page sheet name=" + new string(name) + " bounds=" + Range(bounds.ColFirst, bounds.RowFirst, bounds.ColLast, bounds.RowLast)
                        + " rows=" + bounds.RowFirst + "-" + bounds.RowLast + " cols=" + bounds.ColFirst + "-" + bounds.ColLast);

            // Sizes are formatted with the invariant culture, so decimals use a dot whatever the
            // machine's locale.
            Results.Add(string.Format(inv, "grid cols={0} rows={1} defaultColWidth={2:0.##} defaultRowHeight={3:0.##} width={4:0.##} height={5:0.##}",
                        grid.GetColCount(), grid.GetRowCount(), grid.GetDefaultColWidth(), grid.GetDefaultRowHeight(), mySheet.rcSheetSize.width, mySheet.rcSheetSize.height));
            for (uint c = 1; c <= (uint)grid.GetColCount(); c++)
                Results.Add(string.Format(inv, "column {0} width={1:0.##} x={2:0.##} hidden={3}", ColumnName(c), grid.GetColWidth(c), grid.GetXOffset(c), grid.IsColumnHidden(c)));
            // custom is 1 when AdjustRowHeight returns 0, and style is -1 for rows that use no row
            // format.
            for (uint r = 1; r <= (uint)grid.GetRowCount(); r++)
                Results.Add(string.Format(inv, "row {0} height={1:0.##} y={2:0.##} hidden={3} custom={4} style={5}", r, grid.GetRowHeight(r), grid.GetYOffset(r),
                            grid.IsRowHidden(r), grid.AdjustRowHeight(r) == 0 ? 1 : 0, grid.UseRowFormat(r) != 0 ? grid.GetRowStyleIndex(r) : -1));

            foreach (MyMergedCell merge in mySheet.mergedCells)
                {
                MyCellBounds m = merge.MergeCellsRef;
                Results.Add(string.Format(inv, "merge {0} width={1:0.##} height={2:0.##} allEmpty={3}", Range(m.ColFirst, m.RowFirst, m.ColLast, m.RowLast),
                            grid.GetWidthFromTo(m.ColFirst, m.ColLast), grid.GetHeightFromTo(m.RowFirst, m.RowLast), merge.bAllEmpty));
                }

            SharedStringTablePart sharedStrings = xlsx.XlsxDoc.WorkbookPart.SharedStringTablePart;
            // Cells are reported in sortedCells order, which includes the empty merge anchors
            // added in BuildSheet.
            foreach (CellObject2 cellObject in mySheet.sortedCells)
                {
                Cell cell = (Cell)cellObject.Element;
                CellFormat cellFormat = Module1.GetCellFormat(xlsx, mySheet, cell);
                Font font = Module1.GetCellFont(xlsx, mySheet, cellObject);
                MyLogFont logFont = new MyLogFont();
                logFont.SetMyLogFont(font);

                string line = string.Format(inv, "cell {0} row={1} col={2} empty={3} merged={4} width={5:0.##} height={6:0.##} font={7} {8:0.#}pt weight={9} italic={10} underline={11} strike={12} indent={13} wrap={14}",
                              cellObject.cellRef, cellObject.uRow, cellObject.uCol, cellObject.empty, cellObject.merged, cellObject.fWidth, cellObject.fHeight,
                              logFont.lfFaceName, logFont.lfUnconvertedFontSize, logFont.lfWeight, logFont.lfItalic, logFont.lfUnderline, logFont.lfStrikeOut,
                              cellFormat != null ? Module1.GetIndent(xlsx, cellFormat) : 0, cellFormat != null && Module1.GetWrapText(xlsx, cellFormat) ? 1 : 0);
                if (font.Color != null)
                    line += " color=" + FontColor(font.Color);
                // A cell with no style index also reports the default style found from its row and
                // column.
                if (cell.StyleIndex == null)
                    {
                    int nDefaultStyle = Module1.GetDefaultStyleIndex(mySheet, (int)cellObject.uRow, cellObject.uCol);
                    line += " defaultStyle=" + nDefaultStyle + " blankStyle=" + Module1.IsStyleBlank(xlsx, nDefaultStyle)
                            + " defaultIndent=" + Module1.GetIndent(xlsx, Module1.GetCellFormat(xlsx, mySheet, nDefaultStyle));
                    }
                // A value is printed only for cells not flagged empty.
                if (cellObject.empty == 0)
                    line += " " + CellValue(cell, sharedStrings);
                Results.Add(line);
                }

            foreach (CondFmt condFmt in mySheet.condFmts)
                {
                string line = "condfmt";
                // A null range list counts as empty; each range prints its sheet prefix if it has
                // one, a second reference unless it is a single cell, and (invalid) when it is not
                // valid.
                foreach (ChartsWindows.CellRange range in condFmt.m_refRanges ?? new ChartsWindows.CellRange[0])
                    if (range != null)
                        line += " " + (range.sheetName != null ? range.sheetName + "!" : "") + range.cellRange[0].cellRef + (range.isSingleCell == 0 ? ":" + range.cellRange[1].cellRef : "") + (range.validRange != 0 ? "" : "(invalid)");
                line += " top=" + condFmt.m_topPriority;
                Results.Add(line);
                foreach (CfRule rule in condFmt.m_cfRules)
                    if (rule != null)
                        Results.Add("  rule priority=" + rule.m_priority + " type=" + rule.m_type + " operator=" + rule.m_operator + " dxf=" + rule.m_dxfId
                                    + (rule.m_text != null ? " text=" + rule.m_text : "") + (rule.m_timePeriod != _CfTimePeriod.CF_TIME_PERIOD_UNDEFINED ? " period=" + rule.m_timePeriod : "")
                                    + (rule.m_formula != null ? " formula=" + rule.m_formula : "") + (rule.m_formula2 != null ? " formula2=" + rule.m_formula2 : ""));
                }

            // Twelve theme colour slots, 0 to 11, are listed on every load.
            for (int t = 0; t < 12; t++)
                Results.Add("theme color " + t + " " + Hex(Module1.GetThemeColor(xlsx, t)));

            // Range gets 0 as its second column, so it prints a single reference for each anchor
            // end.
            foreach (EmbeddedObject embObj in mySheet.embeddedObjs)
                Results.Add(string.Format(inv, "object rId={0} from={1}+{2},{3} to={4}+{5},{6}", embObj.rId, Range(embObj.colFrom, embObj.rwFrom, 0, 0), embObj.colFromOffset, embObj.rwFromOffset,
                            Range(embObj.colTo, embObj.rwTo, 0, 0), embObj.colToOffset, embObj.rwToOffset));

            ReportDrawing(mySheet);
            }

        // ---------------------------------------------------------
        // Purpose:  Pictures (effects applied to their own pixels) and shapes (line colour, guides) of the sheet's drawing
        //
        private void ReportDrawing(MyWorksheet mySheet)
            {
            DrawingsPart drawingsPart = mySheet.worksheet.WorksheetPart.DrawingsPart;
            if (drawingsPart == null || drawingsPart.WorksheetDrawing == null)
                return;

            foreach (DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture picture in drawingsPart.WorksheetDrawing.Descendants<DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture>())
                {
                // Pictures without an embedded blip are skipped because there is no image part to
                // decode.
                DocumentFormat.OpenXml.Drawing.Blip blip = picture.BlipFill != null ? picture.BlipFill.Blip : null;
                if (blip == null || blip.Embed == null)
                    continue;
                string pictureName = picture.NonVisualPictureProperties?.NonVisualDrawingProperties?.Name?.Value ?? "";
                ImagePart imagePart = (ImagePart)drawingsPart.GetPartById(blip.Embed);
                StbImageSharp.ImageResult image;
                try
                    {
                    // The part stream is copied to memory because the decoder takes a byte array;
                    // asking for RGB makes each pixel 3 bytes.
                    using (Stream stream = imagePart.GetStream())
                    using (MemoryStream bytes = new MemoryStream())
                        {
                        stream.CopyTo(bytes);
                        image = StbImageSharp.ImageResult.FromMemory(bytes.ToArray(), StbImageSharp.ColorComponents.RedGreenBlue);
                        }
                    }
                catch (Exception e)
                    {
                    // A picture that fails to decode is reported and skipped, and the remaining
                    // pictures still run.
                    Results.Add("picture " + pictureName + " " + imagePart.ContentType + " not decoded: " + e.Message);
                    continue;
                    }

                _BITMAPHANDLE bitmap = new _BITMAPHANDLE();
                bitmap.Width        = image.Width;
                bitmap.Height       = image.Height;
                bitmap.BitsPerPixel = 24;
                // Rows are padded to a multiple of 4 bytes: width 5 needs 15 bytes, and (15 + 3) &
                // ~3 gives 16.
                bitmap.BytesPerLine = (image.Width * 3 + 3) & ~3;
                bitmap.Data         = (byte*)Module1.L_LocalAlloc((ulong)bitmap.BytesPerLine, (ulong)image.Height, 0, null);
                // Decoded rows are packed RGB; the channel index is reversed (source byte 2 goes
                // to target byte 0), so the bitmap holds BGR.
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                        for (int c = 0; c < 3; c++)
                            bitmap.Data[y * bitmap.BytesPerLine + x * 3 + c] = image.Data[(y * image.Width + x) * 3 + 2 - c];

                // The effects work on the bitmap in place through its address.
                int nRet = Module1.ApplyPictureEffects(picture, &bitmap);

                string pixels = "";
                // channels is read after the effects, so an 8-bit result prints one grey value per
                // pixel; otherwise the BGR bytes are printed back in RGB order.
                int channels = bitmap.BitsPerPixel / 8;
                // At most the first 8 pixels of the first row are listed.
                for (int x = 0; x < bitmap.Width && x < 8; x++)
                    {
                    byte* p = bitmap.Data + x * channels;
                    pixels += (x > 0 ? "," : "") + (channels == 1 ? p[0].ToString(CultureInfo.InvariantCulture) : string.Format("#{0:X2}{1:X2}{2:X2}", p[2], p[1], p[0]));
                    }
                Results.Add("picture " + pictureName + " " + bitmap.Width + "x" + bitmap.Height
                            + " effects=" + string.Join(",", blip.ChildElements.Select(e => e.LocalName)) + " ret=" + nRet + " bpp=" + bitmap.BitsPerPixel + " row0=" + pixels);
                // The buffer from L_LocalAlloc is freed once the line has been built.
                Module1.L_LocalFree(bitmap.Data, 0, null);
                }

            foreach (DocumentFormat.OpenXml.Drawing.Spreadsheet.Shape shape in drawingsPart.WorksheetDrawing.Descendants<DocumentFormat.OpenXml.Drawing.Spreadsheet.Shape>())
                {
                string line = "shape " + (shape.NonVisualShapeProperties?.NonVisualDrawingProperties?.Name?.Value ?? "");
                // The line colour comes from the shape style's line reference, when the shape has
                // one.
                if (shape.ShapeStyle != null && shape.ShapeStyle.LineReference != null)
                    line += " line=" + Hex(Module1.GetLineReferenceColor(xlsx, shape.ShapeStyle.LineReference));
                // Every colour element anywhere inside the shape is listed under its element name.
                foreach (DocumentFormat.OpenXml.Drawing.ColorType color in shape.Descendants<DocumentFormat.OpenXml.Drawing.ColorType>())
                    line += " " + color.LocalName + "=" + Hex(Module1.GetColorTypeColor(xlsx, color));
                // Each guide prints its name and the value ParseFormulaValue gives for its
                // formula.
                foreach (DocumentFormat.OpenXml.Drawing.ShapeGuide guide in shape.Descendants<DocumentFormat.OpenXml.Drawing.ShapeGuide>())
                    line += " " + guide.Name + "=" + Module1.ParseFormulaValue(xlsx, null, guide.Formula);
                Results.Add(line);
                }
            }

        private string FontColor(Color color)
            {
            // Theme comes before Rgb, which comes before Indexed; with none of them set the colour
            // prints as auto.
            if (color.Theme != null)
                return "theme" + color.Theme.Value + ":" + Hex(Module1.GetThemeColor(xlsx, (int)color.Theme.Value));
            // Only the last six hex digits are kept, dropping the alpha prefix: FF1F4E79 prints as
            // #1F4E79.
            if (color.Rgb != null)
                return "#" + color.Rgb.Value.Substring(color.Rgb.Value.Length - 6);
            if (color.Indexed != null)
                return "indexed" + color.Indexed.Value;
            return "auto";
            }

        private string CellValue(Cell cell, SharedStringTablePart sharedStrings)
            {
            string text = cell.CellValue != null ? cell.CellValue.Text : cell.InlineString.InnerText;
            // Text comes from the cell value when there is one, otherwise from the inline string;
            // a shared-string cell holds a zero-based index, so text 3 prints the fourth table
            // entry.
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString && sharedStrings != null)
                return "text=" + sharedStrings.SharedStringTable.ElementAt(int.Parse(text, CultureInfo.InvariantCulture)).InnerText;
            // Any explicit type other than Number prints as text, while an untyped cell goes on to
            // the number path.
            if (cell.DataType != null && cell.DataType.Value != CellValues.Number)
                return "text=" + text;

            double value;
            // Parsing uses the exporter's culture, and text that does not parse prints as text.
            if (!Module1.TryParseDouble(text, xlsx.culture, out value))
                return "text=" + text;
            string number = "number=" + value.ToString(CultureInfo.InvariantCulture) + " nan=" + Module1.IsNaN(value) + " whole=" + Module1.IsWholeNumber(value);
            // A fraction is shown only for values that are not whole numbers.
            if (Module1.IsWholeNumber(value) == 0)
                {
                int nNumerator, nDenominator;
                Module1.GetFraction(value, &nNumerator, &nDenominator);
                number += " fraction=" + nNumerator + "/" + nDenominator;
                }
            return number;
            }

        private static string Hex(uint colorRef)
            {
            // The low byte is read as red, so 0x00332211 prints as #112233.
            return string.Format("#{0:X2}{1:X2}{2:X2}", colorRef & 0xFF, (colorRef >> 8) & 0xFF, (colorRef >> 16) & 0xFF);
            }

        private static string ColumnName(uint col)
            {
            string cellRef = null;
            ChartsWindows.CellRef.GenCellReference(col, 1, ref cellRef);
            // GenCellReference is called with row 1, and dropping the last character, that row
            // digit, leaves the column letters.
            return cellRef.Substring(0, cellRef.Length - 1);
            }

        private static string Range(uint col1, uint row1, uint col2, uint row2)
            {
            string first = null, last = null;
            ChartsWindows.CellRef.GenCellReference(col1, row1, ref first);
            // A col2 of 0 means a single cell, so no colon or second reference is added.
            if (col2 == 0)
                return first;
            ChartsWindows.CellRef.GenCellReference(col2, row2, ref last);
            return first + ":" + last;
            }
        }
    }
