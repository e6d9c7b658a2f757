/*
 * Lays out Word document content read through the OpenXml SDK. It computes paragraph indents and
 * line heights under the line-spacing rules, border rectangles that can span runs of paragraphs
 * with matching borders, table row offsets, and drawing and picture properties. Paragraph borders
 * are first typed by GetParagraphBorderList and CheckParagraphBorder. GetStyleBorderRect then uses
 * those types, with SearchExitingPrgBorder, to merge the heights of a bordered group. Line records
 * form a linked list in docxInfo.docxPrgLinePr: SetPrgLinePrList clears it, SetPositionalTabProp
 * appends to it, and SetPrgNextPos sums its spaced heights. Several methods change shared DocxInfo
 * state such as curSectPr, flags and childElementsCount.
 */
using System;
using DocXFilter;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

internal partial class Module1
{
	/// <summary>
	/// Returns the indent at which a line starts. For a first line, indentType 2 subtracts the
	/// hanging indent and indentType 1 adds the firstLine indent; any other type leaves the base
	/// indent as it is. Example: left 720, hanging 360, on a first line gives 360.
	/// </summary>
	internal static double GetIndentationWidth(DocxInfo docxInfo, DocxPrgPr docxPrgPr)
	{
		double num;
		// When textDirection is set, the indent is taken from the right side instead of the left.
		if (docxPrgPr.textDirection)
		{
			num = (double)docxPrgPr.indentation.right;
		}
		else
		{
			num = (double)docxPrgPr.indentation.left;
		}
		if (docxInfo.controls.isFirstLine)
		{
			switch (docxPrgPr.indentation.indentType)
			{
			case 2:
				num -= (double)docxPrgPr.indentation.hanging;
				break;
			case 1:
				num += (double)docxPrgPr.indentation.firstLine;
				break;
			}
		}
		return num;
	}

	/// <summary>
	/// Walks backward from currEle to the nearest entry typed ENTERING and returns its index. It
	/// stops at index 0 if none is found, and returns currEle unchanged when currEle is 0 or below.
	/// Example: for types [NONE, ENTERING, EXITING, ENTERING_AND_EXITING], starting at 3, it checks
	/// 3 and 2, then stops at 1.
	/// </summary>
	internal static int SearchExitingPrgBorder(DocxParagraphBorderList paragraphBorderList, int currEle)
	{
		int i = currEle;
		if (currEle > 0)
		{
			while (paragraphBorderList.prgBdrs[i].type != DocxParagraphBorderType.DOCX_PARAGRAPH_BORDER_ENTERING)
			{
				i--;
				if (i <= 0)
				{
					break;
				}
			}
		}
		return i;
	}

