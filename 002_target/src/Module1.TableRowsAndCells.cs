/*
 * Reads WordprocessingML row and cell properties into a shared DocxTblPr. It also resolves theme
 * colours, counts rows and cells, and layers table-style borders and conditional formatting onto
 * per-cell layout records. The two Read methods walk a sibling chain from a given first element
 * and dispatch on element type. They overwrite fields of docxTblPr.row or docxTblPr.cell, so a
 * later sibling wins over an earlier one for the same field. ApplyCellStyle and MergeCellBorders
 * read the position flags held on the DocxTableHeight rows and cells. They then pull in the
 * table's inside borders, outer borders and style blocks according to those flags.
 */
using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocXFilter;
using ColorScheme = DocumentFormat.OpenXml.Drawing.ColorScheme;


internal partial class Module1
{
	/// <summary>
	/// Walks element and each following sibling, usually the children of a row properties element,
	/// and writes each recognised property into docxTblPr.row. A null element reads nothing. The
	/// method returns 1 in every case.
	/// </summary>
	internal static int ReadTableRowProperties(DocxInfo docxInfo, OpenXmlElement element, DocxTblPr docxTblPr)
	{
		if (element != null)
		{
			do
			{
				// An on/off toggle with no value, or any value but Off, counts as on; only an
				// explicit Off clears isCantSplit.
				if (element is CantSplit)
				{
					CantSplit cantSplit = (CantSplit)element;
					if (cantSplit.Val != null && object.Equals(cantSplit.Val.Value, OnOffOnlyValues.Off))
					{
						docxTblPr.row.isCantSplit = false;
					}
					else
					{
						docxTblPr.row.isCantSplit = true;
					}
				}
				else if (element is GridAfter)
				{
					GridAfter gridAfter = (GridAfter)element;
					if (gridAfter.Val != null)
					{
						docxTblPr.row.gridAfter = gridAfter.Val.Value;
					}
				}
				else if (element is GridBefore)
				{
					GridBefore gridBefore = (GridBefore)element;
					if (gridBefore.Val != null)
					{
						docxTblPr.row.gridBefore = gridBefore.Val.Value;
					}
				}
				else if (element is Hidden)
				{
					Hidden hidden = (Hidden)element;
					if (hidden.Val != null)
					{
						docxTblPr.row.isHidden = OnOffValue.ToBoolean(hidden.Val);
					}
				}
				else if (element is TableJustification)
				{
					TableJustification trJc = (TableJustification)element;
					if (trJc.Val != null)
					{
						docxTblPr.row.align = trJc.Val.Value;
					}
				}
				else if (element is TableCellSpacing)
				{
					TableCellSpacing tableCellSpacing = (TableCellSpacing)element;
					// Both the type and the width must be present; otherwise the row keeps its
					// earlier cell spacing.
					if (tableCellSpacing.Type != null && tableCellSpacing.Width != null)
					{
						docxTblPr.row.cellSpacing = TableColWidthToDXPerc(docxInfo, tableCellSpacing.Type.Value, CIntFromExtantion(tableCellSpacing.Width.Value));
					}
				}
				else if (element is ConditionalFormatStyle)
				{
					// The row's cnfStyle object is filled in place rather than replaced.
					GetConditionalFormatStyle(docxInfo, element, docxTblPr.row.cnfStyle);
				}
				else if (element is TableRowHeight)
				{
					TableRowHeight tableRowHeight = (TableRowHeight)element;
					// A missing or zero height leaves height.value as it was, so a zero entry
					// never wipes an earlier height.
					if ((tableRowHeight.Val?.Value ?? 0U) != 0U)
					{
						docxTblPr.row.height.value = DXFromEU(docxInfo.pageDPI, (int)tableRowHeight.Val.Value);
					}
					// An explicit height rule always wins. A nonzero height with no rule is
					// treated as Exact. Example: val 400 and no rule sets value to
					// DXFromEU(pageDPI, 400) and rule to Exact; val 0 and no rule changes neither
					// field.
					if (tableRowHeight.HeightType != null)
					{
						docxTblPr.row.height.rule = tableRowHeight.HeightType.Value;
					}
					else if ((tableRowHeight.Val?.Value ?? 0U) != 0U)
					{
						docxTblPr.row.height.rule = HeightRuleValues.Exact;
					}
				}
				else if (element is TableRowPropertiesChange)
				{
					// The tracked change's earlier properties are read recursively into the same
					// docxTblPr at the change element's position. Siblings after it overwrite
					// those values, and they overwrite siblings before it.
					TableRowPropertiesChange tableRowPropertiesChange = (TableRowPropertiesChange)element;
					if (tableRowPropertiesChange.PreviousTableRowProperties != null)
					{
						OpenXmlElement firstChild = tableRowPropertiesChange.PreviousTableRowProperties.GetFirstChild<OpenXmlElement>();
						ReadTableRowProperties(docxInfo, firstChild, docxTblPr);
					}
				}
				else if (element is WidthAfterTableRow)
				{
					WidthAfterTableRow widthAfterTableRow = (WidthAfterTableRow)element;
					if (widthAfterTableRow.Type != null && widthAfterTableRow.Width != null)
					{
						docxTblPr.row.widthAfter = TableColWidthToDXPerc(docxInfo, widthAfterTableRow.Type.Value, CIntFromExtantion(widthAfterTableRow.Width.Value));
					}
				}
				else if (element is WidthBeforeTableRow)
				{
					WidthBeforeTableRow widthBeforeTableRow = (WidthBeforeTableRow)element;
					if (widthBeforeTableRow.Type != null && widthBeforeTableRow.Width != null)
					{
						docxTblPr.row.widthBefore = TableColWidthToDXPerc(docxInfo, widthBeforeTableRow.Type.Value, CIntFromExtantion(widthBeforeTableRow.Width.Value));
					}
				}
				else
				{
					IgnoreUnknownProperty(docxInfo, element);
				}
				element = element.NextSibling();
			}
			while (element != null);
		}
		return 1;
	}

