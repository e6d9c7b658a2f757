/*
 * Holds the per-sheet state used while a worksheet is laid out: the Open XML Worksheet, a lookup
 * of cells by reference, sorted cell and shape lists, merged cells, fonts, page data, print
 * scaling and conditional formats. It has no behaviour beyond the constructor, which allocates the
 * collections and sets defaults. The remaining references stay null until they are assigned.
 */
using System;
using System.Collections.Generic;

using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;


namespace XlsxWindows
    {
    unsafe class MyWorksheet
        {
        public string                           sheetName;
        public Worksheet                        worksheet;      
        public XlsxSheetBounds                  sheetBounds  ;  // sheet bounds object

        public MyRectD                          rcSheetSize;    // current sheet size
        public Dictionary<string, CellObject2>  cellTable;      // hash of cell references to cell objects
        public List<CellObject2>                sortedCells;    // sorted list of cells
        public List<CellObject2>                sortedShapes;   // sorted list of shapes
        public List<MyMergedCell>               mergedCells;    // list of merged cells in sheet
        public CellFormat                       defaultCellXf;

        public int                              nFirstPage   ;  // Page number of first page in sheet
        public double                           xCellTextMin ;
        public double                           xCellTextMax ;
        public double                           dDefRowHeight;
        public double                           dDefColWidth ;
        public int                              bMemory      ;

        // default sheet colors
        public UInt32                           clBackColor;

        // default sheet fonts
        public int                          bHasNormalFont;
        public MyLogFont                    normalFont;
        public MyLogFont                    majorFont;
        public MyLogFont                    minorFont;

        public int                          bShowZeros;
        public int                          bParseExtList;

        /// <summary>
        /// Raw pointer to nPageCount page records; the two belong together, and null with a count
        /// of 0 means no pages.
        /// </summary>
        public _PAGEINFO*                   pPages   ;
        public int                          nPageCount;

        public double                       dPrintScale;
        public int                          bFitToPage;

        public XlsxGrid                     grid;
        /// <summary>
        /// condFmtCount counts the entries of condFmts, which CondFmt.CompareCondFmts can order by
        /// each entry's top rule priority.
        /// </summary>
        public int                          condFmtCount;
        public CondFmt[]                    condFmts;

        public EmbeddedObject[]             embeddedObjs;

        /// <summary>
        /// Starts with a default row height of 15.0 and a column width of 8.0, zeros shown,
        /// extension lists not parsed, and a print scale of 1.0 without fit-to-page. cellTable,
        /// grid, condFmts, embeddedObjs and pPages start as null, so code that reads them has to
        /// check for null first.
        /// </summary>
        public MyWorksheet()
            {
            sheetBounds   = new XlsxSheetBounds();

            rcSheetSize      = new MyRectD();
            sortedCells      = new List<CellObject2>();
            sortedShapes     = new List<CellObject2>();

            mergedCells      = new List<MyMergedCell>();
            dDefRowHeight    =  15.0;
            dDefColWidth     =   8.0;
            bMemory          = 1;

            normalFont       = new MyLogFont();
            majorFont        = new MyLogFont();
            minorFont        = new MyLogFont();

            bShowZeros       = 1;
            bParseExtList    = 0;

            nPageCount       = 0;
            pPages           = null;

            dPrintScale      = 1.0;
            bFitToPage       = 0;

            grid             = null;
            condFmtCount     = 0;
            condFmts         = null;

            cellTable        = null;
            embeddedObjs     = null;
            }
        }
    }