	/// <summary>
	/// Fills rectDim with the border box for the current paragraph and returns 1. It returns 0
	/// without writing rectDim when the paragraph is bordered but does not continue a group.
	/// </summary>
	internal static int GetStyleBorderRect(DocxInfo docxInfo, DocxPrgPr docxPrgPr, double xPos, double yPos, DocxParagraphBorderList paragraphBorderList, RectDimensions rectDim)
	{
		double x = xPos;
		double y = yPos;
		double rectWidth = GetColumnWidth(docxInfo);
		// With any line rule other than Auto, the height is recomputed from the current line
		// record, so Exact or minimum spacing applies.
		double rectHeight = docxInfo.docxPrgLinePr.prgHeight;
		if (!Equals(docxPrgPr.spacing.lineRule, LineSpacingRuleValues.Auto))
		{
			rectHeight = Module1.SetPrgHeightFromLineSpacing(docxInfo, docxPrgPr, docxInfo.docxPrgLinePr.curr);
		}
		if (paragraphBorderList != null)
		{
			// Only a bordered entry records its own geometry; an entry typed NONE skips straight
			// to the border-space adjustments.
			if (paragraphBorderList.prgBdrs[paragraphBorderList.currElement].type != DocxParagraphBorderType.DOCX_PARAGRAPH_BORDER_NONE)
			{
				int currEle = paragraphBorderList.currElement;
				DocxPrgBdr docxPrgBdr = paragraphBorderList.prgBdrs[currEle];
				// Stores this paragraph's height and position in its list entry, so a later
				// paragraph in the same group can add them up.
				docxPrgBdr.bdrHeight = rectHeight;
				docxPrgBdr.xPos = xPos;
				docxPrgBdr.yPos = yPos;
				docxPrgBdr = paragraphBorderList.prgBdrs[currEle];
				// Adds the after-spacing to the stored height, scaled down by 20 before
				// DXFromTWips, the same way SetPrgHeightFromLineSpacing scales spacing.line.
				docxPrgBdr.bdrHeight = Module1.DXFromTWips(docxInfo.docxPrgPr.spacing.after / 10 / 2, docxInfo.pageDPI) + docxPrgBdr.bdrHeight;
				if (docxPrgBdr.type != DocxParagraphBorderType.DOCX_PARAGRAPH_BORDER_ENTERING_AND_EXITING)
				{
					return 0;
				}
				// A continuation paragraph is drawn as one box from the group's first entry: the
				// origin comes from that entry. Every entry from there up to the current one adds
				// its stored height, which includes its after-spacing. Example: earlier heights of
				// 30 and 25 plus a current height of 20 give 75.
				int startIndex = Module1.SearchExitingPrgBorder(paragraphBorderList, currEle);
				DocxPrgBdr docxPrgBdr2 = paragraphBorderList.prgBdrs[startIndex];
				x = docxPrgBdr2.xPos;
				y = docxPrgBdr2.yPos;
				for (int i = startIndex; i < currEle; i++)
				{
					docxPrgBdr = paragraphBorderList.prgBdrs[i];
					rectHeight = docxPrgBdr.bdrHeight + rectHeight;
				}
			}
		}
		// Border spaces are in points, and multiplying by pageDPI/72 converts them to device
		// units. For example, 4 pt at 96 DPI is about 5.33. The top and left spaces move the
		// origin outward, while the right and bottom spaces grow the size.
		DocxPrBorders prgBorders = docxPrgPr.prgBorders;
		if (prgBorders.top.haveBorder != 0)
		{
			y -= prgBorders.top.space * docxInfo.pageDPI / 72.0;
		}
		if (prgBorders.left.haveBorder != 0)
		{
			x -= prgBorders.left.space * docxInfo.pageDPI / 72.0;
		}
		if (prgBorders.right.haveBorder != 0)
		{
			rectWidth = prgBorders.right.space * docxInfo.pageDPI / 72.0 + rectWidth;
		}
		if (prgBorders.bottom.haveBorder != 0)
		{
			rectHeight = prgBorders.bottom.space * docxInfo.pageDPI / 72.0 + rectHeight;
		}
		rectDim.x = x;
		rectDim.y = y;
		rectDim.width = rectWidth;
		rectDim.height = rectHeight;
		return 1;
	}

	/// <summary>
	/// Offsets cell content vertically within its row. Example: a row of 100 with content of 60
	/// gives 20 for Center, 40 for Bottom, and 0 for Top or any other value.
	/// </summary>
	internal static double GetRowShift(TableVerticalAlignmentValues align, double rowHeight, double cellContentHeight)
	{
		switch (align)
		{
		case TableVerticalAlignmentValues.Center:
			return (rowHeight - cellContentHeight) * 0.5;
		case TableVerticalAlignmentValues.Bottom:
			return rowHeight - cellContentHeight;
		default:
			return 0.0;
		}
	}

	// where a row starts in the column: at the table's indent, or placed by its alignment (the row's w:jc over the table's)
	internal static double GetRowPosX(DocxInfo docxInfo, DocxTblPr docxTblPr, DocxRowHeight rowHeight)
	{
		// The row width is the sum of its cell widths. The column table is indexed with curCol -
		// 1, so curCol counts from 1.
		DocxSectCols cols = docxInfo.curSectPr.columns;
		double width = 0.0;
		for (int cell = 0; cell < rowHeight.cellsCount; cell++)
		{
			width += rowHeight.cells[cell].cellWidth;
		}
		switch (rowHeight.align)
		{
		case TableRowAlignmentValues.Center:
			// Example: a column 600 wide with cells totalling 400 gives 100 when centred and 200
			// when right-aligned; only the default case uses tableIndent.
			return (cols.col[cols.curCol - 1].width - width) * 0.5;
		case TableRowAlignmentValues.Right:
			return cols.col[cols.curCol - 1].width - width;
		default:
			return docxTblPr.tableIndent;
		}
	}