	/// <summary>
	/// Maps a theme colour name to its colour-scheme entry and returns the first usable child
	/// colour: an sRGB hex value, or a system colour's LastColor. Either is parsed by LongFromHtml
	/// with 0xffffff as the fallback. With no theme colour scheme, or a name that
	/// GetThemeColorElement doesn't map, the result is 0xffffff.
	/// </summary>
	internal static uint GetThemeColor(DocxInfo docxInfo, string themeColor)
	{
		if (docxInfo.docPart.ThemePart?.Theme.ThemeElements.ColorScheme != null)
		{
			ColorScheme colorScheme = docxInfo.docPart.ThemePart.Theme.ThemeElements.ColorScheme;
			OpenXmlCompositeElement namedColor = GetThemeColorElement(colorScheme, themeColor);
			if (colorScheme != null && namedColor != null)
			{
				// Children are scanned in order and the first match returns. An entry with neither
				// an sRGB nor a system colour child falls through to 0xffffff.
				for (OpenXmlElement openXmlElement = namedColor.GetFirstChild<OpenXmlElement>(); openXmlElement != null; openXmlElement = openXmlElement.NextSibling())
				{
					if (openXmlElement is DocumentFormat.OpenXml.Drawing.RgbColorModelHex && ((DocumentFormat.OpenXml.Drawing.RgbColorModelHex)openXmlElement).Val != null)
					{
						return LongFromHtml(((DocumentFormat.OpenXml.Drawing.RgbColorModelHex)openXmlElement).Val.Value, 0xffffffU);
					}
					if (openXmlElement is DocumentFormat.OpenXml.Drawing.SystemColor && ((DocumentFormat.OpenXml.Drawing.SystemColor)openXmlElement).LastColor != null)
					{
						return LongFromHtml(((DocumentFormat.OpenXml.Drawing.SystemColor)openXmlElement).LastColor.Value, 0xffffffU);
					}
				}
			}
		}
		return 0xffffffU;
	}

