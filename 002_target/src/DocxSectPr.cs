/*
 * Gathers one section's page size, orientation, margins, page numbering, header and footer heights
 * and start positions, and column layout. The next field chains sections into a singly linked list
 * of the kind DocxSectPrList holds. footerRef, headerRef and columns are created together with the
 * object and are readonly, so they are never null.
 */
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml.Wordprocessing;

namespace DocXFilter
{
	internal class DocxSectPr
	{
		internal double pageHeight;

		internal double pageWidth;

		internal PageOrientationValues pageOrient;

		internal double marginTop;

		internal double marginBottom;

		internal double marginLeft;

		internal double marginRight;

		internal double marginHeader;

		internal double marginFooter;

		internal double marginGutter;

		internal int numberStart;

		internal NumberFormatValues numberFormat;

		internal bool haveHeaderFooter;

		internal SectionMarkValues sectionType;

		internal bool gutterOnRight;

		internal bool titlePage;

		internal double widthScaleFactor;

		internal double headerHeight;

		internal double footerHeight;

		internal double headerStartingPos;

		internal double footerStartingPos;

		internal DocxSectPr next;

		internal int secFirstPage;

		internal readonly DocxHeaderFooter footerRef = new DocxHeaderFooter();

		internal readonly DocxHeaderFooter headerRef = new DocxHeaderFooter();

		internal readonly DocxSectCols columns = new DocxSectCols();
	}
}
