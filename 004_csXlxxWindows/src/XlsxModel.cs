/*
 * Plain data types for laying out a worksheet: page options, row and column ranges, merged areas,
 * cell text, positioned cells, tables and shapes, fonts, number formats and a worksheet that
 * gathers them. Constructors create the nested objects and lists, so those fields are never null
 * on a new instance. Fields that no constructor sets keep their defaults of null or zero.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;

internal class XlsxOptions
{
    public double dPageWidth;
    public double dPageHeight;
    public uint uPageNumber;
    public uint uXResolution;
    public uint uYResolution;
    public uint uFlags;
}

internal class MyCellBounds
{
    /// <summary>
    /// Each range is a first and last index pair; columns are ushort, so a column index cannot
    /// exceed 65535.
    /// </summary>
    public uint RowFirst;
    public uint RowLast;
    public ushort ColFirst;
    public ushort ColLast;
}

internal class XlsxSheetBounds
{
    public MyCellBounds CellsBounds;
    public MyCellBounds TotalSheetBounds;

    public XlsxSheetBounds()
    {
        CellsBounds = new MyCellBounds();
        TotalSheetBounds = new MyCellBounds();
    }
}

internal class MyXlsxRect
{
    public double Left;
    public double Top;
    public double Width;
    public double Height;
}

internal class MyMergedCell
{
    public MyCellBounds MergeCellsRef;
    public byte bAllEmpty;
    public byte bRendered;
    public int nRightStyleIndex;

    public MyMergedCell()
    {
        // A new merged area starts flagged as all empty (1) and not yet rendered (0); these byte
        // fields act as 1/0 flags.
        bAllEmpty = 1;
        bRendered = 0;
        nRightStyleIndex = 0;
    }
}

internal class MyCellText
{
    public List<string> Strings;
    public List<Font> Fonts;

    public MyCellText()
    {
        // Both lists start empty and are kept as two separate lists.
        Strings = new List<string>();
        Fonts = new List<Font>();
    }
}

internal class MyXlsxObject
{
    public XLSXSHAPETYPE ShapeType;
    public DocumentFormat.OpenXml.OpenXmlElement Element;
    public float xPos;
    public float yPos;
    public float fWidth;
    public float fHeight;
    public uint uRow;
    public ushort uCol;
    public int bMerged;
    public MyCellBounds CellBounds;
    public MyMergedCell MyMergeCell;
    public MyCellText CellText;
    public string FormatString;
    public int nCellFormatType;

    public MyXlsxObject()
    {
        CellBounds = new MyCellBounds();
        MyMergeCell = new MyMergedCell();
        CellText = new MyCellText();
    }
}

internal class MyLogFont
{
    /// <summary>
    /// Field names and types follow the Win32 LOGFONT structure.
    /// </summary>
    public int lfHeight;
    public int lfWidth;
    public int lfEscapement;
    public int lfOrientation;
    public int lfWeight;
    public byte lfItalic;
    public byte lfUnderline;
    public byte lfStrikeOut;
    public byte lfCharSet;
    public byte lfOutPrecision;
    public byte lfClipPrecision;
    public byte lfQuality;
    public byte lfPitchAndFamily;
    public string lfFaceName;
}

internal class MyCellFormat
{
    public int FormatIndex;
    public string FormatString;

    public MyCellFormat(int FormatIndex, string FormatString)
    {
        this.FormatIndex = FormatIndex;
        this.FormatString = FormatString;
    }
}

internal class MyWorksheet
{
    public Worksheet WrkSheet;
    public XlsxSheetBounds MySheetBounds;
    public MyXlsxRect rcSheetSize;
    /// <summary>
    /// Cells, tables and shapes are held in three separate lists, all empty after construction;
    /// nothing in these types sorts them.
    /// </summary>
    public List<MyXlsxObject> SortedCells;
    public List<MyXlsxObject> SortedTables;
    public List<MyXlsxObject> SortedShapes;
    public List<MyMergedCell> MyMergedCells;
    /// <summary>
    /// Unlike the other lists, this one is not created by the constructor and stays null until
    /// assigned.
    /// </summary>
    public List<MyCellFormat> DefaultCellFormats;
    public CellFormat DefaultCellXf;
    public int nPageWidth;
    public int nPageHeight;
    public int xMappingOffset;
    public int yMappingOffset;
    public int nFirstPage;
    public int xCellTextMin;
    public int xCellTextMax;
    public double dDefRowHeight;
    public double dDefColWidth;
    public int bMemory;
    public uint clBackColor;
    public MyLogFont NormalFont;
    public MyLogFont MajorFont;
    public MyLogFont MinorFont;

    public MyWorksheet()
    {
        MySheetBounds = new XlsxSheetBounds();
        rcSheetSize = new MyXlsxRect();
        SortedCells = new List<MyXlsxObject>();
        SortedTables = new List<MyXlsxObject>();
        SortedShapes = new List<MyXlsxObject>();
        MyMergedCells = new List<MyMergedCell>();
        // Starting values: default row height 15.0, default column width 8.0 and bMemory set to 1.
        dDefRowHeight = 15.0;
        dDefColWidth = 8.0;
        bMemory = 1;
        NormalFont = new MyLogFont();
        MajorFont = new MyLogFont();
        MinorFont = new MyLogFont();
    }
}

internal class XLSXPOINT
{
    public long x;
    public long y;

    /// <summary>
    /// Copies x and y from rhs and returns this, so assignments can chain. Assigning a point to
    /// itself returns early with nothing changed. A null rhs throws NullReferenceException when
    /// rhs.x is read.
    /// </summary>
    public XLSXPOINT op_Assign(XLSXPOINT rhs)
    {
        if ((object)this == (object)rhs)
        {
            return this;
        }

        this.x = rhs.x;
        this.y = rhs.y;
        return this;
    }

    public XLSXPOINT()
    {
    }

    /// <summary>
    /// Creates an independent copy; since x and y are longs, later changes to either point do not
    /// affect the other.
    /// </summary>
    public XLSXPOINT(XLSXPOINT rhs)
    {
        this.x = rhs.x;
        this.y = rhs.y;
    }
}