	/// <summary>
	/// Same sibling walk as ReadTableRowProperties, but writes into docxTblPr.cell. A null element
	/// reads nothing, and the method always returns 1.
	/// </summary>
	internal static int ReadTableCellProperties(DocxInfo docxInfo, OpenXmlElement element, DocxTblPr docxTblPr)
	{
		if (element != null)
		{
			do
			{
				if (element is GridSpan)
				{
					GridSpan gridSpan = (GridSpan)element;
					if (gridSpan.Val != null)
					{
						docxTblPr.cell.gridSpan = gridSpan.Val.Value;
					}
				}
				else if (element is HorizontalMerge)
				{
					HorizontalMerge horizontalMerge = (HorizontalMerge)element;
					if (horizontalMerge.Val != null)
					{
						docxTblPr.cell.horMergedCell = horizontalMerge.Val.Value;
					}
				}
				else if (element is NoWrap)
				{
					NoWrap noWrap = (NoWrap)element;
					// Same on/off rule as CantSplit: only an explicit Off gives false.
					if (noWrap.Val != null && object.Equals(noWrap.Val.Value, OnOffOnlyValues.Off))
					{
						docxTblPr.cell.noWrap = false;
					}
					else
					{
						docxTblPr.cell.noWrap = true;
					}
				}
				else if (element is TableCellBorders)
				{
					TableCellBorders tableCellBorders = (TableCellBorders)element;
					// Borders and margins hand the container's first child to a helper, which
					// fills the cell's existing borders or cellMargin object.
					OpenXmlElement firstChild = tableCellBorders.GetFirstChild<OpenXmlElement>();
					GetTableBorders(docxInfo, firstChild, docxTblPr.cell.borders);
				}
				else if (element is TableCellFitText)
				{
					TableCellFitText tableCellFitText = (TableCellFitText)element;
					if (tableCellFitText.Val != null && object.Equals(tableCellFitText.Val.Value, OnOffOnlyValues.Off))
					{
						docxTblPr.cell.isFitText = false;
					}
					else
					{
						docxTblPr.cell.isFitText = true;
					}
				}
				else if (element is TableCellMargin)
				{
					TableCellMargin tableCellMargin = (TableCellMargin)element;
					OpenXmlElement firstChild = tableCellMargin.GetFirstChild<OpenXmlElement>();
					GetCellMargins(docxInfo, firstChild, docxTblPr.cell.cellMargin);
				}
				else if (element is ConditionalFormatStyle)
				{
					GetConditionalFormatStyle(docxInfo, element, docxTblPr.cell.cnfStyle);
				}
				else if (element is TableCellVerticalAlignment)
				{
					TableCellVerticalAlignment tableCellVerticalAlignment = (TableCellVerticalAlignment)element;
					if (tableCellVerticalAlignment.Val != null)
					{
						docxTblPr.cell.align = tableCellVerticalAlignment.Val.Value;
					}
				}
				else if (element is TableCellWidth)
				{
					TableCellWidth tableCellWidth = (TableCellWidth)element;
					if (tableCellWidth.Type != null && tableCellWidth.Width != null)
					{
						docxTblPr.cell.width = TableColWidthToDXPerc(docxInfo, tableCellWidth.Type.Value, CIntFromExtantion(tableCellWidth.Width.Value));
					}
				}
				else if (element is TextDirection)
				{
					TextDirection textDirection = (TextDirection)element;
					if (textDirection.Val != null)
					{
						docxTblPr.cell.textDirection = textDirection.Val.Value;
					}
				}
				else if (element is VerticalMerge)
				{
					VerticalMerge verticalMerge = (VerticalMerge)element;
					if (verticalMerge.Val != null)
					{
						docxTblPr.cell.verMergedCell = verticalMerge.Val.Value;
					}
				}
				else if (element is Shading)
				{
					Shading shading = (Shading)element;
					if (shading.Fill != null)
					{
						// Case one is fill and colour both lowercase "auto". There, Solid parses
						// the fill with fallback 0, any pattern other than Clear or Nil uses
						// fallback 14803425, and Clear or Nil sets nothing. For example, fill
						// "auto", colour "auto" and pattern Clear leave haveShading unchanged.
						if (shading.Fill.Value.Equals("auto") && shading.Color != null && shading.Color.Value.Equals("auto"))
						{
							ShadingPatternValues shadingPatternValues = shading.Val;
							if (shadingPatternValues == ShadingPatternValues.Solid)
							{
								docxTblPr.cell.shadingBackgroundColor = LongFromHtml(shading.Fill.Value, 0U);
								docxTblPr.cell.haveShading = true;
							}
							else if (shadingPatternValues != ShadingPatternValues.Clear && shadingPatternValues != ShadingPatternValues.Nil)
							{
								docxTblPr.cell.shadingBackgroundColor = LongFromHtml(shading.Fill.Value, 14803425U);
								docxTblPr.cell.haveShading = true;
							}
						}
						else if (!shading.Fill.Value.Equals("auto") && !shading.Fill.Value.Equals("Auto"))
						{
							docxTblPr.cell.shadingBackgroundColor = LongFromHtml(shading.Fill.Value, 16777215U);
							docxTblPr.cell.haveShading = true;
						}
					}
					// The pattern colour is taken only from an explicit non-auto colour, and it
					// doesn't set haveShading.
					if (shading.Color != null && !shading.Color.Value.Equals("auto") && !shading.Color.Value.Equals("Auto"))
					{
						docxTblPr.cell.shadingPatternColor = LongFromHtml(shading.Color.Value, 16777215U);
					}
					// Only a theme fill named "text2" is resolved. Through GetThemeColor it maps
					// to the scheme's Dark2Color and is stored as the shading text colour. Other
					// theme fill names are ignored here.
					if (shading.ThemeFill != null && shading.ThemeFill.InnerText.Equals("text2"))
					{
						docxTblPr.cell.shadingTextColor = GetThemeColor(docxInfo, shading.ThemeFill.InnerText);
						docxTblPr.cell.haveShadingText = true;
					}
				}
				else
				{
					IgnoreUnknownProperty(docxInfo, element);
				}
				element = element.NextSibling();
			}
			while (element != null);
		}
		return 1;
	}

