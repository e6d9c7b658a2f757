/*
 * Plain data classes hold values read from a WordprocessingML document through Open XML SDK types,
 * plus layout state such as cursor positions, line metrics, table heights and page element
 * records. DocxInfo ties them together: it holds the open package and its parts, the numbering
 * arrays and style list, default and current run and paragraph properties, and several linked
 * lists. Those lists are chained through next fields, with a holder class keeping first and last.
 * Most nested groups are readonly fields created with their owner and filled in place. The CopyTo
 * methods copy into the destination's own objects, while OpenXml elements and the table style list
 * are passed by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;

namespace DocXFilter
{
    /// <summary>
    /// Six border sides for a table or cell. The side objects are readonly, created with the owner
    /// and never replaced, so a reference to a side stays valid as long as the owner does;
    /// haveBorders is a separate flag beside them.
    /// </summary>
    class DocxTableBorder
    {
        public bool haveBorders=false;
        public readonly DocxTableBorderValues top = new DocxTableBorderValues();
        public readonly DocxTableBorderValues left = new DocxTableBorderValues();
        public readonly DocxTableBorderValues bottom = new DocxTableBorderValues();
        public readonly DocxTableBorderValues right = new DocxTableBorderValues();
        public readonly DocxTableBorderValues insideHor = new DocxTableBorderValues();
        public readonly DocxTableBorderValues insideVer = new DocxTableBorderValues();
        /// <summary>
        /// Fills the side objects des already owns through each side's CopyTo instead of handing
        /// over references, so des keeps its own instances after the copy.
        /// </summary>
        public void CopyTo(DocxTableBorder des)
        {
            des.haveBorders = haveBorders;
            top.CopyTo(des.top);
            left.CopyTo(des.left);
            bottom.CopyTo(des.bottom);
            right.CopyTo(des.right);
            insideHor.CopyTo(des.insideHor);
            insideVer.CopyTo(des.insideVer);
        }
    }

    /// <summary>
    /// One raw OpenXml element per table-style region: two horizontal and two vertical bands, first
    /// and last row and column, the four corner cells and the whole table. Each starts null.
    /// </summary>
    class DocxTableStylePropertitesList
    {
        public DocumentFormat.OpenXml.OpenXmlElement band1Horz = null;
        public DocumentFormat.OpenXml.OpenXmlElement band1Vert = null;
        public DocumentFormat.OpenXml.OpenXmlElement band2Horz = null;
        public DocumentFormat.OpenXml.OpenXmlElement band2Vert = null;
        public DocumentFormat.OpenXml.OpenXmlElement firstCol = null;
        public DocumentFormat.OpenXml.OpenXmlElement firstRow = null;
        public DocumentFormat.OpenXml.OpenXmlElement lastCol = null;
        public DocumentFormat.OpenXml.OpenXmlElement lastRow = null;
        public DocumentFormat.OpenXml.OpenXmlElement neCell = null;
        public DocumentFormat.OpenXml.OpenXmlElement nwCell = null;
        public DocumentFormat.OpenXml.OpenXmlElement seCell = null;
        public DocumentFormat.OpenXml.OpenXmlElement swCell = null;
        public DocumentFormat.OpenXml.OpenXmlElement wholeTable = null;

        /// <summary>
        /// Copies references only, so both lists then point at the same OpenXml elements, and a
        /// change made through one is seen through the other.
        /// </summary>
        public void CopyTo(DocxTableStylePropertitesList des)
        {
            des.band1Horz = this.band1Horz;
            des.band1Vert = this.band1Vert;
            des.band2Horz = this.band2Horz;
            des.band2Vert = this.band2Vert;
            des.firstCol = this.firstCol;
            des.firstRow = this.firstRow;
            des.lastCol = this.lastCol;
            des.lastRow = this.lastRow;
            des.neCell = this.neCell;
            des.nwCell = this.nwCell;
            des.seCell = this.seCell;
            des.swCell = this.swCell;
            des.wholeTable = this.wholeTable;
        }
    }

    /// <summary>
    /// One style entry, linked to the following one through next. basedOn and link are plain
    /// strings, not references to other DocxStyle objects.
    /// </summary>
    class DocxStyle
    {
        public bool defaultStyle = false;
        public string styleId = null;
        public string styleName = null;
        public string basedOn = null;
        public string link = null;
        public StyleValues styleType;

        /// <summary>
        /// Property groups stay as raw OpenXml elements rather than parsed values, and each starts
        /// null; tblStylePrElement is a DocxTableStylePropertitesList instead.
        /// </summary>
        public DocumentFormat.OpenXml.OpenXmlElement pPrElement = null;
        public DocumentFormat.OpenXml.OpenXmlElement rPrElement = null;
        public DocumentFormat.OpenXml.OpenXmlElement tblPrElement = null;
        public DocumentFormat.OpenXml.OpenXmlElement tcPrElement = null;
        public DocumentFormat.OpenXml.OpenXmlElement trPrElement = null;
        public DocxTableStylePropertitesList tblStylePrElement = null;

        /// <summary>
        /// Starts null, so a new style ends the chain until another one is linked after it.
        /// </summary>
        public DocxStyle next = null;
    };

    /// <summary>
    /// Head and tail of the style chain; holding last lets a style be appended without walking the
    /// list, and both are null while the chain is empty.
    /// </summary>
    class DocxStyles
    {
        public DocxStyle first = null;
        public DocxStyle last = null;
    };

    /// <summary>
    /// Head and tail of the font list, both null while it is empty.
    /// </summary>
    class DocxFontTable
    {
        public DocxFont first = null;
        public DocxFont last = null;
    }

    /// <summary>
    /// Paragraph spacing kept as integers; how line is to be read depends on lineRule.
    /// </summary>
    class DocxPrSpacing
    {
        public int after;
        public int afterLines;
        public int before;
        public int beforeLines;
        public int line;
        public LineSpacingRuleValues lineRule;
    }

    /// <summary>
    /// One border line; haveBorder is an int, not a bool, and color is a packed uint.
    /// </summary>
    class DocxPrBorder
    {
        public int haveBorder;
        public uint color;
        public BorderValues type;
        public int width;
        public int space;
        public bool isFrame;
        public bool isShadow;
    }

    /// <summary>
    /// Four paragraph border sides, readonly and filled in place.
    /// </summary>
    class DocxPrBorders
    {
        public readonly DocxPrBorder top = new DocxPrBorder();
        public readonly DocxPrBorder left = new DocxPrBorder();
        public readonly DocxPrBorder right = new DocxPrBorder();
        public readonly DocxPrBorder bottom = new DocxPrBorder();
    }

    class DocxShading
    {
        public uint color;
        public uint fill;
        public bool haveShading;
    }

    /// <summary>
    /// Paragraph properties. indentation, spacing, frameProp, tabs, prgBorders and shading are
    /// readonly and created with the object; prgStylesId is a plain array that starts null, with
    /// prgStylesCount and prgStyleMax kept beside it.
    /// </summary>
    class DocxPrgPr
    {
        public readonly DocxPrIndentation indentation = new DocxPrIndentation();
        public readonly DocxPrSpacing spacing = new DocxPrSpacing();
        public readonly DocxPrFrameProp frameProp = new DocxPrFrameProp();
        public JustificationValues justification;
        public VerticalTextAlignmentValues textAlignment;
        public readonly DocxPrTabs tabs = new DocxPrTabs();
        public readonly DocxPrBorders prgBorders = new DocxPrBorders();
        public readonly DocxShading shading = new DocxShading();
        public bool textDirection;
        public bool contextualSpacing = false;
        public int prgStylesCount;
        public int prgStyleMax;
        public string []prgStylesId;
        public string pStyle;
        /// <summary>
        /// Starts null; nothing here creates it, unlike DocxTblPr, whose constructor gives its row
        /// and cell one each.
        /// </summary>
        public DocxConditionalFormatStyle cnfStyle = null;
    }
    
    /// <summary>
    /// Positions and page metrics as doubles; DocxInfo.controls is the instance held there, created
    /// with DocxInfo.
    /// </summary>
    class DocxControls
    {
        public bool isFirstLine;
        public double xPos;
        public double yPos;
        public double xPrgPos;
        public double xFramePos;
        public double yFramePos;
        public double xTablePos;
        public double yStartPos;
        public double paragraphHeight;
        public double pageLogicalWidth;
        public double pageLogicalHeight;
        public DocxTextType TextType;
    }

    /// <summary>
    /// Mode switches, all false until set; DocxInfo.flags is created with DocxInfo.
    /// </summary>
    class DocxFlags
    {
        public bool isInfo;
        public bool isLoad;
        public bool isRender;
        public bool getDocxObjects;
        public bool isNum;
        public bool isRightTab;
        public bool getPrgLinePr;
        public bool getNextSectPr;
    }

    /// <summary>
    /// Cell margins as doubles; CopyTo copies all four sides by value.
    /// </summary>
    class DocxCellMargin
    {
        public double left;
        public double right;
        public double top;
        public double bottom;
        public void CopyTo(DocxCellMargin des)
        {
            des.top = top;
            des.left = left;
            des.right = right;
            des.bottom = bottom;
        }
    }

    /// <summary>
    /// A row height value with its HeightRuleValues rule; CopyTo moves the two together.
    /// </summary>
    class DocxRowHeightValue
    {
        public double value;
        public HeightRuleValues rule;
        public void CopyTo(DocxRowHeightValue des)
        {
            des.value = value;
            des.rule = rule;
        }
    }

    /// <summary>
    /// Row properties; height is readonly and filled in place, while cnfStyle starts null.
    /// </summary>
    class DocxTableRow
    {
        public readonly DocxRowHeightValue height = new DocxRowHeightValue();
        public bool isCantSplit;
        public double widthBefore;
        public double widthAfter;
        public double cellSpacing;
        public TableRowAlignmentValues align;
        public bool isHidden;
        public double gridBefore;
        public double gridAfter;
        public DocxConditionalFormatStyle cnfStyle = null;

        /// <summary>
        /// Copies height field by field into the height object des already owns. The last step
        /// needs this.cnfStyle set and a target in des.cnfStyle; DocxTblPr's constructor creates
        /// both for its row, and a null this.cnfStyle throws NullReferenceException.
        /// </summary>
        public void CopyTo(DocxTableRow des)
        {
            des.isCantSplit = this.isCantSplit;
            DocxRowHeightValue destHeight = des.height;
            DocxRowHeightValue curHeight = this.height;
            destHeight.value = curHeight.value;
            destHeight.rule = curHeight.rule;
            des.widthBefore = this.widthBefore;
            des.widthAfter = this.widthAfter;
            des.cellSpacing = this.cellSpacing;
            des.align = this.align;
            des.isHidden = this.isHidden;
            des.gridBefore = this.gridBefore;
            des.gridAfter = this.gridAfter;
            this.cnfStyle.CopyTo(des.cnfStyle);
        }
    }

    /// <summary>
    /// Cell properties: merge states, shading colors, grid span, width and alignment. borders and
    /// cellMargin are readonly and filled in place; cnfStyle starts null.
    /// </summary>
    class DocxTableCell
    {
        public readonly DocxTableBorder borders = new DocxTableBorder();
        public readonly DocxCellMargin cellMargin = new DocxCellMargin();
        public MergedCellValues horMergedCell;
        public MergedCellValues verMergedCell;
        public bool haveShading = false;
        public uint shadingBackgroundColor;
        public uint shadingPatternColor;
        public bool haveShadingText;
        public uint shadingTextColor;
        public bool noWrap;
        public int gridSpan;
        public int gridSpanIndex;
        public bool isFitText;
        public TableVerticalAlignmentValues align;
        public double width;
        public TextDirectionValues textDirection;
        public double contentHeight;
        public DocxConditionalFormatStyle cnfStyle = null;

        /// <summary>
        /// Copies every value field, then fills the borders and margin objects des already owns, so
        /// no nested object ends up shared between the two cells.
        /// </summary>
        public void CopyTo(DocxTableCell des)
        {
            des.horMergedCell = this.horMergedCell;
            des.verMergedCell = this.verMergedCell;
            des.haveShading = this.haveShading;
            des.shadingBackgroundColor = this.shadingBackgroundColor;
            des.shadingPatternColor = this.shadingPatternColor;
            des.haveShadingText = this.haveShadingText;
            des.shadingTextColor = this.shadingTextColor;
            des.noWrap = this.noWrap;
            des.gridSpan = this.gridSpan;
            des.gridSpanIndex = this.gridSpanIndex;
            des.isFitText = this.isFitText;
            des.align = this.align;
            des.width = this.width;
            des.textDirection = this.textDirection;
            des.contentHeight = this.contentHeight;
            this.borders.CopyTo(des.borders);
            DocxCellMargin destCellMargin = des.cellMargin;
            DocxCellMargin curCellMargin = this.cellMargin;
            destCellMargin.top = curCellMargin.top;
            destCellMargin.left = curCellMargin.left;
            destCellMargin.right = curCellMargin.right;
            destCellMargin.bottom = curCellMargin.bottom;
            // Needs this.cnfStyle non-null, as DocxTblPr's constructor arranges for its cell; a
            // null one throws NullReferenceException here, after every other field has already
            // been copied.
            this.cnfStyle.CopyTo(des.cnfStyle);
        }
    }
    class DocxTableLook
    {
        public bool firstRow;
        public bool lastRow;
        public bool firstColumn;
        public bool lastColumn;
        public bool noHBand;
        public bool noVBand;

        /// <summary>
        /// noHBand and noVBand start true while the four first and last flags stay false, so a look
        /// that is never filled in asks for no banding and no first or last row or column.
        /// </summary>
        public DocxTableLook()
        {
            noHBand = true;
            noVBand = true;
        }

        public void CopyTo(DocxTableLook des)
        {
            des.firstRow = this.firstRow;
            des.lastRow = this.lastRow;
            des.firstColumn = this.firstColumn;
            des.lastColumn = this.lastColumn;
            des.noHBand = this.noHBand;
            des.noVBand = this.noVBand;
        }
    }

    /// <summary>
    /// Table properties for one table, including one embedded row property set and one embedded
    /// cell property set.
    /// </summary>
    class DocxTblPr
    {
        public readonly DocxTableBorder tableBorder = new DocxTableBorder();
        public readonly DocxTableLook tableLook = new DocxTableLook();
        public readonly DocxCellMargin defCellMargin = new DocxCellMargin();
        public readonly DocxTableRow row = new DocxTableRow();
        public readonly DocxTableCell cell = new DocxTableCell();
        /// <summary>
        /// Its length is fixed at 64 by the constructor; gridColumnCount is a separate field and
        /// does not limit the array.
        /// </summary>
        public double[] gridColumn;
        public int gridColumnCount;
        public int cellCount;
        public double tableIndent;
        public double tableWidth;
        public int rowBandSize;
        public int colBandSize;
        public DocxTableStylePropertitesList tblStylePr;
        public TableLayoutValues tableLayout;

        /// <summary>
        /// Gives the embedded row and cell their own conditional-format objects, which their CopyTo
        /// methods require, and allocates 64 grid column slots.
        /// </summary>
        public DocxTblPr()
        {
            this.gridColumn = new double[64];
            cell.cnfStyle = new DocxConditionalFormatStyle();
            row.cnfStyle = new DocxConditionalFormatStyle();
        }
        /// <summary>
        /// Copies all of this.gridColumn, going by its Length and not by gridColumnCount, into the
        /// existing array of des, which must be at least as long or the copy throws
        /// IndexOutOfRangeException. With both arrays from the constructor, that is slots 0 to 63.
        /// The if guard skips the do-while when the source array is empty.
        /// </summary>
        public void CopyTo(DocxTblPr des)
        {
            int i = 0;
            DocxCellMargin destCellMargin, curCellMargin;
            double[] curGridColumn = this.gridColumn;
            int curGridColumnLength = curGridColumn.Length;
            if (i < curGridColumnLength)
            {
                double[] destGridColumn = des.gridColumn;
                do
                {
                    destGridColumn[i] = curGridColumn[i];
                    i++;
                } while (i < curGridColumnLength);
            }
            des.gridColumnCount = this.gridColumnCount;
            des.cellCount = this.cellCount;
            des.tableIndent = this.tableIndent;
            des.tableWidth = this.tableWidth;
            des.colBandSize = this.colBandSize;
            des.rowBandSize = this.rowBandSize;
            // Shared by reference, so both tables then point at the same style list.
            des.tblStylePr = this.tblStylePr;
            // Nested objects are filled in place in des; the row and cell copies rely on the
            // cnfStyle objects the constructor made.
            this.tableBorder.CopyTo(des.tableBorder);
            this.tableLook.CopyTo(des.tableLook);
            destCellMargin = des.defCellMargin;
            curCellMargin = this.defCellMargin;
            destCellMargin.top = curCellMargin.top;
            destCellMargin.left = curCellMargin.left;
            destCellMargin.right = curCellMargin.right;
            destCellMargin.bottom = curCellMargin.bottom;
            this.row.CopyTo(des.row);
            this.cell.CopyTo(des.cell);
            des.tableLayout = this.tableLayout;
        }
    }

    /// <summary>
    /// Fit-text data: a string that starts null, a double value and an id.
    /// </summary>
    class DocxFitText
    {
        public string text=null;
        public double val;
        public int id;
    };

    /// <summary>
    /// Run formatting values, mostly booleans and integers; font names, lang and bidi strings start
    /// null.
    /// </summary>
    class DocxRunPr
    {
        public bool bold;
        public bool italic;
        public int fontSize;
        public UnderlineValues underline;
        public string fontAscii=null;
        public string fontHighAnsi=null;
        public bool RightToLeft;
        public string lang=null; // W:val="fr-FR"
        public string bidi=null;
        public int kern;
        public uint color;
        public HighlightColorValues highlight;
	    public bool cs;
	    public bool boldCs;
	    public bool italicCs;
	    public int fontSizeCs;
	    public string fontCs=null;
	    public bool outline;
	    public bool emboss;
	    public bool imprint;
	    public bool shadow;
	    public FontTypeHintValues fontHint;
	    public bool caps;
    	public bool smallCaps;
    	public bool Doublestrike;
    	public bool strike;
    	public bool vanish;
    	public VerticalPositionValues VerticalPosition;
    	public int position;
        public long characterScale;
	    public int spacing;
    	public int textHeight;
	    public bool shade;
    	public uint shadeColor;
    	/// <summary>
    	/// fitText and boxText are readonly and created with the run properties, so they are never
    	/// null.
    	/// </summary>
    	public readonly DocxFitText fitText = new DocxFitText();
    	public readonly DocxPrBorder boxText = new DocxPrBorder();
    };

    /// <summary>
    /// One numbering level: its text, number format, start value, suffix, paragraph style and a raw
    /// run properties element.
    /// </summary>
    class DocxLvl
    {
        public string text=null;
        public NumberFormatValues numFrm;
        public int start;
        public LevelSuffixValues suff;
        public string pStyle=null;
        public DocumentFormat.OpenXml.OpenXmlElement rPrElement=null;
    };

    /// <summary>
    /// A number entry with its numId and ilvl; DocxInfo.docxCurNum holds one.
    /// </summary>
    class DocxNum
    {
        public string text=null;
        public int numId;
        public int ilvl;
        public DocumentFormat.OpenXml.OpenXmlElement rPrElement = null;
        public LevelSuffixValues suff;
        public string pStyle=null;
    };

    class DocxThemeFont
    {
        public string latin=null;
	    public string 		cs=null;
    }

    /// <summary>
    /// major and minor are not created here and start null, unlike most nested groups in these
    /// classes.
    /// </summary>
    class DocxThemeFonts
    {
        public DocxThemeFont major;
        public DocxThemeFont minor;
    };

    /// <summary>
    /// Document-wide settings, zero or false until set.
    /// </summary>
    class DocsDocSettings
    {
        public double defaultTabStop;
        public bool isEvenAndOddHeaders;
        public bool isHeadersFooters = false;
    };

    /// <summary>
    /// Rectangle edges as floats.
    /// </summary>
    class DocxRectF
    {
        public float top;
        public float left;
        public float right;
        public float bottom;
    };

    /// <summary>
    /// Placement of a drawing: size, simple and anchored positions, relative-position kinds, wrap
    /// mode and distances. srcRect is readonly and created with it; cropped is a separate flag.
    /// </summary>
    class DocxDrawing
    {
        public double height;
        public double width;
        public string picId=null;
    	public double xSimple;
    	public double ySimple;
    	public double x;
    	public double y;
        public DocumentFormat.OpenXml.Drawing.Wordprocessing.VerticalRelativePositionValues vPosType;
        public DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalRelativePositionValues hPosType;
        public DocumentFormat.OpenXml.Drawing.Wordprocessing.WrapTextValues anchorWrapText;
        public double distLeft;
        public double distTop;
        public double distRight;
        public double distBottom;
        public bool cropped;
        public readonly DocxRectF srcRect = new DocxRectF();
    };

    class DocxFromFieldData
    {
        public string name=null;
        public int size;
        public bool @checked;
    };
    
    /// <summary>
    /// Field-character state; ffData is readonly and created with it, and DocxInfo.docxFieldChar
    /// holds one.
    /// </summary>
    class DocxFieldChar
    {
        public bool isFldChar;
        public bool isFormText;
        public string fldText=null;
        public bool inTOC;
        public readonly DocxFromFieldData ffData = new DocxFromFieldData();
    };

    /// <summary>
    /// Five integer positions; DocxPageElements keeps one set as first and one as last.
    /// </summary>
    class DocxPageElementsFL
    {
        public int parent;
        public int child;
        public int prgLineNum;
        public int rowNum;
        public int stdNum;
    };

    /// <summary>
    /// first and last are readonly and filled in place; sectPr and column are plain references that
    /// start null.
    /// </summary>
    class DocxPageElements
    {
        public readonly DocxPageElementsFL first = new DocxPageElementsFL();
        public readonly DocxPageElementsFL last = new DocxPageElementsFL();
        public DocxSectPr sectPr;
        public DocxPageElements column; // the page's column before this one (w:cols): each column's first and last
        public int curCol;              // the section's column it is (from 1; 0: the page's first entry, the first column)
        public double width;            // its first paragraph going on from the column before: the width it is laid out in
    };

    /// <summary>
    /// Text box entry: an id, its raw OpenXml element and the next entry in the chain headed by
    /// DocxTextBoxLinklist.
    /// </summary>
    class DocxTextBox
    {
        public string id;
        public DocumentFormat.OpenXml.OpenXmlElement element;
        public DocxTextBox next;
    };

    /// <summary>
    /// Width and height with a useCoordSize switch beside them.
    /// </summary>
    class DocxShapeCoordSize
    {
        public double width;
        public double height;
        public bool useCoordSize;
    };

    /// <summary>
    /// Shape type entry chained through next under DocxShapeTypeLinklist; coordsize is readonly and
    /// created with it.
    /// </summary>
    class DocxShapeType
    {
        public string id;
        public string path;
        public readonly DocxShapeCoordSize coordsize = new DocxShapeCoordSize();
        public bool formulas;
        public DocxShapeType next;
    };
    
    /// <summary>
    /// Head and tail of the shape-type chain, both null while it is empty.
    /// </summary>
    class DocxShapeTypeLinklist
    {
        public DocxShapeType first;
        public DocxShapeType last;
    };

    class DocxTextBoxLinklist
    {
        public DocxTextBox first;
        public DocxTextBox last;
    };

    /// <summary>
    /// One positional tab, chained through next.
    /// </summary>
    class DocxPositionalTab
    {
        public bool enable;
        public AbsolutePositionTabAlignmentValues align;
        public AbsolutePositionTabLeaderCharValues leader;
        public AbsolutePositionTabPositioningBaseValues relativeTo;
        public double posStart;
        public double contentWidth;
        public double width;
        public DocxPositionalTab next;
    };

    /// <summary>
    /// first and last bound the tab chain; curr is a third reference into it.
    /// </summary>
    class DocxPositionalTabs
    {
        public DocxPositionalTab curr;
        public DocxPositionalTab first;
        public DocxPositionalTab last;
    };

    /// <summary>
    /// Metrics for one paragraph line, chained through next under DocxPrgLinePrLinkList;
    /// positionalTabs is readonly and created per line.
    /// </summary>
    class DocxPrgLinePr
    {
    	public int firstCharIndex;
    	public int lastCharIndex;
        public readonly DocxPositionalTabs positionalTabs = new DocxPositionalTabs();
    	public int currCharIndex;
    	public double curPos;
    	public double lineWidth;
    	public double textHeight;
        public double lineHeight;
    	public double lineAscent;
    	public double lineDescent;
    	public double lineSpacing;
        public int lineNum;
        /// <summary>
        /// A reference, not a copy: it starts null and points at whichever DocxRunPr is assigned.
        /// </summary>
        public DocxRunPr lineDocxRunPr;
    	public double lineRim;
	    public int lineTotalSpaces;
	    public DocxPrgLinePr next;
        public bool havePageBreak;      // the line ends with a page break (w:br w:type="page")
        public bool haveColumnBreak;    // the line ends with a column break (w:br w:type="column")
        public bool isOtherPage;        // drawing a page: the line is on a page before or after it
        public double wrapLeft;         // the line starts right of a picture that text wraps around
    }

    /// <summary>
    /// A raw shape element with its zIndex.
    /// </summary>
    class DocxShape
    {
        public long zIndex;
        public DocumentFormat.OpenXml.OpenXmlElement element;
    };

    class DocxHyperlink
    {
        public string target=null;
        public string anchor=null;
    };

    /// <summary>
    /// Shape drawing state: docxShapes is an array that starts null, with the uint fields curIndex
    /// and shapesCount beside it; hyperlink is readonly and created with it.
    /// </summary>
    class DocxPrgShapes
    {
        public bool getPrgShapes;
        public bool drawShapes;
        public bool updateDrawHW;
        public uint curIndex;
        public uint shapesCount;
        public DocxShape[] docxShapes;
        public bool useDrawCell;
        public bool useHyperlink;
        public readonly DocxHyperlink hyperlink = new DocxHyperlink();
        public bool haveShadingText;
        public uint ShadingTextColor;
    };

    class DocxPrgLinePrFlags
    {
        public bool havePageBreak;
        public bool inTable;
    }

    /// <summary>
    /// Paragraph line chain: first, last and curr point into the DocxPrgLinePr list, and the prev
    /// and curr fields keep spacing, style and contextual-spacing values of two paragraphs side by
    /// side. flags is readonly and created with it.
    /// </summary>
    class DocxPrgLinePrLinkList
    {
        public DocxPrgLinePr first;
        public DocxPrgLinePr last;
        public DocxPrgLinePr curr;
        public int firstPrgLineNum;
	    public int lastPrgLineNum;
	    public int linesCount;
	    public int nextIndex;
        public double prgHeight;
        public double prgWidth;
        public double currPrgSpacingBefore;
        public double currPrgSpacingAfter;
        public bool currPrgContextualSpacing;
        public double prevPrgSpacingAfter;
        public string prevPrgStyle = null;
        public string currPrgStyle = null;
        public bool prevPrgContextualSpacing = false;
        
        public readonly DocxPrgLinePrFlags flags = new DocxPrgLinePrFlags();
    };

    /// <summary>
    /// Four row region switches, all false until set.
    /// </summary>
    class RowFlags
    {
        public bool band1Hor;
        public bool band2Hor;
        public bool firstRow;
        public bool lastRow;
    };

    /// <summary>
    /// Eight cell region switches, all false until set.
    /// </summary>
    class CellFlags
    {
        public bool band1Ver;
        public bool band2Ver;
        public bool firstCol;
        public bool lastCol;
        public bool neCell;
        public bool nwCell;
        public bool seCell;
        public bool swCell;
    };

    /// <summary>
    /// Measured cell data. borders and drawBorders are two separate border sets, and every nested
    /// group is readonly and created with the entry.
    /// </summary>
    class DocxCellHeight
    {
        public double cellContentHeight;
        public double xCellPos;
        public double yCellPos;
        public readonly DocxConditionalFormatStyle cellCnfStyle = new DocxConditionalFormatStyle();
        public readonly DocxTableBorder borders = new DocxTableBorder();
        public readonly DocxTableBorder drawBorders = new DocxTableBorder();
        public readonly DocxCellMargin cellMargin = new DocxCellMargin();
        public readonly CellFlags cellFlags = new CellFlags();
        public readonly RowFlags rowFlags = new RowFlags();
        public double cellWidth;
        public double cellMaxContentWidth;
    };

    /// <summary>
    /// Measured row data; cells starts null and is kept apart from cellsCount.
    /// </summary>
    class DocxRowHeight
    {
        public readonly DocxConditionalFormatStyle rowCnfStyle = new DocxConditionalFormatStyle();
        public readonly RowFlags rowFlags = new RowFlags();
        public double rowHeight;
        public int cellsCount;
        public double gridBefore;
        public TableRowAlignmentValues align;
        public DocxCellHeight[] cells;
    };

    /// <summary>
    /// Measured table data; rows starts null, with rowsCount beside it.
    /// </summary>
    class DocxTableHeight
    {
        public bool getTableHeight;
        public double xTableStartPos;
        public double yTableStartPos;
        public double tableHeight;
        public double tableWidth;
        public int rowsCount;
        public bool tableTextDirection;
        public DocxRowHeight[] rows;
        public double curRowsHeight;
    };

    class DocxSdtContHeight
    {
        public double height;
    };

    class DocxSdtContentBlock
    {
        public double contHeight;
        public DocxSdtContHeight[] contents;
    };

    /// <summary>
    /// sdtConts starts null, with countStdCont kept beside it; each entry holds its own contents
    /// array.
    /// </summary>
    class DocxSdtBlockHeight
    {
        public bool getSdtHeight;
        public double sdtHeight;
	    public int countStdCont;
        public DocxSdtContentBlock[] sdtConts;
    };

    class DocxPictureStyle
    {
        /// <summary>
        /// A new picture style is visible and absolutely positioned, with no horizontal or vertical
        /// relative anchor; sizes, offsets, rotation and flips start at zero or false.
        /// </summary>
        public DocxPictureStyle()
        {
            this.visibility = true;
            this.position = MsoPosition.msoPositionAbsolute;
            this.positionHorRel = MsoPositionRelative.msoPositionRelativeNone;
            this.positionVer = MsoPositionRelative.msoPositionRelativeNone;
        }

    	public bool visibility;
        public double height;
        public double width;
        public double top;
        public double left;
        public double marginTop;
        public double marginLeft;
        public double rotation;
        public bool flipX;
        public bool flipY;
        public MsoPosition position; //enum
        public MsoPositionHorizontal positionHor; //enum
        public MsoPositionRelative positionHorRel; //enum
        public MsoPositionRelative positionVer; //enum
        public string nextTextbox=null;  // id
    	public bool fitShapeToText;
	    public ulong zIndex;   
    };
    
    class DocxShapeProp
    {
        /// <summary>
        /// A new shape is stroked and filled, with a black stroke and borders and a white fill.
        /// </summary>
        public DocxShapeProp()
        {
            this.stroked = true;
            this.filled = true;
            this.strokColor = 0x00000000; // #000000
            this.fillColor = 0x00FFFFFF; // #FFFFFF
            this.borderColorTop = 0x00000000;
            this.borderColorLeft = 0x00000000;
            this.borderColorRight = 0x00000000;
            this.borderColorBottom = 0x00000000;
        }

        public bool stroked;
        public bool filled;
        public uint strokColor;
        public uint fillColor;
        public uint borderColorTop;
        public uint borderColorLeft;
        public uint borderColorRight;
        public uint borderColorBottom;
    };

    /// <summary>
    /// Table, paragraph and run properties of one table style, each readonly and created with it.
    /// </summary>
    class DocxTableStylePropertites
    {
        public readonly DocxTblPr tblPr = new DocxTblPr();

        //STYLE
        public readonly DocxPrgPr pPr = new DocxPrgPr();
        public readonly DocxRunPr rPr = new DocxRunPr();
    };

    #region PDFTool

    /// <summary>
    /// Integer edges.
    /// </summary>
    unsafe class Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    };

    /// <summary>
    /// Position and size as doubles, unlike Rect, which stores edges as integers.
    /// </summary>
    class RectDimensions
    {
        public double x;
        public double y;
        public double width;
        public double height;
    };

    /// <summary>
    /// One output item: a character code with font, color, position and style values, an object
    /// type and integer bounds; Bounds is readonly and filled in place.
    /// </summary>
    class PdfObject
    {
        public char Code;
        public int FontHeight;
        public int CharWidth;
        public string FontFaceName;
        public uint Color;
        public uint uPosition;
        public uint uFontSyle;
        public PDFTOOLS_OBJECT_TYPE ObjectType;
        public readonly Rect Bounds = new Rect();
    };

    #endregion

    /// <summary>
    /// One paragraph border record: a flag, a type, four sides in bdr (readonly, filled in place),
    /// its height and position.
    /// </summary>
    class DocxPrgBdr
    {
        public bool havePrgBorders;
        public DocxParagraphBorderType type;
        public readonly DocxPrBorders bdr = new DocxPrBorders();
        public double bdrHeight;
        public double xPos;
        public double yPos;
    }

    /// <summary>
    /// An array of paragraph border records that starts null, with currElement as an index into it.
    /// </summary>
    class DocxParagraphBorderList
    {
        public DocxPrgBdr[] prgBdrs;
        public int currElement;
    }

    /// <summary>
    /// Shared state for one document: the open package and parts, styles, numbering, device
    /// handles, layout controls, flags, page records and linked lists. Readonly groups exist from
    /// construction; the other reference fields start null.
    /// </summary>
    class DocxInfo
    {
        public double scaleFactor;           // the scale factor used by the document renderer
        public double pageDPI;
        /// <summary>
        /// Raw pointers need an unsafe context; the class itself is not marked unsafe, so each
        /// pointer field carries the modifier.
        /// </summary>
        unsafe public _BITMAPHANDLE *pBitmap;

        #region Docx Document from Open XML
        public DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDoc; // The parsed XML data
        public DocxBodyType bodyType;
        public DocumentFormat.OpenXml.Packaging.MainDocumentPart docPart;
        public DocumentFormat.OpenXml.Packaging.HeaderPart headerPart;
        public DocumentFormat.OpenXml.Packaging.FooterPart footerPart;
        public DocumentFormat.OpenXml.Packaging.NumberingDefinitionsPart numPart;
        public DocxNumbering []docxNumList;
        public DocxAbstractNumbering []docxAbstractNumList;
        public DocxNum docxCurNum;
        #endregion

        #region Styles
        public readonly DocxStyles docxStyles = new DocxStyles();
        /// <summary>
        /// Default and current run and paragraph properties are separate references, each null
        /// until assigned.
        /// </summary>
        public DocxRunPr docxRunPrDefault;
        public DocxPrgPr docxPrgPrDefault;
        public DocxRunPr docxRunPr;
        public DocxPrgPr docxPrgPr;
        #endregion

        #region Мизерный функционал
        public DocxSectPrList sectPrList;
        public DocxSectPr curSectPr;
        public DocxFontTable fontTable;
        /// <summary>
        /// Each device handle pointer sits next to an int field; nothing in these classes sets
        /// either one.
        /// </summary>
        unsafe public HDC__ *engineDispatch;
        public int bDestroyengineDispatch;
        unsafe public HDC__ *hDc;
        public int hDcCreated;
        public int bDontUseBitmap;
        #endregion

        public readonly DocxControls controls = new DocxControls();
        public readonly DocsDocSettings docxDocSettings = new DocsDocSettings();
        public readonly DocxFieldChar docxFieldChar = new DocxFieldChar();
        
        public readonly DocxFlags flags = new DocxFlags();
        
        public int secFirstPageNum;
        public int curPageNum;
        public int totalPages;
        public int parentElementsCount;
        public int childElementsCount;
        
        /// <summary>
        /// One entry per page element record; null until allocated.
        /// </summary>
        public DocxPageElements []docxPageElements;
                
        public readonly DocxThemeFonts docxThemeFonts = new DocxThemeFonts();
        public readonly DocxShapeTypeLinklist docxShapeType = new DocxShapeTypeLinklist();
        public readonly DocxPrgLinePrLinkList docxPrgLinePr = new DocxPrgLinePrLinkList();
        public readonly DocxTextBoxLinklist docxTextBox = new DocxTextBoxLinklist();

        /// <summary>
        /// Starts null until a list is assigned.
        /// </summary>
        public List<PdfObject> pDocxObjects;

        /// <summary>
        /// Readonly and created with DocxInfo, so entries can be added without a null check; the
        /// keys are the OpenXml elements themselves.
        /// </summary>
        public readonly Dictionary<DocumentFormat.OpenXml.OpenXmlElement, RectDimensions> wrapRects = new Dictionary<DocumentFormat.OpenXml.OpenXmlElement, RectDimensions>(); // pictures text wraps around (page px)

        public int nCellGridIndex;
        public int bResetPos;
    };
        
}
