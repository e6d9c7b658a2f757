/*
 * Declares the state used while writing a PowerPoint document with the Open XML SDK: page options,
 * slide and placeholder geometry, bullet settings, group-shape rectangles and the aggregate Pptx
 * object that holds them all. Pptx's constructor creates the nested option, slide and rectangle
 * objects, and MySlide in turn creates its placeholder set, so a new Pptx has no null nested
 * holders except the document and part references. Int fields prefixed with b act as flags, with
 * nonzero meaning true.
 */
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;

/// <summary>
/// Tags which part is being produced; Pptx.CurrentPart starts at none.
/// </summary>
internal enum _PPTXCURRENTPART
{
	none,
	layout,
	slide,
	IS_MASTER,
	IS_LAYOUT,
	presentation
}

internal class PptxOptions
{
	public int bEnabled;  // TRUE then use Pptx printer
	public double dPageWidth;		// Active page's width
	public double dPageHeight;		// Active page's height
	public uint uPageNumber;	// Current page number
	public uint uXResolution; // horizontal resolution in dpi
	public uint uYResolution; // vertical resolution in dpi
	public uint uFlags;
}

/// <summary>
/// Pairs a placeholder's rectangle with the layout shape and placeholder element it relates to;
/// bSizeFound is an int flag, not a bool.
/// </summary>
internal class MyPlaceholder
{
	public int bSizeFound;
	public double Left;
	public double Top;
	public double Width;
	public double Height;
	public DocumentFormat.OpenXml.Presentation.Shape LayoutShape;
	public DocumentFormat.OpenXml.Presentation.PlaceholderShape Placeholder;
}

internal class MyPlaceholders
{
	/// <summary>
	/// Allocates every named slot up front so callers can set fields on them directly; phOthers
	/// starts as an empty list.
	/// </summary>
	public MyPlaceholders()
	{
		PhTitle = new MyPlaceholder();
		PhSubTitle = new MyPlaceholder();
		PhCenterTitle = new MyPlaceholder();
		PhBody = new MyPlaceholder();
		PhDateTime = new MyPlaceholder();
		phHeader = new MyPlaceholder();
		PhFooter = new MyPlaceholder();
		phOthers = new List<MyPlaceholder>();
	}
	
	public MyPlaceholder PhTitle;
	public MyPlaceholder PhSubTitle;
	public MyPlaceholder PhCenterTitle;
	public MyPlaceholder PhBody;
	public MyPlaceholder PhDateTime;
	public MyPlaceholder phHeader;
	public MyPlaceholder PhFooter;
	public List<MyPlaceholder> phOthers;
}

internal class MySlide
{
	/// <summary>
	/// Only Placeholders is created here; the part references stay null and the size and colour
	/// stay zero until assigned.
	/// </summary>
	public MySlide()
	{
		Placeholders = new MyPlaceholders();
	}

	public SlidePart PptxSlidePart;
	public SlideMasterPart PptxSlideMasterPart;
	public int nWidth;
	public int	nHeight;
	public uint clBackColor;
	public MyPlaceholders Placeholders;
}

internal class PptxOfficeResource
{
	/// <summary>
	/// Relationship type URIs and package part paths, kept as static strings.
	/// </summary>
	public static string PrinterRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings";
	public static string DocumentRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
	public static string PrinterPart = "/ppt/presentation.xml";
	public static string PrinterBinPart = "/ppt/printerSettings/printerSettings1.bin";
}

internal class MyParagraphProperties
{
	/// <summary>
	/// Only ParagProp is allocated; every bullet element stays null until assigned.
	/// </summary>
	public MyParagraphProperties()
	{
		ParagProp = new DocumentFormat.OpenXml.Drawing.ParagraphProperties();
	}

	public DocumentFormat.OpenXml.Drawing.NoBullet NoBullet;
	public DocumentFormat.OpenXml.Drawing.CharacterBullet CharacterBullet;
	public DocumentFormat.OpenXml.Drawing.BulletFont BulletFont;
	public DocumentFormat.OpenXml.Drawing.BulletFontText BulletFontText;
	public DocumentFormat.OpenXml.Drawing.BulletColor BulletColor;
	public DocumentFormat.OpenXml.Drawing.BulletColorText BulletColorText;
	public DocumentFormat.OpenXml.Drawing.BulletSizePoints BulletSizePoints;
	public DocumentFormat.OpenXml.Drawing.BulletSizePercentage BulletSizePercentage;
	public DocumentFormat.OpenXml.Drawing.AutoNumberedBullet	BulletAutoNum;
	public DocumentFormat.OpenXml.Drawing.TextParagraphPropertiesType ParagProp;
}

internal class PptxManagedRect
{
	public double Left;
	public double Top;
	public double Width;
	public double Height;
}

internal class Pptx
{
	/// <summary>
	/// Paragraph level starts at 1 and nRunIndex at -1, which is not a valid index into
	/// AllRunTexts. The 5 passed to CurrentAutoNumbers only reserves capacity; the list starts
	/// empty.
	/// </summary>
	public Pptx()
	{
		Options = new PptxOptions();
		MyPptxSlide = new MySlide();
		nCurrentParagraphLevel = 1;
		bUseMemory = 1;
		CurrentAutoNumbers = new List<int>(5);
		AllRunTexts = new List<string>();
		nRunIndex = -1;
		CurrentPart = _PPTXCURRENTPART.none;
		GrpSpDimensions = new PptxManagedRect();
		GrpSpChDimensions = new PptxManagedRect();
	}

	/// <summary>
	/// A reference to the presentation document.
	/// </summary>
	public PresentationDocument PptxDoc;

	public PptxOptions Options;

	public MySlide MyPptxSlide;

	/// <summary>
	/// These pointer fields need the unsafe modifier because the class itself is not declared
	/// unsafe.
	/// </summary>
	public unsafe _INFODISPATCH* pInfoDispatch;

	public unsafe _LOADDISPATCH* pLoadDispatch;

	public unsafe HDC__* engineDispatchUtil; // used for font mapping

	public int nTotalPages;

	public int bUseMemory;

	public int nCurrentParagraphLevel;
	
	public DocumentFormat.OpenXml.Presentation.PlaceholderShape CurrentPlaceholder;

	public int bIsPlaceholder;

	// true when call by ReportFromInfo()
	public int bFromInfo;

	public List<int> CurrentAutoNumbers;

	// used in AddText() to split each paragraph texts by carriage return and send to SaveAsPPTX, all texts are ANSI
	public List<string> AllRunTexts;

	// the RUN index
	public int nRunIndex;

	public _PPTXCURRENTPART CurrentPart;

	public int bHasLayoutShapes;

	/// <summary>
	/// Rectangle of the current group shape; GrpSpChDimensions below holds its child extents, both
	/// in pixels.
	/// </summary>
	public PptxManagedRect GrpSpDimensions; // in pixels

	public PptxManagedRect GrpSpChDimensions; // in pixels

	public int bIsGroupShape;
}