	/// <summary>
	/// Starts at the body's first child and steps over firstElement siblings, returning the element
	/// at that index, or null if the body is shorter. Each skipped paragraph whose pPr holds a
	/// sectPr advances docxInfo.curSectPr by one section. The returned element itself is not
	/// examined, so firstElement 0 changes nothing.
	/// </summary>
	internal static OpenXmlElement MoveToFirstDocxElementOnPage(DocxInfo docxInfo, int firstElement)
	{
		OpenXmlElement openXmlElement = docxInfo.docPart.Document.Body.GetFirstChild<OpenXmlElement>();
		for (int i = 0; i < firstElement; i++)
		{
			if (openXmlElement == null)
			{
				return null;
			}
			if (openXmlElement as Paragraph != null)
			{
				OpenXmlElement child = openXmlElement.GetFirstChild<OpenXmlElement>();
				if (child != null)
				{
					do
					{
						if (child as ParagraphProperties != null)
						{
							OpenXmlElement pPrChild = child.GetFirstChild<OpenXmlElement>();
							if (pPrChild != null)
							{
								do
								{
									if (pPrChild as SectionProperties != null)
									{
										DocxSectPr curSectPr = docxInfo.curSectPr;
										// At the last section, curSectPr stays where it is instead
										// of becoming null.
										if (curSectPr.next != null)
										{
											docxInfo.curSectPr = curSectPr.next;
										}
									}
									pPrChild = pPrChild.NextSibling();
								}
								while (pPrChild != null);
							}
						}
						child = child.NextSibling();
					}
					while (child != null);
				}
			}
			openXmlElement = openXmlElement.NextSibling();
		}
		return openXmlElement;
	}

	/// <summary>
	/// Steps over firstElement siblings starting from element, at the level of a paragraph's
	/// children. It does not change curSectPr; it only raises flags.getNextSectPr when a skipped
	/// pPr inside a Paragraph holds a sectPr. The flag is never cleared here.
	/// </summary>
	internal static OpenXmlElement MoveToFirstDocxElementWithNewSectPr(DocxInfo docxInfo, OpenXmlElement element, int firstElement)
	{
		for (int i = 0; i < firstElement; i++)
		{
			if (element == null)
			{
				return null;
			}
			if (element.Parent as Paragraph != null && element as ParagraphProperties != null)
			{
				OpenXmlElement openXmlElement = element.GetFirstChild<OpenXmlElement>();
				if (openXmlElement != null)
				{
					do
					{
						if (openXmlElement as SectionProperties != null)
						{
							docxInfo.flags.getNextSectPr = true;
						}
						openXmlElement = openXmlElement.NextSibling();
					}
					while (openXmlElement != null);
				}
			}
			element = element.NextSibling();
		}
		return element;
	}

	/// <summary>
	/// Starts a fresh line list for a paragraph. It carries the source's current style,
	/// after-spacing and contextual-spacing flag into the destination's prev fields, with a null
	/// source meaning there is no previous paragraph. The copies happen before the clears, so
	/// passing the same object as source and destination still keeps its previous values.
	/// </summary>
	internal static void SetPrgLinePrList(DocXFilter.DocxPrgLinePrLinkList docxPrgLinePrDes, DocXFilter.DocxPrgLinePrLinkList docxPrgLinePrSrc, double logicalWidth)
	{
		if (docxPrgLinePrSrc != null)
		{
			docxPrgLinePrDes.prevPrgStyle = docxPrgLinePrSrc.currPrgStyle;
			docxPrgLinePrDes.prevPrgSpacingAfter = docxPrgLinePrSrc.currPrgSpacingAfter;
			docxPrgLinePrDes.prevPrgContextualSpacing = docxPrgLinePrSrc.currPrgContextualSpacing;
		}
		else
		{
			docxPrgLinePrDes.prevPrgStyle = null;
			docxPrgLinePrDes.prevPrgSpacingAfter = 0.0;
			docxPrgLinePrDes.prevPrgContextualSpacing = false;
		}
		docxPrgLinePrDes.prgWidth = logicalWidth;
		docxPrgLinePrDes.first = null;
		docxPrgLinePrDes.last = null;
		docxPrgLinePrDes.nextIndex = 0;
		docxPrgLinePrDes.linesCount = 0;
		docxPrgLinePrDes.prgHeight = 0.0;
		docxPrgLinePrDes.currPrgSpacingAfter = 0.0;
		docxPrgLinePrDes.currPrgSpacingBefore = 0.0;
		docxPrgLinePrDes.currPrgContextualSpacing = false;
	}

	internal static double SetPrgHeightFromLineSpacing(DocxInfo docxInfo, DocxPrgPr docxPrgPr, DocxPrgLinePr docxPrgLinePr)
	{
		double height = docxPrgLinePr.lineHeight;
		if (Equals(docxPrgPr.spacing.lineRule, LineSpacingRuleValues.Auto))
		{
			if (docxPrgPr.spacing.line != 0)
			{
				double textHeight = docxPrgLinePr.textHeight;
				height = (double)docxPrgPr.spacing.line / 240.0 * textHeight - textHeight + height;
			}
			docxPrgLinePr.lineSpacing = height - docxPrgLinePr.lineHeight;
		}
		else
		{
			// Exact spacing replaces the natural height. Any other non-Auto rule acts as a minimum
			// and only raises it. lineSpacing is updated only in the Auto branch.
			double spacingHeight = Module1.DXFromTWips(docxPrgPr.spacing.line / 10 / 2, docxInfo.pageDPI);
			if (Equals(docxPrgPr.spacing.lineRule, LineSpacingRuleValues.Exact))
			{
				height = spacingHeight;
			}
			else
			{
				if (height < spacingHeight)
				{
					height = spacingHeight;
				}
			}
		}
		return height;
	}

