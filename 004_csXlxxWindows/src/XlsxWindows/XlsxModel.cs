/*
 * Describes a spreadsheet sheet for rendering. The caller fills an XlsxGridInfo with resolutions,
 * default sizes, sheet bounds, the OpenXML Columns element, the first Row and, optionally, a
 * normal font from MyLogFont.SetMyLogFont. XlsxGrid copies that info and measures a digit with the
 * engine to get the character width. It then builds 1-based lists of column widths and row heights
 * in pixels, each with a running offset. Queries accept 1-based indices and fall back to default
 * sizes past the sheet bounds. SetScaleFactor followed by ScaleGrid multiplies every size and
 * offset, UnscaleGrid reverses that, and UpdateRows shifts the offsets of later rows.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;


namespace XlsxWindows
{
    /// <summary>
    /// Page size, page number, resolutions, flags, size mode and margins for one rasterization
    /// request.
    /// </summary>
    class XlsxOptions
    {
        public double dPageWidth;
        public double dPageHeight;
        public uint uPageNumber;
        public uint uXResolution;
        public uint uYResolution;
        public uint uFlags;
        public RASTERIZEDOC_SIZEMODE uSizeMode;
        public double dTopMargin;
        public double dBottomMargin;
        public double dLeftMargin;
        public double dRightMargin;
    }

    /// <summary>
    /// RowLast and ColLast are used as 1-based last indices, so with a first index of 1 they are
    /// also the row and column counts.
    /// </summary>
    class MyCellBounds
    {
        public uint RowFirst, RowLast, ColFirst, ColLast;

        /// <summary>
        /// Copies into this existing object instead of replacing the reference, which is what
        /// readonly fields such as XlsxGridInfo.sheetBounds need. Self-assignment is skipped by
        /// reference identity, and returning this allows chaining.
        /// </summary>
        public MyCellBounds op_Assign(MyCellBounds rhs)
        {
            if (this != rhs)
            {
                this.RowFirst = rhs.RowFirst;
                this.RowLast = rhs.RowLast;
                this.ColFirst = rhs.ColFirst;
                this.ColLast = rhs.ColLast;
            }
            return this;
        }
    }

    class XlsxSheetBounds
    {
        /// <summary>
        /// The constructor creates both bounds objects, so neither is null.
        /// </summary>
        public MyCellBounds CellsBounds;
        public MyCellBounds TotalSheetBounds;
        public XlsxSheetBounds()
        {
            CellsBounds = new MyCellBounds();
            TotalSheetBounds = new MyCellBounds();
        }

    }

    class MyMergedCell
    {
        /// <summary>
        /// The constructor does not create MergeCellsRef, so it stays null until assigned; the
        /// style indexes start at -1, meaning no style.
        /// </summary>
        public MyCellBounds MergeCellsRef;
        public byte bAllEmpty;
        public int nRightStyleIndex;
        public int nBottomStyleIndex;
        public MyMergedCell()
        {
            bAllEmpty = 1;
            nRightStyleIndex = -1;
            nBottomStyleIndex = -1;
        }
    }

    class MyCellText
    {
        /// <summary>
        /// Both lists start empty, never null.
        /// </summary>
        public List<string> Strings;
        public List<Font> Fonts;
        public MyCellText()
        {
            Strings = new List<string>();
            Fonts = new List<Font>();
        }

    }

    /// <summary>
    /// Mirrors the fields of a GDI LOGFONT but has no height; the size stays in points and XlsxGrid
    /// converts it to pixels with the vertical resolution.
    /// </summary>
    class MyLogFont
    {
        public Double lfUnconvertedFontSize; // In Points
        public int lfWidth, lfEscapement, lfOrientation, lfWeight;
        public byte lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
        public String lfFaceName;

        /// <summary>
        /// Copies every field; lfFaceName shares the same immutable string, and the ref argument is
        /// never reassigned.
        /// </summary>
        public void MemberwiseCopy(ref MyLogFont right)
        {
            this.lfWidth = right.lfWidth;
            this.lfEscapement = right.lfEscapement;
            this.lfOrientation = right.lfOrientation;
            this.lfWeight = right.lfWeight;
            this.lfItalic = right.lfItalic;
            this.lfUnderline = right.lfUnderline;
            this.lfStrikeOut = right.lfStrikeOut;
            this.lfCharSet = right.lfCharSet;
            this.lfOutPrecision = right.lfOutPrecision;
            this.lfClipPrecision = right.lfClipPrecision;
            this.lfQuality = right.lfQuality;
            this.lfPitchAndFamily = right.lfPitchAndFamily;
            this.lfUnconvertedFontSize = right.lfUnconvertedFontSize;
            this.lfFaceName = right.lfFaceName;
        }
        public MyLogFont op_Assign(MyLogFont rhs)
        {
            if (this != rhs)
            {
                MyLogFont copy = rhs;
                this.MemberwiseCopy(ref copy);
            }
            return this;
        }
        /// <summary>
        /// Unset attributes get defaults of 11 pt, weight 400, charset 1, family 0 and Calibri.
        /// Bold, italic and strike count as on when the element is present with no val, so
        /// &lt;b/&gt; gives 700 while &lt;b val="0"/&gt; gives 400. lfEscapement, lfOrientation and
        /// the precision and quality fields are never set here and keep their previous values.
        /// </summary>
        public void SetMyLogFont(Font TempFont)
        {
            if ((TempFont.FontSize != null) && (TempFont.FontSize.Val != null) && (TempFont.FontSize.Val.HasValue))
                lfUnconvertedFontSize = TempFont.FontSize.Val;
            else
                lfUnconvertedFontSize = 11;
            lfWidth = 0;
            if ((TempFont.Bold != null) && ((TempFont.Bold.Val == null) || (TempFont.Bold.Val == true)))
                lfWeight = 700;
            else
                lfWeight = 400;
            if ((TempFont.FontCharSet != null) && (TempFont.FontCharSet.Val != null) && (TempFont.FontCharSet.Val.HasValue))
                lfCharSet = (byte)(int)TempFont.FontCharSet.Val;
            else
                lfCharSet = 1;
            if ((TempFont.Italic != null) && ((TempFont.Italic.Val == null) || (TempFont.Italic.Val == true)))
                lfItalic = 1;
            else
                lfItalic = 0;
            if ((TempFont.Strike != null) && ((TempFont.Strike.Val == null) || (TempFont.Strike.Val == true)))
                lfStrikeOut = 1;
            else
                lfStrikeOut = 0;
            // Any underline value other than None, or an underline element with no val, sets
            // lfUnderline to 1.
            if ((TempFont.Underline != null) && ((TempFont.Underline.Val == null) || (TempFont.Underline.Val != UnderlineValues.None)))
                lfUnderline = 1;
            else
                lfUnderline = 0;
            if ((TempFont.FontFamilyNumbering != null) && (TempFont.FontFamilyNumbering.Val != null) && (TempFont.FontFamilyNumbering.Val.HasValue))
                lfPitchAndFamily = (byte)(int)TempFont.FontFamilyNumbering.Val;
            else
                lfPitchAndFamily = 0;
            if ((TempFont.FontName != null) && (TempFont.FontName.Val != null) && (TempFont.FontName.Val.HasValue))
                lfFaceName = (String)TempFont.FontName.Val;
            else
                lfFaceName = "Calibri";
        }
    }

    /// <summary>
    /// The input to XlsxGrid; it holds native pointers, so the class is unsafe.
    /// </summary>
    unsafe class XlsxGridInfo
    {
        public ltdrw.Engine* utilEngine;
        public unsafe _DISPATCHEXTRA* pDispatchExtra;
        /// <summary>
        /// sheetBounds and normalFont are readonly, so copies overwrite their contents and never
        /// swap the objects.
        /// </summary>
        public readonly MyCellBounds sheetBounds = new MyCellBounds();
        public uint uXResolution, uYResolution;
        public double defColWidth;
        public double dDefRowHeight;
        public readonly MyLogFont normalFont = new MyLogFont();
        /// <summary>
        /// These int flags act as booleans: nonzero means true.
        /// </summary>
        public int bNormalFontExists, bRenderEmptySpace, bRenderHiddenCells;
        public DocumentFormat.OpenXml.Spreadsheet.Columns cols;
        public DocumentFormat.OpenXml.Spreadsheet.Row firstRow;
        /// <summary>
        /// Shares cols, firstRow and both pointers with the source, so a grid built from the copy
        /// still reads the same OpenXML elements and native objects.
        /// </summary>
        public XlsxGridInfo(ref XlsxGridInfo info)
        {
            this.MemberwiseCopy(ref info);
        }

        public XlsxGridInfo()
        {
        }

        //Member-wise copy
        public void MemberwiseCopy(ref XlsxGridInfo right)
        {
            utilEngine = right.utilEngine;
            sheetBounds.op_Assign(right.sheetBounds);
            uXResolution = right.uXResolution;
            uYResolution = right.uYResolution;
            defColWidth = right.defColWidth;
            dDefRowHeight = right.dDefRowHeight;
            bNormalFontExists = right.bNormalFontExists;
            bRenderEmptySpace = right.bRenderEmptySpace;
            bRenderHiddenCells = right.bRenderHiddenCells;
            cols = right.cols;
            firstRow = right.firstRow;
            pDispatchExtra = right.pDispatchExtra;
            if (bNormalFontExists != 0)
            {
                MyLogFont rhs = right.normalFont;
                MyLogFont lhs = this.normalFont;

                if (lhs != rhs)
                {
                    MyLogFont copy = rhs;
                    lhs.MemberwiseCopy(ref copy);
                }
            }
            GC.KeepAlive(this);
        }

        public XlsxGridInfo op_Assign(XlsxGridInfo rhs)
        {
            if (this != rhs)
            {
                XlsxGridInfo copy = rhs;
                this.MemberwiseCopy(ref copy);
            }
            return this;
        }
    }

    unsafe class XlsxGrid
    {
        private XlsxGridInfo m_info;
        private List<GridData> m_cols, m_rows;
        /// <summary>
        /// Int flags, nonzero meaning true; m_bScaled records whether m_dScale is currently applied
        /// to the lists.
        /// </summary>
        private int m_bRenderEmptySpace, m_bMarginsAdded, m_bInitialized, m_bScaled, m_bRenderHiddenCells;
        private double m_dCharWidth, m_dDefaultColWidth, m_dDefaultRowHeight, m_dTotalGridWidth, m_dTotalGridHeight;
        private double m_dEmptySpaceWidth, m_dEmptySpaceHeight;
        private double m_dScale, m_currDpi;
        private int m_nColStartIndex, m_nRowStartIndex, m_nTotalRowCount, m_nTotalColCount;

        // Private default constructor for this class
        private XlsxGrid()
        {
        }

        // Builds the grid of a sheet: the default column width from the width of a digit of the normal
        // font measured by the engine, the columns from info.cols, the rows from info.firstRow on
        public XlsxGrid(XlsxGridInfo info)
        {
            // Copies the info, so later changes to the caller's bounds or resolutions don't reach
            // the grid.
            m_info = new XlsxGridInfo(ref info);
            m_bRenderEmptySpace = info.bRenderEmptySpace;
            m_bRenderHiddenCells = info.bRenderHiddenCells;
            m_currDpi = info.uXResolution;
            m_dScale = 1.0;

            // Keeps the static 6-pixel width whenever the engine is missing or the measurement
            // fails.
            m_dCharWidth = m_nDefaultCharWidth;
            _DOC_LOGFONT font = new _DOC_LOGFONT();
            double dFontSize = (info.bNormalFontExists != 0) ? info.normalFont.lfUnconvertedFontSize : 11;
            // Converts points to pixels with rounding; the negative sign follows the LOGFONT
            // convention for character height. For example, 11 pt at 96 dpi gives 14.67, plus 0.5
            // is 15.17, truncated to 15, so lfHeight is -15.
            font.lfHeight = -(int)(dFontSize * info.uYResolution / 72 + 0.5);
            font.lfWeight = (info.bNormalFontExists != 0) ? info.normalFont.lfWeight : 400;
            string faceName = (info.bNormalFontExists != 0 && info.normalFont.lfFaceName != null) ? info.normalFont.lfFaceName : "Calibri";
            Module1.CopyToNativeString(font.lfFaceName, 32, faceName);
            L_POINTD size = new L_POINTD();
            // A null-terminated "0" on the stack; a length of 1 is passed, so only the digit is
            // measured.
            char* digit = stackalloc char[2];
            digit[0] = '0';
            digit[1] = '\0';
            if (info.utilEngine != null && Module1.GetDrawTextExtent(info.utilEngine, digit, 1, &font, &size) > 0 && size.x > 0)
                m_dCharWidth = size.x;

            // Column widths are counted in digit widths; 8.43 characters at 7 pixels each gives
            // 59.01 pixels.
            m_dDefaultColWidth = info.defColWidth * m_dCharWidth;
            CalculateDefaultRowHeight();

            m_nTotalColCount = (int)info.sheetBounds.ColLast;
            m_cols = new List<GridData>(m_nTotalColCount);
            // For each column the scan restarts at the first Column element and takes the first
            // one whose Min..Max range contains c, so overlapping ranges resolve to the earlier
            // element.
            for (uint c = 1; c <= info.sheetBounds.ColLast; c++)
            {
                GridData data = new GridData();
                data.dDimension = m_dDefaultColWidth;
                data.styleIndex = -1;
                Column col = (info.cols != null) ? info.cols.GetFirstChild<Column>() : null;
                while (col != null && (c < col.Min || c > col.Max))
                    col = col.NextSibling<Column>();
                if (col != null)
                {
                    if (col.Width != null)
                        data.dDimension = col.Width * m_dCharWidth;
                    if (col.Hidden != null && col.Hidden)
                        data.bHidden = 1;
                    if (col.Style != null)
                        data.styleIndex = (int)(uint)col.Style;
                }
                // A hidden column collapses to zero width unless hidden cells are rendered, but
                // bHidden stays set so IsColumnHidden still reports it.
                if (data.bHidden != 0 && m_bRenderHiddenCells == 0)
                    data.dDimension = 0;
                // Each offset is the sum of the earlier widths: widths 64, 0 and 64 give offsets
                // 0, 64 and 64 and a total of 128.
                data.dOffset = m_dTotalGridWidth;
                m_dTotalGridWidth += data.dDimension;
                m_cols.Add(data);
            }

            m_nTotalRowCount = (int)info.sheetBounds.RowLast;
            m_rows = new List<GridData>(m_nTotalRowCount);
            // The row cursor only moves forward, so it relies on rows being in ascending RowIndex
            // order. Once a row without RowIndex is reached, it stops advancing and every later
            // index gets the defaults.
            Row row = info.firstRow;
            for (uint r = 1; r <= info.sheetBounds.RowLast; r++)
            {
                GridData data = new GridData();
                data.dDimension = m_dDefaultRowHeight;
                // Every row, including rows absent from the XML, starts out as adjustable; only
                // customHeight clears the flag.
                data.bAdjustHeight = 1;
                data.styleIndex = -1;
                while (row != null && row.RowIndex != null && row.RowIndex < r)
                    row = row.NextSibling<Row>();
                if (row != null && row.RowIndex != null && row.RowIndex == r)
                {
                    if (row.Height != null)
                        data.dDimension = row.Height * info.uYResolution / 72;
                    if (row.CustomHeight != null && row.CustomHeight)
                        data.bAdjustHeight = 0;
                    if (row.Hidden != null && row.Hidden)
                        data.bHidden = 1;
                    if (row.StyleIndex != null)
                        data.styleIndex = (int)(uint)row.StyleIndex;
                    if (row.CustomFormat != null && row.CustomFormat)
                        data.bUseFormat = 1;
                }
                if (data.bHidden != 0 && m_bRenderHiddenCells == 0)
                    data.dDimension = 0;
                data.dOffset = m_dTotalGridHeight;
                m_dTotalGridHeight += data.dDimension;
                m_rows.Add(data);
            }

            m_bInitialized = 1;
        }

        /// <summary>
        /// Converts the default row height from points to pixels, so 15 pt at 120 dpi gives 25. It
        /// always returns 1, and the constructor ignores the result.
        /// </summary>
        private int CalculateDefaultRowHeight()
        {
            XlsxGridInfo info = m_info;
            m_dDefaultRowHeight = ((double)info.uYResolution * info.dDefRowHeight / 72);
            return 1;
        }

        /// <summary>
        /// Index 0 and indices past ColLast count as hidden.
        /// </summary>
        public int IsColumnHidden(uint nColIndex)
        {
            if (nColIndex > 0 && nColIndex <= m_info.sheetBounds.ColLast)
            {
                int _retValue = m_cols[(int)nColIndex - 1].bHidden;
                GC.KeepAlive(this);
                return _retValue;
            }
            else
            {
                GC.KeepAlive(this);
                return 1; // It is hidden if it does not exist in the sheet
            }
        }

        /// <summary>
        /// The fallback digit width in pixels, used when the engine cannot measure one.
        /// </summary>
        static private int m_nDefaultCharWidth = 6;

        /// <summary>
        /// Reads the worksheet XML directly instead of the grid's lists, and returns 1 only when a
        /// Column element whose range covers the index has Hidden set to true.
        /// </summary>
        static public int IsColumnHidden(MyWorksheet mySheet, uint uColIndex)
        {
            DocumentFormat.OpenXml.Spreadsheet.Column col, TheCol;
            DocumentFormat.OpenXml.Spreadsheet.Columns cols = mySheet.worksheet.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Columns>();
            TheCol = null;
            if (cols != null)
                TheCol = cols.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Column>();
            if (TheCol != null)
            {
                col = TheCol;
                while ((uColIndex < col.Min) || (uColIndex > col.Max) || (col.Hidden == null) || (col.Hidden != true))
                {
                    col = (DocumentFormat.OpenXml.Spreadsheet.Column)col.NextSibling();
                    if (col == null) return 0;
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// row - 1 is unsigned, so row 0 wraps to uint.MaxValue and fails the same single
        /// comparison that rejects rows past RowLast.
        /// </summary>
        public int AdjustRowHeight(uint row)
        {
            if ((row - 1) >= m_info.sheetBounds.RowLast)
            {
                GC.KeepAlive(this);
                return 0; // Arbitrary: if not ours to work on, then adjustment is unnecessary
            }
            int _retValue = m_rows[(int)row - 1].bAdjustHeight; 
            GC.KeepAlive(this);
            return _retValue;
        }

        /// <summary>
        /// Returns -1 for rows outside the sheet and for rows without a style attribute.
        /// </summary>
        public int GetRowStyleIndex(uint row)
        {
            if ((row - 1) >= m_info.sheetBounds.RowLast)
            {
                GC.KeepAlive(this);
                return -1;
            }
            int _retValue = m_rows[(int)row - 1].styleIndex;
            GC.KeepAlive(this);
            return _retValue;
        }


        public int UseRowFormat(uint row)
        {
            if ((row - 1) >= m_info.sheetBounds.RowLast)
            {
                GC.KeepAlive(this);
                return 0; // Arbitrary: if not ours to work on, then formatting is unnecessary
            }
            int _retValue = m_rows[(int)row - 1].bUseFormat;
            GC.KeepAlive(this);
            return _retValue;
        }

        /// <summary>
        /// Columns past ColLast get the default width, which matches how GetXOffset extrapolates.
        /// </summary>
        public double GetColWidth(uint nColIndex)
        {
            if (nColIndex < 1) return 0;
            if (nColIndex <= m_info.sheetBounds.ColLast)
            {
                double _retValue = m_cols[(int)nColIndex - 1].dDimension;
                GC.KeepAlive(this);
                return _retValue;
            }

            GC.KeepAlive(this);
            return m_dDefaultColWidth;
        }

        /// <summary>
        /// The range includes both end rows. With heights 20, 20 and 30 (offsets 0, 20 and 40),
        /// rows 1 to 3 give 40 - 0 + 30 = 70. A range ending past RowLast returns 0 instead of
        /// extrapolating.
        /// </summary>
        public double GetHeightFromTo(uint nStartRowIndex, uint nEndRowIndex)
        {
            if ((nStartRowIndex <= nEndRowIndex) && (nEndRowIndex <= m_info.sheetBounds.RowLast))
            {
                if (nStartRowIndex == nEndRowIndex)
                {
                    double _retValue = m_rows[(int)nStartRowIndex - 1].dDimension;
                    GC.KeepAlive(this);
                    return _retValue;
                }
                else
                {
                    // nEndRowIndex - 1 is the 0-based list index of the end row itself.
                    uint prevIndex = nEndRowIndex - 1;
                    double retValue = m_rows[(int)prevIndex].dOffset - m_rows[(int)nStartRowIndex - 1].dOffset + 
                                   m_rows[(int)prevIndex].dDimension;
                    GC.KeepAlive(this);
                    return retValue;
                }
            }
            return 0;
        }

        public double GetRowHeight(uint nRowIndex)
        {
            if (nRowIndex < 1) return 0;
            if (nRowIndex <= m_info.sheetBounds.RowLast)
            {
                double _retValue = m_rows[(int)nRowIndex - 1].dDimension;
                GC.KeepAlive(this);
                return _retValue;
            }

            GC.KeepAlive(this);
            return m_dDefaultRowHeight;
        }

        public void GetSheetDimensions(ref double dSheetHeight, ref double dSheetWidth)
        {
            dSheetHeight = m_dTotalGridHeight;
            dSheetWidth = m_dTotalGridWidth;
        }

        /// <summary>
        /// When the range runs past ColLast, the result is the total width minus the start offset,
        /// and the default-width columns beyond the sheet are not added. With three 64-pixel
        /// columns, columns 2 to 10 give 192 - 64 = 128. Any width added by UpdateSheetDimensions
        /// is included.
        /// </summary>
        public double GetWidthFromTo(uint nStartColIndex, uint nEndColIndex)
        {
            if (nStartColIndex <= nEndColIndex)
            {
                uint sheetLastCol = m_info.sheetBounds.ColLast;
                if (nStartColIndex <= sheetLastCol)
                {
                    if (nStartColIndex == nEndColIndex)
                    {
                        double _retValue = m_cols[(int)nStartColIndex - 1].dDimension;
                        GC.KeepAlive(this);
                        return _retValue;
                    }
                    else if (nEndColIndex > sheetLastCol)
                    {
                        double retValue = m_dTotalGridWidth - m_cols[(int)nStartColIndex - 1].dOffset;
                        GC.KeepAlive(this);
                        return retValue;
                    }
                    else
                    {
                        uint prevIndex = nEndColIndex - 1;
                        double retValue = m_cols[(int)prevIndex].dOffset - m_cols[(int)nStartColIndex - 1].dOffset +
                                           m_cols[(int)prevIndex].dDimension;
                        GC.KeepAlive(this);
                        return retValue;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Past the sheet, default widths are added after the total: ColLast 3, a total of 192,
        /// default 64 and column 5 give 192 + (5 - 3 - 1) * 64 = 256. The unsigned subtraction
        /// cannot wrap here because nColIndex exceeds ColLast.
        /// </summary>
        public double GetXOffset(uint nColIndex)
        {
            if (nColIndex < 1) return 0;
            if (nColIndex <= m_info.sheetBounds.ColLast)
            {
                double _retValue = m_cols[(int)nColIndex - 1].dOffset;
                GC.KeepAlive(this);
                return _retValue;
            }
            GC.KeepAlive(this);
            return m_dTotalGridWidth + ((nColIndex - m_info.sheetBounds.ColLast - 1) * m_dDefaultColWidth);
        }

        /// <summary>
        /// Rows past RowLast are extrapolated with the default row height, in the same way as
        /// GetXOffset.
        /// </summary>
        public double GetYOffset(uint nRowIndex)
        {
            if (nRowIndex < 1) return 0;
            if (nRowIndex <= m_info.sheetBounds.RowLast)
            {
                double _retValue = m_rows[(int)nRowIndex - 1].dOffset;
                GC.KeepAlive(this);
                return _retValue;
            }
            GC.KeepAlive(this);
            return m_dTotalGridHeight + ((nRowIndex - m_info.sheetBounds.RowLast - 1) * m_dDefaultRowHeight);
        }

        /// <summary>
        /// Both pointers must point to writable doubles.
        /// </summary>
        public void GetXYOffsets(uint nRowIndex, uint nColIndex, double* dXOffset, double* dYOffset)
        {
            *dXOffset = GetXOffset(nColIndex);
            *dYOffset = GetYOffset(nRowIndex);
        }

        public int IsInitialized()
        {
            return m_bInitialized;
        }

        public int IsRowHidden(uint nRowIndex)
        {
            if (nRowIndex > 0 && nRowIndex <= m_info.sheetBounds.RowLast)
            {
                int _retValue = m_rows[(int)nRowIndex - 1].bHidden;
                GC.KeepAlive(this);
                return _retValue;
            }
            else
            {
                GC.KeepAlive(this);
                return 1; // It is hidden if it does not exist in the sheet
            }
        }

        /// <summary>
        /// Applies m_dScale at most once, because m_bScaled blocks repeated multiplication. A
        /// factor within 1e-5 of 1 leaves the grid untouched and unflagged. The default column
        /// width and row height are not scaled.
        /// </summary>
        public void ScaleGrid()
        {
            if (m_bScaled == 0)
            {
                if ((m_dScale != 1.0) && (Math.Abs(m_dScale-1.0) >= 0.00001))
                {

                    int i;
                    for (i = 0; i < m_nTotalColCount; i++)
                    {
                        m_cols[i].dDimension = m_dScale * m_cols[i].dDimension;
                        m_cols[i].dOffset = m_dScale * m_cols[i].dOffset;

                    }

                    for (i = 0; i < m_nTotalRowCount; i++)
                    {
                        m_rows[i].dDimension = m_dScale * m_rows[i].dDimension;
                        m_rows[i].dOffset = m_dScale * m_rows[i].dOffset;
                    }

                    m_dTotalGridHeight *= m_dScale;
                    m_dTotalGridWidth *= m_dScale;

                    m_bScaled = 1;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Unscales with the old factor first so the division uses the factor actually applied; the
        /// new factor takes effect only at the next ScaleGrid.
        /// </summary>
        public void SetScaleFactor(double dScale)
        {
            UnscaleGrid();
            m_dScale = dScale;
        }

        /// <summary>
        /// Dividing by m_dScale restores the sizes only while it is still the factor that was
        /// applied, which SetScaleFactor ensures by calling this before changing it.
        /// </summary>
        public void UnscaleGrid()
        {
            if (m_bScaled != 0)
            {
                int i;
                for (i = 0; i < m_nTotalColCount; i++)
                {
                    m_cols[i].dDimension = m_cols[i].dDimension / m_dScale;
                    m_cols[i].dOffset = m_cols[i].dOffset / m_dScale;

                }

                for (i = 0; i < m_nTotalRowCount; i++)
                {
                    m_rows[i].dDimension = m_rows[i].dDimension / m_dScale;
                    m_rows[i].dOffset = m_rows[i].dOffset / m_dScale;

                }

                m_dTotalGridHeight /= m_dScale;
                m_dTotalGridWidth /= m_dScale;

                m_bScaled = 0;
            }
        }

        /// <summary>
        /// With heights 20, 20 and 20 (offsets 0, 20 and 40), UpdateRows(2, 35) gives a difference
        /// of 15. Row 2 becomes 35, row 3's offset becomes 55, and the total grows by 15. rowIndex
        /// 0 wraps to uint.MaxValue and is ignored.
        /// </summary>
        public void UpdateRows(uint rowIndex, double newHeight)
        {
            uint currIndex;
            uint indexStart = rowIndex - 1;
            if (indexStart < m_info.sheetBounds.RowLast)
            {
                double diff;
                currIndex = indexStart;
                diff = newHeight - m_rows[(int)currIndex].dDimension;
                m_rows[(int)currIndex].dDimension = newHeight;
                for (currIndex = indexStart + 1; currIndex < m_info.sheetBounds.RowLast; currIndex++)
                {
                    m_rows[(int)currIndex].dOffset += diff;
                }

                m_dTotalGridHeight += diff;
            }
        }

        /// <summary>
        /// Only grows the totals, never shrinks them.
        /// </summary>
        public void UpdateSheetDimensions(double dRight, double dBottom)
        {
            if (m_dTotalGridWidth < dRight)
                m_dTotalGridWidth = dRight;
            if (m_dTotalGridHeight < dBottom)
                m_dTotalGridHeight = dBottom;
        }

        public int GetColCount()
        {
            return m_nTotalColCount;
        }

        public int GetRowCount()
        {
            return m_nTotalRowCount;
        }

        public double GetDefaultRowHeight()
        {
            return m_dDefaultRowHeight;
        }

        public double GetDefaultColWidth()
        {
            return m_dDefaultColWidth;
        }

        public double GetGridWidth()
        {
            return m_dTotalGridWidth;
        }

        /// <summary>
        /// A class rather than a struct, so m_cols[i].dDimension = ... changes the stored element
        /// in place. styleIndex starts at 0 here, but the XlsxGrid constructor sets it to -1.
        /// </summary>
        private class GridData
        {
            public GridData()
            {
                dOffset = 0.0;
                dDimension = 0.0;
                bUseFormat = 0;
                bAdjustHeight = 0;
                bHidden = 0;
                styleIndex = 0; 
            }
            public double dOffset, dDimension;
            public int bHidden, bAdjustHeight, bUseFormat, styleIndex;
        }
    }
    
    class MyRectD
    {
        /// <summary>
        /// A rectangle given by its origin, width and height.
        /// </summary>
        public double x, y, width, height;
    }
}
