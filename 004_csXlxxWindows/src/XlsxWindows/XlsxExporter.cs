/*
 * Gathers the state shared across the export of one workbook. This covers the open
 * SpreadsheetDocument and its source stream, the options, parsed sheets, native dispatch and
 * drawing pointers, the accumulated scale, rotation and offset, page bounds and rendering flags.
 * The constructor allocates only the parent origin and center points, the options, the sheet-name
 * map and the culture. Every pointer it sets explicitly starts as null, and all other fields keep
 * their default values until they are set.
 */
using System.Collections.Generic;
using System.IO;
using System.Globalization;

using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Drawing.Charts ;


namespace XlsxWindows
    {
    unsafe class XlsxExporter
        {
        public SpreadsheetDocument              XlsxDoc       ;
        public Stream                           sourceStream  ;
        public XlsxOptions                      Options       ;

        public MyWorksheet[]                    mySheets      ;
        public _INFODISPATCH*                   pInfoDispatch ;
        public _LOADDISPATCH*                   pLoadDispatch ;
        public int                              bFromInfo     ;
        public int                              totalPageCount;
        public double                           dScaleFactorX ;
        public double                           dScaleFactorY ;
        public double                           dAccumRotation;
        public double                           dAccumOffsetX ;
        public double                           dAccumOffsetY;

        /// <summary>
        /// The fields are readonly, so each always refers to the same MyPoint instance; the x and y
        /// of that instance can still change in place, for example through op_Assign.
        /// </summary>
        public readonly MyPoint                 ParentOrigin;
        public readonly MyPoint                 ParentCenter;
        public tagLOGBRUSH*                     pParentBrush  ;
        public ltdrw.Engine*                    utilEngine    ;
        public int                              showHiddenSheets;
        public int                              bClipCells;
        public int                              bPageOrderDownThenOver;
        public int                              bUseSheetWidth;
        public int                              bEnableMargins;
        // Render Empty space
        public int                              bRenderEmptySpace;
        // Render hidden cells
        public int                              bRenderHiddenCells;
        public int                              bShowGridLines;
        public uint                             gridColor;

        public int                              nCurrWorksheet;
        public int                              nCurrPageInSheet;
        public int                              bDrawNoneSavedCells;

        public CultureInfo                      culture;

        public Dictionary<string,string>        sheetNames;

        public _CLIPRECTD*                      pMarginsRect;
        public int                              marginsClipRgn;

        public FormulaEvaluator                 formulaEvaluator;
        public int                              xPageLeft;
        public int                              yPageTop;
        public int                              xPageRight;
        public int                              yPageBottom;
        public _DISPATCHEXTRA*                  pDispatchExtra;

        /// <summary>
        /// Native array of differential formats with dxfCount entries; it is null with a count of 0
        /// until set.
        /// </summary>
        public DifferentialStyle*               pDxfs;
        public int                              dxfCount;

        public XlsxExporter()
            {
            ParentOrigin  = new MyPoint();
            ParentCenter  = new MyPoint();
            Options       = new XlsxOptions();

            bDrawNoneSavedCells = 0;
            pParentBrush        = null;
            sheetNames          = new Dictionary<string,string>();
            // A fixed en-US culture, independent of the thread's current culture, so anything
            // formatted through it gives the same text on every machine.
            culture             = new CultureInfo("en-US");

            pMarginsRect        = null;
            pDxfs               = null;
            dxfCount            = 0;
            }
        }
    }
