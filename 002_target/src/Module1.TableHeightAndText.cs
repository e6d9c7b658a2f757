/*
 * Measures Word tables and helps draw text. CalculateTableHeight runs ProcessTableRows to fill row
 * and cell heights, with one extra pass on blank table properties when the table has no grid,
 * which widens the grid columns to fit content. It then places each cell row by row and totals the
 * row heights. The colour helpers turn Open XML highlight values and colour names into uint
 * colours. DrawTextRun picks a text colour and passes the string to the GDI calls SetTextColor and
 * ExtTextOutW. GetNextTabPosition finds where a tab moves the pen, using explicit stops, indents
 * or the default tab interval.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocXFilter;

internal partial class Module1
{
	/// <summary>
	/// Returns the summed height of rows rowFirst through rowlast and stores it in
	/// docxTableHeight.tableHeight. Each cell in that range gets xCellPos and yCellPos, with
	/// prevPosY as the top of the first row. getTableHeight stays true for the whole call and is
	/// set false only at the end.
	/// </summary>
	internal static double CalculateTableHeight(DocxInfo docxInfo, DocxTableHeight docxTableHeight, DocxTblPr docxTblPr, OpenXmlElement element, double prevPosY, [MarshalAs(UnmanagedType.U1)] bool isParent, int childFirst, int childLast, int rowFirst, int rowlast)
	{
		double tableHeight = 0d;
		docxTableHeight.getTableHeight = true;
		DocxFlags flags = docxInfo.flags;
		// wasRender keeps the render flag so it can be written back to docxInfo.flags after both
		// row passes, while isRender is off during measuring.
		bool wasRender = flags.isRender;
		flags.isRender = false;

		// Runs only when the table's parent holds no TableGrid. A separate pass with cleared table
		// properties and a fresh DocxTableHeight measures content, and every grid column grows to
		// the widest cellMaxContentWidth at that index. Example: gridColumn[1] is 500 and column-1
		// cells need 620 and 580, so it becomes 620. gridColumn must have at least as many entries
		// as the widest row has cells, or indexing throws.
		if (element != null && new List<TableGrid>(element.Parent.Descendants<TableGrid>()).Count == 0)
		{
			DocxTblPr measureTblPr = new DocxTblPr();
			DocxTableHeight measureHeight = new DocxTableHeight();
			SetTblPrAttribsClear(measureTblPr);
			measureHeight.getTableHeight = true;
			ProcessTableRows(docxInfo, measureHeight, measureTblPr, element, isParent, childFirst, childLast, rowFirst, rowlast);
			for (int row = 0; row < measureHeight.rowsCount; row++)
			{
				DocxRowHeight rowHeight = measureHeight.rows[row];
				double[] gridColumn = docxTblPr.gridColumn;
				for (int cell = 0; cell < rowHeight.cellsCount; cell++)
				{
					double contentWidth = rowHeight.cells[cell].cellMaxContentWidth;
					if (gridColumn[cell] < contentWidth)
					{
						gridColumn[cell] = contentWidth;
					}
				}
			}
			// Resets the current run and paragraph properties from their defaults, so the second
			// pass does not start from what the measuring pass left behind.
			SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxInfo.docxRunPrDefault);
			SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxInfo.docxPrgPrDefault);
		}

		ProcessTableRows(docxInfo, docxTableHeight, docxTblPr, element, isParent, childFirst, childLast, rowFirst, rowlast);
		docxInfo.flags.isRender = wasRender;

		// A rowlast of -1, or one equal to rowsCount, means up to the last row: with 5 rows, -1
		// becomes 4. Any other value is used as given and is inclusive.
		if (rowlast == -1 || rowlast == docxTableHeight.rowsCount)
		{
			rowlast = docxTableHeight.rowsCount - 1;
		}

		// x starts at GetRowPosX and moves right by each cell's width, and y is the running top.
		// Example: prevPosY 100 and rows of height 20 and 30 put row 0 at y 100 and row 1 at y
		// 120, and the method returns 50.
		for (int row = rowFirst; row < rowlast + 1; row++)
		{
			DocxRowHeight rowHeight = docxTableHeight.rows[row];
			double posX = GetRowPosX(docxInfo, docxTblPr, rowHeight);
			double height = rowHeight.rowHeight;
			for (int cell = 0; cell < rowHeight.cellsCount; cell++)
			{
				DocxCellHeight cellHeight = rowHeight.cells[cell];
				cellHeight.xCellPos = posX;
				cellHeight.yCellPos = prevPosY;
				posX = cellHeight.cellWidth + posX;
			}
			tableHeight = height + tableHeight;
			prevPosY = height + prevPosY;
		}

		docxTableHeight.tableWidth = docxTblPr.tableWidth;
		// With no set width, the table width becomes the sum of row 0's cell widths, whatever
		// rowFirst is; widths 100 and 200 give 300. It is written to both docxTableHeight and
		// docxTblPr, so later calls see a non-zero width.
		if (docxTblPr.tableWidth == 0d)
		{
			double width = 0d;
			DocxRowHeight firstRow = docxTableHeight.rows[0];
			for (int cell = 0; cell < firstRow.cellsCount; cell++)
			{
				width = firstRow.cells[cell].cellWidth + width;
			}
			docxTableHeight.tableWidth = width;
			docxTblPr.tableWidth = width;
		}

		DocxFlags currentFlags = docxInfo.flags;
		// Resets the defaults again when loading or collecting objects; SetTblDXCountZero runs
		// only in the second case.
		if (currentFlags.isLoad || currentFlags.getDocxObjects)
		{
			SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxInfo.docxRunPrDefault);
			SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxInfo.docxPrgPrDefault);
			if (!docxInfo.flags.isLoad)
			{
				SetTblDXCountZero(docxTblPr);
			}
		}

		for (int row = rowFirst; row < rowlast + 1; row++)
		{
			for (int cell = 0; cell < docxTableHeight.rows[row].cellsCount; cell++)
			{
				DocxCellHeight cellHeight = docxTableHeight.rows[row].cells[cell];
				// Combines the table-wide border with each cell's own borders, only for the rows
				// laid out above.
				MergeCellBorders(cellHeight, docxTblPr.tableBorder, cellHeight.borders);
			}
		}

		// Clears the paragraph style count before the height is published.
		docxInfo.docxPrgPr.prgStylesCount = 0;
		docxTableHeight.tableHeight = tableHeight;
		docxTableHeight.getTableHeight = false;
		return tableHeight;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsTableStyleRowBandSize(OpenXmlElement element)
	{
		return element is TableStyleRowBandSize;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsTableWidth(OpenXmlElement element)
	{
		return element is TableWidth;
	}

	/// <summary>
	/// Maps each named highlight value to a fixed uint; any value not listed falls back to 65535,
	/// the same as Yellow.
	/// </summary>
	internal static uint GetHighlightColor(HighlightColorValues colorValue)
	{
		switch (colorValue)
		{
			case HighlightColorValues.Black:
				return 0u;
			case HighlightColorValues.Blue:
				return 16711680u;
			case HighlightColorValues.Cyan:
				return 16776960u;
			case HighlightColorValues.Green:
				return 65280u;
			case HighlightColorValues.Magenta:
				return 16711935u;
			case HighlightColorValues.Red:
				return 255u;
			case HighlightColorValues.Yellow:
				return 65535u;
			case HighlightColorValues.White:
				return 16777215u;
			case HighlightColorValues.DarkBlue:
				return 9109504u;
			case HighlightColorValues.DarkCyan:
				return 9145088u;
			case HighlightColorValues.DarkGreen:
				return 25600u;
			case HighlightColorValues.DarkMagenta:
				return 8388736u;
			case HighlightColorValues.DarkRed:
				return 139u;
			case HighlightColorValues.DarkYellow:
				return 32896u;
			case HighlightColorValues.DarkGray:
				return 11119017u;
			case HighlightColorValues.LightGray:
				return 13882323u;
			default:
				return 65535u;
		}
	}

	/// <summary>
	/// Matches only the exact capitalised or all-lowercase name, so "RED" and unknown names return
	/// 0, the same as Black. A null colorValue throws NullReferenceException on the first Equals
	/// call.
	/// </summary>
	internal static uint GetNamedColor(string colorValue)
	{
		if (colorValue.Equals("Black") || colorValue.Equals("black"))
			return 0u;
		if (colorValue.Equals("Silver") || colorValue.Equals("silver"))
			return 12632256u;
		if (colorValue.Equals("Gray") || colorValue.Equals("gray"))
			return 8421504u;
		if (colorValue.Equals("White") || colorValue.Equals("white"))
			return 16777215u;
		if (colorValue.Equals("Maroon") || colorValue.Equals("maroon"))
			return 128u;
		if (colorValue.Equals("Red") || colorValue.Equals("red"))
			return 255u;
		if (colorValue.Equals("Purple") || colorValue.Equals("purple"))
			return 8388736u;
		if (colorValue.Equals("Fuchsia") || colorValue.Equals("fuchsia"))
			return 16711935u;
		if (colorValue.Equals("Green") || colorValue.Equals("green"))
			return 32768u;
		if (colorValue.Equals("Lime") || colorValue.Equals("lime"))
			return 65280u;
		if (colorValue.Equals("Olive") || colorValue.Equals("olive"))
			return 32896u;
		if (colorValue.Equals("Yellow") || colorValue.Equals("yellow"))
			return 65535u;
		if (colorValue.Equals("Navy") || colorValue.Equals("navy"))
			return 8388608u;
		if (colorValue.Equals("Blue") || colorValue.Equals("blue"))
			return 16711680u;
		if (colorValue.Equals("Teal") || colorValue.Equals("teal"))
			return 8421376u;
		if (colorValue.Equals("Aqua") || colorValue.Equals("aqua"))
			return 16776960u;
		return 0u;
	}

	/// <summary>
	/// Text inside a TOC whose shapes use a hyperlink is forced to colour 0. Otherwise, shading
	/// text colour replaces the given colour, and only when neither case holds is color used as
	/// passed. Coordinates are truncated to int, a null spacing array leaves ExtTextOutW at default
	/// character spacing, and its return value is passed straight back.
	/// </summary>
	internal static unsafe int DrawTextRun(DocxInfo docxInfo, HDC__* engineDispatch, DocxRunPr docxRunPr, DocxPrgShapes docxPrgShapes, char* pszWord, int textLen, uint color, double x, double y, tagRECT* dRect, uint options)
	{
		if (docxInfo.docxFieldChar.inTOC && docxPrgShapes != null && docxPrgShapes.useHyperlink)
		{
			color = 0u;
		}
		else if (docxPrgShapes != null && docxPrgShapes.haveShadingText)
		{
			color = docxPrgShapes.ShadingTextColor;
		}
		SetTextColor(engineDispatch, color);
		return ExtTextOutW(engineDispatch, (int)x, (int)y, options, dRect, pszWord, (uint)textLen, null);
	}

	/// <summary>
	/// Returns 1 for a null pointer, or when the first UTF-16 unit's upper byte is zero; 'A' (0x41)
	/// gives 1, while any unit of 256 or more gives 0.
	/// </summary>
	internal static unsafe int IsFirstCharLowByte(char* pszText)
	{
		if (pszText == null)
		{
			return 1;
		}
		return (*(ushort*)pszText & 65280) == 0 ? 1 : 0;
	}

	/// <summary>
	/// Walks element and all its following siblings, passing each Run's first child to ProcessRun
	/// with the shared docxRunPr and skipping non-run siblings. It always returns 1.
	/// </summary>
	internal static int ProcessRuns(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes)
	{
		while (element != null)
		{
			Run run = element as Run;
			if (run != null)
			{
				OpenXmlElement firstChild = run.GetFirstChild<OpenXmlElement>();
				ProcessRun(docxInfo, firstChild, docxPrgShapes, docxInfo.docxRunPr);
			}
			element = element.NextSibling();
		}
		return 1;
	}

	/// <summary>
	/// Does nothing and returns 1 for any element.
	/// </summary>
	internal static int IgnoreElement(DocxInfo docxInfo, OpenXmlElement element)
	{
		return 1;
	}

	/// <summary>
	/// position is the absolute pen location, startPos plus curPos. A hanging or first-line indent
	/// lying past curPos and before the chosen stop wins and is returned offset by startPos, and
	/// hanging is checked first. tabLeader is written only when an explicit stop is found.
	/// </summary>
	internal static unsafe double GetNextTabPosition(DocxInfo docxInfo, double startPos, double curPos, DocxPrgPr docxPrgPr, TabStopLeaderCharValues* tabLeader)
	{
		double position = startPos + curPos;
		DocxPrIndentation indentation;
		double hanging;
		double firstLine;

		DocxPrTabs tabs = docxPrgPr.tabs;
		if (tabs.count > 0)
		{
			DocxTab tab = tabs.first;
			// Takes the first stop strictly past position, so a pen sitting exactly on a stop
			// moves to the next one.
			while (tab != null && tab.tabPos <= position)
			{
				tab = tab.next;
			}
			if (tab != null)
			{
				double tabPos = tab.tabPos;
				indentation = docxPrgPr.indentation;
				hanging = indentation.hanging;
				if (hanging < tabPos && hanging > curPos)
				{
					tabPos = hanging + startPos;
				}
				else
				{
					firstLine = indentation.firstLine;
					if (firstLine < tabPos && firstLine > curPos)
					{
						tabPos = firstLine + startPos;
					}
				}
				if (tab.tabType == TabStopValues.Right || tab.tabType == TabStopValues.End)
				{
					// Sets the flag only; nothing here clears it.
					docxInfo.flags.isRightTab = true;
				}
				if (tabLeader != null)
				{
					*tabLeader = tab.tabLeader;
				}
				return tabPos;
			}
		}

		// Used when there are no explicit stops or none lies past position. With a 720 interval,
		// position 1000 gives (1 + 1) × 720 = 1440, and position 1440 gives 2160. A zero interval
		// makes every result NaN rather than throwing, and the indent checks then never match.
		double defaultTabStop = docxInfo.docxDocSettings.defaultTabStop;
		// the next default stop to the right, from a negative position too
		double nextPos = (Math.Floor(position / defaultTabStop) + 1d) * defaultTabStop;

		indentation = docxPrgPr.indentation;
		hanging = indentation.hanging;
		if (hanging < nextPos && hanging > curPos)
		{
			nextPos = hanging + startPos;
		}
		else
		{
			firstLine = indentation.firstLine;
			if (firstLine < nextPos && firstLine > curPos)
			{
				nextPos = firstLine + startPos;
			}
		}
		return nextPos;
	}

	internal static unsafe void MemorySet(int* dest, int c, ulong count)
	{
		L_MemorySet(dest, c, count);
	}

}
