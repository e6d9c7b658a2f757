/*
 * Holds the data shapes shared by the spreadsheet filter and its charts: a per-cell record the
 * filter fills while building a sheet; enums for value kinds, result codes, embedded object kinds
 * and conditional-format rules; and structs with sequential layout for exchange with native code.
 * The chart structs hold raw pointers, so they can only be used in unsafe code. Where a
 * StructLayout gives a Size, it fixes how many bytes the struct occupies, padding past its
 * declared fields if needed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using DocumentFormat.OpenXml;

namespace XlsxWindows
    {
    // The cells of a sheet: the newer form of the global MyXlsxObject (XlsxModel.cs)
    class CellObject2
        {
        /// <summary>
        /// Cells that BuildSheet creates from sheet data are tagged XLSXSHAPETYPE_CELLS.
        /// </summary>
        public XLSXSHAPETYPE        ShapeType;
        public OpenXmlElement       Element;
        public float                fWidth;
        public float                fHeight;
        public UInt32               uRow;
        public ushort               uCol;
        public MyMergedCell         MyMergeCell;
        /// <summary>
        /// merged is an int flag: the filter compares it with 0, so any non-zero value counts as
        /// merged.
        /// </summary>
        public int                  merged;
        public int                  mergeIndex;
        public int                  dxfIndex;
        /// <summary>
        /// empty is also an int flag tested against 0; the filter prints a cell's value only when
        /// this is 0.
        /// </summary>
        public int                  empty;
        public string               cellRef;

        public CellObject2()
            {
            // mergeIndex and dxfIndex start at -1, which no array index can equal, so a cell never
            // linked to a merge or differential format reads as having none.
            mergeIndex = -1;
            dxfIndex   = -1;
            }
        }

    enum XLSXSHAPETYPE { XLSXSHAPETYPE_CELLS, XLSXSHAPETYPE_SHAPES }

    enum ValueType { VT_Invalid, DOUBLE, BOOLEAN, EMPTY, STRING, ERROR }

    /// <summary>
    /// Failure codes are negative and success is 1, so callers can test the sign; errINVALIDARG is
    /// -13, not the next value after -2.
    /// </summary>
    enum err { errOUTOFMEMORY = -1, errCIRCULARDEPENDENCE = -2, errINVALIDARG = -13, errOK = 1 }

    enum _AltContentType { ALTERNATE_CONTENT_TYPE_OLE, ALTERNATE_CONTENT_TYPE_OCX }

    enum _CfRuleType
        {
        CF_RULE_TYPE_UNDEFINED, CF_RULE_TYPE_ABOVE_AVERAGE, CF_RULE_TYPE_BEGINS_WITH, CF_RULE_TYPE_CELL_IS, CF_RULE_TYPE_COLOR_SCALE,
        CF_RULE_TYPE_CONTAINS_BLANKS, CF_RULE_TYPE_CONTAINS_ERRORS, CF_RULE_TYPE_CONTAINS_TEXT, CF_RULE_TYPE_DATA_BAR,
        CF_RULE_TYPE_DUPLICATE_VALUES, CF_RULE_TYPE_ENDS_WITH, CF_RULE_TYPE_EXPRESSION, CF_RULE_TYPE_ICON_SET,
        CF_RULE_TYPE_NOT_CONTAINS_BLANKS, CF_RULE_TYPE_NOT_CONTAINS_ERRORS, CF_RULE_TYPE_NOT_CONTAINS_TEXT, CF_RULE_TYPE_TIME_PERIOD,
        CF_RULE_TYPE_TOP_10, CF_RULE_TYPE_UNIQUE_VALUES
        }

    enum _CfOperator
        {
        CF_OPERATOR_UNDEFINED, CF_OPERATOR_BEGINS_WITH, CF_OPERATOR_BETWEEN, CF_OPERATOR_CONTAINS_TEXT, CF_OPERATOR_ENDS_WITH,
        CF_OPERATOR_EQUAL, CF_OPERATOR_GREATER_THAN, CF_OPERATOR_GREATER_THAN_OR_EQUAL, CF_OPERATOR_LESS_THAN,
        CF_OPERATOR_LESS_THAN_OR_EQUAL, CF_OPERATOR_NOT_BETWEEN, CF_OPERATOR_NOT_CONTAINS, CF_OPERATOR_NOT_EQUAL
        }

    enum _CfTimePeriod
        {
        CF_TIME_PERIOD_UNDEFINED, CF_TIME_PERIOD_LAST_7_DAYS, CF_TIME_PERIOD_LAST_MONTH, CF_TIME_PERIOD_LAST_WEEK,
        CF_TIME_PERIOD_NEXT_MONTH, CF_TIME_PERIOD_NEXT_WEEK, CF_TIME_PERIOD_THIS_MONTH, CF_TIME_PERIOD_THIS_WEEK,
        CF_TIME_PERIOD_TODAY, CF_TIME_PERIOD_TOMORROW, CF_TIME_PERIOD_YESTERDAY
        }

    /// <summary>
    /// Each of these four structs is an opaque block of exactly eight bytes holding one private
    /// long, so it can be passed where native code expects an eight-byte item without exposing any
    /// fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=8, CharSet=CharSet.Unicode)][NativeCppClass]
    unsafe struct MYDATA { long data; }
    [StructLayout(LayoutKind.Sequential, Size=8, CharSet=CharSet.Unicode)][NativeCppClass]
    unsafe struct _MYSHAPE { long data; }
    [StructLayout(LayoutKind.Sequential, Size=8, CharSet=CharSet.Unicode)][NativeCppClass]
    unsafe struct DifferentialStyle { long data; }
    [StructLayout(LayoutKind.Sequential, Size=8, CharSet=CharSet.Unicode)][NativeCppClass]
    unsafe struct _PAGEINFO { long data; }
    }

namespace ChartsWindows
    {
    // An axis of a chart: its scale and its marks
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)][NativeCppClass]
    unsafe struct Axis
        {
        /// <summary>
        /// majorTickMark takes its values from the nested _TickMark enum, and deleted and
        /// majorGridlines are int flags.
        /// </summary>
        public _TickMark    majorTickMark;
        public int          deleted;
        public int          majorGridlines;
        /// <summary>
        /// min and max bound the axis values and majorUnit is the step between its major marks.
        /// </summary>
        public double       min, max, majorUnit;
        public enum _TickMark { NONE, CROSS, IN, OUT }
        }
    // A chart's title: its text (L_LocalAlloc), font and colour, and where it was drawn
    [StructLayout(LayoutKind.Sequential, Size=352, CharSet=CharSet.Unicode)][NativeCppClass]
    unsafe struct Title
        {
        /// <summary>
        /// text is a raw char pointer kept with a separate length, so the struct owns no managed
        /// string; the layout is padded to 352 bytes.
        /// </summary>
        public char*        text;
        public int          length;
        public uint         color;
        public _DOC_LOGFONT font;
        public L_RECTD      rect;
        }
    // The cached values of a chart group's series (arrays from L_LocalAlloc): values and x values (scatter)
    // nSeries x nPoints, NaN where a point has none; fill colour per point, line colour per series (0: none)
    [StructLayout(LayoutKind.Sequential, Size=64, CharSet=CharSet.Unicode)][NativeCppClass]
    unsafe struct ChartData
        {
        /// <summary>
        /// With nSeries 3 and nPoints 4, values and xValues each hold 12 doubles, colors is indexed
        /// per point and lineColors per series.
        /// </summary>
        public int          nSeries, nPoints;
        public double*      values;
        public double*      xValues;
        public char**       seriesNames;
        public char**       categories;
        public uint*        colors;
        public uint*        lineColors;
        }

    /// <summary>
    /// CHART_NONE is 0, so a zeroed chart type value reads as no chart.
    /// </summary>
    enum _CHARTTYPE { CHART_NONE, CHART_LINE, CHART_BAR, CHART_AREA, CHART_PIE, CHART_SCATTER, CHART_RADAR, CHART_BAR3D, CHART_LINE3D, CHART_PIE3D, CHART_DOUGHNUT, CHART_AREA3D }

    /// <summary>
    /// NONE is 0 here too, so a zeroed grouping value reads as no grouping.
    /// </summary>
    enum _SeriesGrouping { NONE, STANDARD, CLUSTERED, PERCENTSTACKED, STACKED }
    }