	/// <summary>
	/// Returns 1 when two border sides share color, width and type; space and other fields are not
	/// compared.
	/// </summary>
	internal static int CheckBordersPrg(DocxPrBorder boder1, DocxPrBorder boder2)
	{
		if (boder1.color == boder2.color && boder1.width == boder2.width && boder1.type == boder2.type)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Needs count of at least 1, because it reads the previous entry. If all four sides match the
	/// previous paragraph, the current entry becomes ENTERING_AND_EXITING. The previous entry
	/// becomes ENTERING if it was NONE and EXITING otherwise. For three matching paragraphs that
	/// start as NONE, this yields [ENTERING, EXITING, ENTERING_AND_EXITING]. Any mismatch leaves
	/// both entries untouched, and the method always returns 1.
	/// </summary>
	internal static int CheckParagraphBorder(DocxPrgBdr[] prgBdrs, int count)
	{
		DocxPrBorders bdr = prgBdrs[count].bdr;
		DocxPrgBdr docxPrgBdr = prgBdrs[count - 1];
		DocxPrBorders bdr2 = docxPrgBdr.bdr;
		if (Module1.CheckBordersPrg(bdr2.bottom, bdr.bottom) != 0 && Module1.CheckBordersPrg(bdr2.right, bdr.right) != 0 && Module1.CheckBordersPrg(bdr2.left, bdr.left) != 0 && Module1.CheckBordersPrg(bdr2.top, bdr.top) != 0)
		{
			if (docxPrgBdr.type == DocxParagraphBorderType.DOCX_PARAGRAPH_BORDER_NONE)
			{
				docxPrgBdr.type = DocxParagraphBorderType.DOCX_PARAGRAPH_BORDER_ENTERING;
				prgBdrs[count].type = DocxParagraphBorderType.DOCX_PARAGRAPH_BORDER_ENTERING_AND_EXITING;
			}
			else
			{
				docxPrgBdr.type = DocxParagraphBorderType.DOCX_PARAGRAPH_BORDER_EXITING;
				prgBdrs[count].type = DocxParagraphBorderType.DOCX_PARAGRAPH_BORDER_ENTERING_AND_EXITING;
			}
		}
		return 1;
	}

	internal static int GetParagraphBorderList(DocxInfo docxInfo, OpenXmlElement element, int firstElement, int lastElement, DocxParagraphBorderList paragraphBorderList)
	{
		// Allocates one slot per element in [firstElement, lastElement). Slot num matches element
		// firstElement + num, and a lastElement below firstElement makes the allocation throw.
		paragraphBorderList.prgBdrs = new DocxPrgBdr[lastElement - firstElement];
		int num = 0;
		if (firstElement < lastElement)
		{
			while (element != null)
			{
				// Every visited element gets an entry, including non-paragraphs, so slot indices
				// stay aligned with element positions. Slots past the last sibling stay null.
				paragraphBorderList.prgBdrs[num] = new DocxPrgBdr();
				if (element as Paragraph != null)
				{
					bool flag = false;
					OpenXmlElement openXmlElement = element.GetFirstChild<OpenXmlElement>();
					if (openXmlElement != null)
					{
						while (!flag)
						{
							if (openXmlElement as ParagraphProperties != null)
							{
								OpenXmlElement pPrChild = openXmlElement.GetFirstChild<OpenXmlElement>();
								if (pPrChild != null)
								{
									while (!flag)
									{
										// Only the first pBdr found is read; it is linked to the
										// previous slot when there is one. flag then ends both the
										// pPr-child search and the search through the paragraph's
										// children.
										if (pPrChild as ParagraphBorders != null)
										{
											paragraphBorderList.prgBdrs[num].havePrgBorders = true;
											Module1.GetParagraphBorders(docxInfo, pPrChild, paragraphBorderList.prgBdrs[num].bdr);
											if (num > 0)
											{
												Module1.CheckParagraphBorder(paragraphBorderList.prgBdrs, num);
											}
											flag = true;
										}
										pPrChild = pPrChild.NextSibling();
										if (pPrChild == null)
										{
											break;
										}
									}
								}
							}
							openXmlElement = openXmlElement.NextSibling();
							if (openXmlElement == null)
							{
								break;
							}
						}
					}
				}
				element = element.NextSibling();
				num++;
				// Stops once the slot for lastElement - 1 has been filled.
				if (num + firstElement >= lastElement)
				{
					break;
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// Sets the width of the last positional tab on the last line to that line's curPos minus the
	/// tab's start. Example: curPos 150 and posStart 100 give 50. It does nothing when there is no
	/// line or no tab.
	/// </summary>
	internal static void SetPrFrameProp(DocXFilter.DocxPrgLinePrLinkList docxPrgLinePr)
	{
		if (docxPrgLinePr.last != null)
		{
			DocXFilter.DocxPositionalTabs positionalTabs = docxPrgLinePr.last.positionalTabs;
			if (positionalTabs.last != null)
			{
				DocxPositionalTab last = positionalTabs.last;
				last.contentWidth = docxPrgLinePr.last.curPos - last.posStart;
			}
		}
	}

	/// <summary>
	/// Returns how much of the paragraph's height falls below pageLogicalHeight, starting from
	/// prevPosY plus spacingBeforePrg. With no lines, heightOnPage stays 0, so the spacing height
	/// of an empty line record is returned in full.
	/// </summary>
	internal static double SetPrgNextPos(DocXFilter.DocxInfo docxInfo, double prevPosY, double spacingBeforePrg)
	{
		double height = 0.0;
		double heightOnPage = 0.0;
		if (docxInfo.docxPrgLinePr.first == null)
		{
			DocXFilter.DocxPrgLinePr docxPrgLinePr = new DocXFilter.DocxPrgLinePr();
			docxPrgLinePr.lineHeight = 0.0;
			docxPrgLinePr.textHeight = 0.0;
			docxPrgLinePr.lineDocxRunPr = new DocXFilter.DocxRunPr();
			height = Module1.SetPrgHeightFromLineSpacing(docxInfo, docxInfo.docxPrgPr, docxPrgLinePr);
		}
		else
		{
			DocXFilter.DocxPrgLinePr first = docxInfo.docxPrgLinePr.first;
			if (first != null)
			{
				double top = prevPosY + spacingBeforePrg;
				do
				{
					// For a non-frame line, the stored lineHeight is overwritten with its spaced
					// height, so afterwards it already includes line spacing. A frame line keeps
					// its own height.
					double spacedLineHeight = Module1.SetPrgHeightFromLineSpacing(docxInfo, docxInfo.docxPrgPr, first);
					if (docxInfo.docxPrgPr.frameProp.isFrame != 0)
					{
						height += first.lineHeight;
					}
					else
					{
						first.lineHeight = spacedLineHeight;
						height += spacedLineHeight;
					}
					// heightOnPage keeps the last running total that still fits. Example: page
					// height 1000, top 900 and three lines of 40 give totals 40 and 80 that fit
					// but 120 that does not, so 40 is returned.
					if (docxInfo.controls.pageLogicalHeight >= top + height)
					{
						heightOnPage = height;
					}
					first = first.next;
				}
				while (first != null);
			}
		}
		return height - heightOnPage;
	}

	/// <summary>
	/// Measures a block content control by walking element and its following siblings. isRender is
	/// cleared while the contents are processed and restored afterwards. The result is left in
	/// sdtBlockHeight: one entry per sdtContent, each holding the sum of its content heights. Those
	/// sums are added onto sdtHeight, and the method returns 0.0.
	/// </summary>
	internal static double GetSdtBlockHeight(DocxInfo docxInfo, OpenXmlElement element, DocxSdtBlockHeight sdtBlockHeight, DocxPrgShapes docxPrgShapes, bool isParent, bool isParentfirst, int childFirst, int childLast)
	{
		bool isRender = docxInfo.flags.isRender;
		docxInfo.flags.isRender = false;
		sdtBlockHeight.countStdCont = 0;
		// Sized by the parent's child count, which bounds the number of sibling content blocks.
		sdtBlockHeight.sdtConts = new DocxSdtContentBlock[element.Parent.ChildElements.Count];
		if (element != null)
		{
			do
			{
				if (element as SdtProperties != null)
				{
					OpenXmlElement firstChild = ((SdtProperties)element).GetFirstChild<OpenXmlElement>();
					Module1.ProcessSdtRunProperties(docxInfo, firstChild);
				}
				else
				{
					if (element as SdtEndCharProperties != null)
					{
						OpenXmlElement firstChild2 = ((SdtEndCharProperties)element).GetFirstChild<OpenXmlElement>();
						Module1.ProcessSdtEndRunProperties(docxInfo, firstChild2);
					}
					else
					{
						if (element as SdtContentBlock != null)
						{
							OpenXmlElement firstChild3 = ((SdtContentBlock)element).GetFirstChild<OpenXmlElement>();
							// A childLast of -1 means all children of the content block. Once
							// replaced, that value is also used for any later content block.
							if (childLast == -1)
							{
								childLast = ((SdtContentBlock)element).ChildElements.Count;
							}
							sdtBlockHeight.sdtConts[sdtBlockHeight.countStdCont] = new DocxSdtContentBlock();
							sdtBlockHeight.sdtConts[sdtBlockHeight.countStdCont].contents = new DocxSdtContHeight[((SdtContentBlock)element).ChildElements.Count];
							Module1.ProcessBlockElements(docxInfo, firstChild3, sdtBlockHeight.sdtConts[sdtBlockHeight.countStdCont], docxPrgShapes, isParent, isParentfirst, childFirst, childLast);
							DocxSdtContentBlock docxSdtContentBlock = sdtBlockHeight.sdtConts[sdtBlockHeight.countStdCont];
							DocxSdtContHeight[] contents = docxSdtContentBlock.contents;
							for (int i = 0; i < contents.Length; i++)
							{
								if (contents[i] != null)
								{
									docxSdtContentBlock.contHeight = contents[i].height + docxSdtContentBlock.contHeight;
								}
							}
							sdtBlockHeight.sdtHeight = docxSdtContentBlock.contHeight + sdtBlockHeight.sdtHeight;
							sdtBlockHeight.countStdCont++;
						}
					}
				}
				element = element.NextSibling();
			}
			while (element != null);
		}
		docxInfo.flags.isRender = isRender;
		return 0.0;
	}

	/// <summary>
	/// Appends a new line record, or starts a new list when isFirst. The new line's firstCharIndex
	/// is nextIndex + charIndex (0 for the first line), and currCharIndex is one less. lineNum is
	/// the previous line's number plus 1. With isFirst false, a last line must already exist.
	/// </summary>
	internal unsafe static void SetPositionalTabProp(DocxInfo docxInfo, bool isFirst, double textHeight, tagTEXTMETRICW* textMetric, DocxRunPr docxRunPr, int charIndex)
	{
		int lastLineNum;
		if (isFirst)
		{
			DocXFilter.DocxPrgLinePr docxPrgLinePr = new DocXFilter.DocxPrgLinePr();
			docxInfo.docxPrgLinePr.last = docxPrgLinePr;
			docxInfo.docxPrgLinePr.first = docxPrgLinePr;
			docxInfo.docxPrgLinePr.last.firstCharIndex = 0;
			lastLineNum = 0;
		}
		else
		{
			lastLineNum = docxInfo.docxPrgLinePr.last.lineNum;
			docxInfo.docxPrgLinePr.last.next = new DocXFilter.DocxPrgLinePr();
			DocXFilter.DocxPrgLinePrLinkList docxPrgLinePrLinkList = docxInfo.docxPrgLinePr;
			docxPrgLinePrLinkList.last = docxPrgLinePrLinkList.last.next;
			docxPrgLinePrLinkList = docxInfo.docxPrgLinePr;
			docxPrgLinePrLinkList.last.firstCharIndex = docxPrgLinePrLinkList.nextIndex + charIndex;
			// Runs after last has moved to the new record, so it acts on the new line.
			Module1.SetPrFrameProp(docxInfo.docxPrgLinePr);
		}
		DocXFilter.DocxPrgLinePr last = docxInfo.docxPrgLinePr.last;
		last.currCharIndex = last.firstCharIndex - 1;
		Module1.SetPrgLinePr(docxInfo, docxInfo.docxPrgLinePr.last, textHeight, textMetric, docxRunPr);
		DocXFilter.DocxPrgLinePrLinkList docxPrgLinePrLinkList2 = docxInfo.docxPrgLinePr;
		docxPrgLinePrLinkList2.linesCount++;
		docxInfo.docxPrgLinePr.last.lineNum = lastLineNum + 1;
		DocxPrgPr docxPrgPr = docxInfo.docxPrgPr;
		DocxPrFrameProp frameProp = docxPrgPr.frameProp;
		if (frameProp.isFrame != 0)
		{
			// A frame with automatic width uses the column width; any other frame uses its stated
			// width.
			if (Equals(frameProp.widthType, TextWrappingValues.Auto))
			{
				DocXFilter.DocxPrgLinePr lastLine = docxInfo.docxPrgLinePr.last;
				lastLine.lineWidth = GetColumnWidth(docxInfo);
			}
			else
			{
				DocXFilter.DocxPrgLinePr lastLine = docxInfo.docxPrgLinePr.last;
				lastLine.lineWidth = (double)docxInfo.docxPrgPr.frameProp.width;
			}
		}
		else
		{
			DocXFilter.DocxPrgLinePrLinkList docxPrgLinePrLinkList3 = docxInfo.docxPrgLinePr;
			DocxPrIndentation indentation = docxPrgPr.indentation;
			DocxPrIndentation docxPrIndentation = indentation;
			// Without a frame, the width is the paragraph width minus both indents. The first line
			// is further narrowed by a firstLine indent or widened by a hanging one. Example:
			// width 9000, left 720, right 0 and hanging 360 give 8640 on the first line.
			double value = docxPrgLinePrLinkList3.prgWidth - (double)(docxPrIndentation.right + docxPrIndentation.left);
			DocXFilter.DocxPrgLinePr lastLine = docxPrgLinePrLinkList3.last;
			lastLine.lineWidth = value;
			if (isFirst)
			{
				int indentType = indentation.indentType;
				if (indentType != 2)
				{
					if (indentType == 1)
					{
						lastLine.lineWidth = value - (double)indentation.firstLine;
					}
				}
				else
				{
					lastLine.lineWidth = (double)indentation.hanging + value;
				}
			}
		}
		docxInfo.docxPrgLinePr.last.curPos = 0.0;
	}

	/// <summary>
	/// Scales maxWidth by the ratio cxlr / cyur; for example, 100 × 3 / 4 = 75. Because the
	/// division is in double, a cyur of 0 gives infinity or NaN rather than throwing.
	/// </summary>
	internal static double SetDocxScaleWidth(double maxWidth, double cxlr, double cyur)
	{
		return maxWidth * cxlr / cyur;
	}

	internal unsafe static void FreeImage(void* in_pVoid)
	{
		Module1.GdipFree(in_pVoid);
	}

	internal unsafe static void DisposeGraphics(Gdiplus.Graphics* graphics)
	{
		// Reads the native GDI+ graphics pointer stored at the start of the Graphics object and
		// passes it to GdipDeleteGraphics.
		Module1.GdipDeleteGraphics((Gdiplus.GpGraphics*)(*(long*)graphics));
	}

	/// <summary>
	/// Normalizes the angle into [0, 360) and counts the whole turns removed in turns. Angles
	/// within 0.0001 of an axis return the input unchanged. Otherwise, atan(tan θ · xRadius /
	/// yRadius) converts a polar angle on the ellipse to its parametric angle, with 0.0174532925
	/// being degrees to radians.
	/// </summary>
	internal static double GetExceedGlyphY(double xRadius, double yRadius, double dAngle)
	{
		double angle = dAngle;
		double turns = 0.0;
		if (dAngle < 0.0)
		{
			do
			{
				angle += 360.0;
				turns -= 360.0;
			}
			while (angle < 0.0);
		}
		if (angle >= 360.0)
		{
			do
			{
				angle -= 360.0;
				turns += 360.0;
			}
			while (angle >= 360.0);
		}
		if (Math.Abs(angle) <= 0.0001 || Math.Abs(angle - 90.0) <= 0.0001 || Math.Abs(angle - 180.0) <= 0.0001 || Math.Abs(angle - 270.0) <= 0.0001)
		{
			angle = dAngle;
			return angle;
		}
		double normalizedAngle = angle;
		angle = Math.Atan(Math.Tan(angle * 0.0174532925) * (xRadius / yRadius)) / 0.0174532925;
		// atan yields a value in (-90, 90), so a negative result is lifted into [0, 90), and the
		// quadrant offset is added back. Example with equal radii: 135 gives tan -1, then -45, +90
		// = 45, +90 = 135. An input of -45 normalizes to 315 and returns -45 after turns is added.
		if (angle < 0.0)
		{
			angle += 90.0;
		}
		if (normalizedAngle > 270.0)
		{
			angle += 270.0;
		}
		else if (normalizedAngle > 180.0)
		{
			angle += 180.0;
		}
		else if (normalizedAngle > 90.0)
		{
			angle += 90.0;
		}
		angle = turns + angle;
		return angle;
	}

	internal static int GetDrawingExtent(DocxInfo docxInfo, OpenXmlElement element, DocxDrawing docxDrawing)
	{
		// The cast throws if element is not a wp:extent. Cx and Cy are EMUs converted by
		// DXFromEMU, and a missing attribute leaves the field unchanged.
		DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent extent = (DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent)element;
		if (extent.Cx != null)
		{
			docxDrawing.width = Module1.DXFromEMU(docxInfo.pageDPI, ((OpenXmlSimpleValue<long>)extent.Cx).Value);
		}
		if (extent.Cy != null)
		{
			docxDrawing.height = Module1.DXFromEMU(docxInfo.pageDPI, ((OpenXmlSimpleValue<long>)extent.Cy).Value);
		}
		return 1;
	}

	internal static int GetPictureBlipProp(DocxInfo docxInfo, OpenXmlElement element, DocxDrawing docxDrawing)
	{
		if (element != null)
		{
			do
			{
				// Scans element and its siblings; a later pic:pic overwrites values set by an
				// earlier one.
				if (element as DocumentFormat.OpenXml.Drawing.Pictures.Picture != null)
				{
					DocumentFormat.OpenXml.Drawing.Pictures.Picture picture = (DocumentFormat.OpenXml.Drawing.Pictures.Picture)element;
					if (picture.BlipFill != null)
					{
						if (picture.BlipFill.Blip != null && picture.BlipFill.Blip.Embed != null)
						{
							// picId receives the blip's r:embed relationship id.
							docxDrawing.picId = picture.BlipFill.Blip.Embed.Value;
						}
						if (picture.BlipFill.SourceRectangle != null)
						{
							if (picture.BlipFill.SourceRectangle.Top != null || picture.BlipFill.SourceRectangle.Left != null || picture.BlipFill.SourceRectangle.Right != null || picture.BlipFill.SourceRectangle.Bottom != null)
							{
								if (picture.BlipFill.SourceRectangle.Left != null && picture.BlipFill.SourceRectangle.Left.HasValue)
								{
									// srcRect offsets are thousandths of a percent, so dividing by
									// 100000 gives a fraction of the image; for example, 25000
									// becomes 0.25.
									docxDrawing.srcRect.left = (float)((double)picture.BlipFill.SourceRectangle.Left.Value / 100000.0);
								}
								if (picture.BlipFill.SourceRectangle.Top != null && picture.BlipFill.SourceRectangle.Top.HasValue)
								{
									docxDrawing.srcRect.top = (float)((double)picture.BlipFill.SourceRectangle.Top.Value / 100000.0);
								}
								if (picture.BlipFill.SourceRectangle.Right != null && picture.BlipFill.SourceRectangle.Right.HasValue)
								{
									docxDrawing.srcRect.right = (float)((double)picture.BlipFill.SourceRectangle.Right.Value / 100000.0);
								}
								if (picture.BlipFill.SourceRectangle.Bottom != null && picture.BlipFill.SourceRectangle.Bottom.HasValue)
								{
									docxDrawing.srcRect.bottom = (float)((double)picture.BlipFill.SourceRectangle.Bottom.Value / 100000.0);
								}
								// cropped is set when any side attribute exists, even if none of
								// them carries a value.
								docxDrawing.cropped = true;
							}
						}
					}
				}
				element = element.NextSibling();
			}
			while (element != null);
		}
		return 1;
	}

	internal static int GetDrawingWarpPolygonProp(DocxInfo docxInfo, DocumentFormat.OpenXml.Drawing.Wordprocessing.WrapPolygon wrapPolygon, DocxDrawing docxDrawing)
	{
		OpenXmlElement firstChild = wrapPolygon.GetFirstChild<OpenXmlElement>();
		if (firstChild != null)
		{
			do
			{
				firstChild = firstChild.NextSibling();
			}
			while (firstChild != null);
		}
		return 1;
	}

	/// <summary>
	/// Visits at most childLast - childFirst siblings starting at element. Each one gets a fresh
	/// DocxDrawing with wrap defaults and is passed to the inline or anchor reader by type. Other
	/// element types are skipped but still count toward the limit and toward childElementsCount.
	/// </summary>
	internal static int GetParagraphMultiDrawingProp_inline_anchor(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes, bool isParent, int childFirst, int childLast)
	{
		for (int i = childFirst; i < childLast; i++)
		{
			if (element == null)
			{
				break;
			}
			DocxDrawing docxDrawing = new DocxDrawing();
			Module1.InitDxWrapParams(docxDrawing);
			if (element as DocumentFormat.OpenXml.Drawing.Wordprocessing.Inline != null)
			{
				Module1.GetDocxDrawingProp_inline(docxInfo, element, docxDrawing, docxPrgShapes);
			}
			else
			{
				if (element as DocumentFormat.OpenXml.Drawing.Wordprocessing.Anchor != null)
				{
					Module1.GetDocxDrawingProp_anchor(docxInfo, element, docxDrawing, docxPrgShapes);
				}
			}
			if (isParent)
			{
				docxInfo.childElementsCount++;
			}
			element = element.NextSibling();
		}
		return 1;
	}
}