	/// <summary>
	/// Counts TableCell and SdtCell elements from element onward among its siblings. Each SdtCell
	/// counts as one, without looking inside it. A null element gives 0.
	/// </summary>
	internal static int CountTableCells(OpenXmlElement element)
	{
		int num = 0;
		if (element != null)
		{
			do
			{
				if (element is TableCell)
				{
					num++;
				}
				else if (element is SdtCell)
				{
					num++;
				}
				element = element.NextSibling();
			}
			while (element != null);
		}
		return num;
	}

	/// <summary>
	/// First copies the table's inside-horizontal border onto the cell's top and bottom, and its
	/// inside-vertical border onto left and right. Then, for each style block that matches the
	/// cell's position, it calls processTableStyleCnf. The fixed order is vertical bands,
	/// horizontal bands, first and last column, first and last row, then the four corners, so
	/// reordering changes which block reaches processTableStyleCnf last. The method always returns
	/// 1.
	/// </summary>
	internal static int ApplyCellStyle(DocxInfo docxInfo, DocxTableHeight docxTableHeight, DocxTblPr docxTblPr, int row, int cell)
	{
		DocxTableBorderValues insideHor = docxTblPr.tableBorder.insideHor;
		if (insideHor.haveBorder)
		{
			insideHor.CopyTo(docxTableHeight.rows[row].cells[cell].borders.top);
			docxTblPr.tableBorder.insideHor.CopyTo(docxTableHeight.rows[row].cells[cell].borders.bottom);
		}
		DocxTableBorderValues insideVer = docxTblPr.tableBorder.insideVer;
		if (insideVer.haveBorder)
		{
			insideVer.CopyTo(docxTableHeight.rows[row].cells[cell].borders.left);
			docxTblPr.tableBorder.insideVer.CopyTo(docxTableHeight.rows[row].cells[cell].borders.right);
		}
		DocxTableStylePropertitesList tblStylePr = docxTblPr.tblStylePr;
		// Without a table style, only the inside borders are applied.
		if (tblStylePr != null)
		{
			// A vertical band needs four things: the cell's position flag, a band block in the
			// style, banding not switched off by tableLook, and the matching flag in the cell's
			// own cnfStyle.
			if (docxTableHeight.rows[row].cells[cell].cellFlags.band1Ver && tblStylePr.band1Vert != null && !docxTblPr.tableLook.noVBand)
			{
				if (docxTblPr.cell.cnfStyle.band1Vert)
				{
					processTableStyleCnf(docxInfo, tblStylePr.band1Vert, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			if (docxTableHeight.rows[row].cells[cell].cellFlags.band2Ver)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.band2Vert != null && !docxTblPr.tableLook.noVBand && docxTblPr.cell.cnfStyle.band2Vert)
				{
					processTableStyleCnf(docxInfo, tblStylePr.band2Vert, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			// Horizontal bands are checked against the row's cnfStyle, not the cell's.
			if (docxTableHeight.rows[row].rowFlags.band1Hor)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.band1Horz != null && !docxTblPr.tableLook.noHBand && docxTblPr.row.cnfStyle.band1Horz)
				{
					processTableStyleCnf(docxInfo, tblStylePr.band1Horz, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			if (docxTableHeight.rows[row].rowFlags.band2Hor)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.band2Horz != null && !docxTblPr.tableLook.noHBand && docxTblPr.row.cnfStyle.band2Horz)
				{
					processTableStyleCnf(docxInfo, tblStylePr.band2Horz, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			// First and last column or row blocks need the position flag, the style block and the
			// matching tableLook switch. The cnfStyle isn't consulted for these.
			if (docxTableHeight.rows[row].cells[cell].cellFlags.firstCol)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.firstCol != null && docxTblPr.tableLook.firstColumn)
				{
					processTableStyleCnf(docxInfo, tblStylePr.firstCol, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			if (docxTableHeight.rows[row].cells[cell].cellFlags.lastCol)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.lastCol != null && docxTblPr.tableLook.lastColumn)
				{
					processTableStyleCnf(docxInfo, tblStylePr.lastCol, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			if (docxTableHeight.rows[row].rowFlags.firstRow)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.firstRow != null && docxTblPr.tableLook.firstRow)
				{
					processTableStyleCnf(docxInfo, tblStylePr.firstRow, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			if (docxTableHeight.rows[row].rowFlags.lastRow)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.lastRow != null && docxTblPr.tableLook.lastRow)
				{
					processTableStyleCnf(docxInfo, tblStylePr.lastRow, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			// Corner blocks depend only on the position flag and on whether the style defines the
			// block; tableLook isn't checked.
			if (docxTableHeight.rows[row].cells[cell].cellFlags.neCell)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.neCell != null)
				{
					processTableStyleCnf(docxInfo, tblStylePr.neCell, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			if (docxTableHeight.rows[row].cells[cell].cellFlags.nwCell)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.nwCell != null)
				{
					processTableStyleCnf(docxInfo, tblStylePr.nwCell, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			if (docxTableHeight.rows[row].cells[cell].cellFlags.seCell)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.seCell != null)
				{
					processTableStyleCnf(docxInfo, tblStylePr.seCell, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
			if (docxTableHeight.rows[row].cells[cell].cellFlags.swCell)
			{
				tblStylePr = docxTblPr.tblStylePr;
				if (tblStylePr.swCell != null)
				{
					processTableStyleCnf(docxInfo, tblStylePr.swCell, 0, docxInfo.docxPrgPrDefault, docxInfo.docxRunPrDefault, docxTblPr);
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// Counts TableRow elements among element and its following siblings, visiting at most
	/// childLast minus childFirst elements. Example: childFirst 2 and childLast 5 visit three
	/// elements, with num2 going 3, 4, 5 and the loop breaking at 5. When childFirst is not below
	/// childLast, the result is 0.
	/// </summary>
	internal static int CountTableRows(OpenXmlElement element, int childFirst, int childLast)
	{
		int num = 0;
		int num2 = childFirst;
		if (childFirst < childLast)
		{
			while (element != null)
			{
				if (element is TableRow)
				{
					num++;
				}
				element = element.NextSibling();
				num2++;
				if (num2 >= childLast)
				{
					break;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Builds each side of a new border set and hands it to SetTblBorderAttribsFromTblBorder
	/// together with cellBorder. A side first gets the table's inside border. The table's outer
	/// edge replaces it where the cell lies on the first or last row or column. The cell's own
	/// border replaces both wherever it has haveBorder. Example: a first-row, first-column cell
	/// with only its own bottom border ends with table top, table left, inside-vertical right, and
	/// its own bottom.
	/// </summary>
	internal static void MergeCellBorders(DocxCellHeight cell, DocxTableBorder tableBorder, DocxTableBorder cellBorder)
	{
		DocxTableBorder docxTableBorder = new DocxTableBorder();
		// If the table has no borders, only the cell's own sides fill the new set.
		if (tableBorder.haveBorders)
		{
			SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.top, tableBorder.insideHor);
			SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.left, tableBorder.insideVer);
			SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.right, tableBorder.insideVer);
			SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.bottom, tableBorder.insideHor);
			if (cell.rowFlags.firstRow)
			{
				SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.top, tableBorder.top);
			}
			if (cell.rowFlags.lastRow)
			{
				SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.bottom, tableBorder.bottom);
			}
			if (cell.cellFlags.firstCol)
			{
				SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.left, tableBorder.left);
			}
			if (cell.cellFlags.lastCol)
			{
				SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.right, tableBorder.right);
			}
		}
		DocxTableBorderValues top = cellBorder.top;
		if (top.haveBorder)
		{
			SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.top, top);
		}
		DocxTableBorderValues left = cellBorder.left;
		if (left.haveBorder)
		{
			SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.left, left);
		}
		DocxTableBorderValues right = cellBorder.right;
		if (right.haveBorder)
		{
			SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.right, right);
		}
		DocxTableBorderValues bottom = cellBorder.bottom;
		if (bottom.haveBorder)
		{
			SetTblBorderValuesAttribsFromTblBorderValues(docxTableBorder.bottom, bottom);
		}
		SetTblBorderAttribsFromTblBorder(cellBorder, docxTableBorder);
	}
}

internal partial class Module1
{
	// the colour scheme's element a theme colour name (w:themeColor, w:themeFill) stands for
	internal static OpenXmlCompositeElement GetThemeColorElement(ColorScheme colorScheme, string themeColor)
	{
		// The text and background aliases share the dark and light slots: text1 and dark1 give
		// Dark1Color, for example. Any other name, including a case variant, returns null, so
		// GetThemeColor falls back to 0xffffff.
		switch (themeColor)
		{
			case "dark1": case "text1": return colorScheme.Dark1Color;
			case "light1": case "background1": return colorScheme.Light1Color;
			case "dark2": case "text2": return colorScheme.Dark2Color;
			case "light2": case "background2": return colorScheme.Light2Color;
			case "accent1": return colorScheme.Accent1Color;
			case "accent2": return colorScheme.Accent2Color;
			case "accent3": return colorScheme.Accent3Color;
			case "accent4": return colorScheme.Accent4Color;
			case "accent5": return colorScheme.Accent5Color;
			case "accent6": return colorScheme.Accent6Color;
			case "hyperlink": return colorScheme.Hyperlink;
			case "followedHyperlink": return colorScheme.FollowedHyperlinkColor;
			default: return null;
		}
	}
}
