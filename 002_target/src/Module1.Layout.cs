// Layout and drawing. A paragraph is laid out by LayoutParagraph, which runs ProcessParagraph with flags.getPrgLinePr
// set: then ProcessRun, ProcessListLabel, ProcessSimpleField ... measure their text into the lines of
// docxInfo.docxPrgLinePr (SetPositionalTabProp starts a line, each line's firstCharIndex is the paragraph's unit
// where it starts: a character of text, a tab, a break, a field's value character, a list label). Drawn (flags.isRender,
// ProcessParagraph again) the same units walk the same lines. Pages: SetCurrentPosition moves the position and starts
// pages while paginating.
using System;
using System.Globalization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocXFilter;

internal partial class Module1
{
    // the position advanced (a paragraph laid), reset (a new page) or a page about to start (a table split)
    internal static int SetCurrentPosition(DocxInfo docxInfo, DocxCurrentPosition position)
    {
        DocxControls controls = docxInfo.controls;
        // entries are kept up to the page after the current one: curPageNum 3 on 4 entries grows
        // them to 10
        if (docxInfo.docxPageElements == null || docxInfo.docxPageElements.Length < docxInfo.curPageNum + 2)
            Array.Resize(ref docxInfo.docxPageElements, (docxInfo.curPageNum + 2) * 2);
        // every entry, the new ones too, is filled, so pages and columns are read without checks
        // for null
        for (int i = 0; i < docxInfo.docxPageElements.Length; i++)
            if (docxInfo.docxPageElements[i] == null)
                docxInfo.docxPageElements[i] = new DocxPageElements();
        if (position == DocxCurrentPosition.NEW_PAGE)
        {
            controls.yPos = 0;
            controls.xPos = 0;
            docxInfo.wrapRects.Clear();
            if (docxInfo.curSectPr != null)
                SetColumn(docxInfo.curSectPr.columns, 1);
            // a page break on a page that holds nothing yet (a section's first paragraph with w:pageBreakBefore) adds no page
            if (docxInfo.flags.isInfo && docxInfo.curPageNum > 1)
            {
                DocxPageElementsFL left = docxInfo.docxPageElements[docxInfo.curPageNum - 2].first, first = docxInfo.docxPageElements[docxInfo.curPageNum - 1].first;
                if (left.parent == docxInfo.parentElementsCount && left.prgLineNum <= 0 && left.rowNum <= 0 && first.parent == left.parent && first.prgLineNum <= 0)
                    docxInfo.curPageNum--;
            }
            if (docxInfo.flags.isInfo && docxInfo.curSectPr != null)
                SetPageLayout(docxInfo, docxInfo.curPageNum);
        }
        else if (position == DocxCurrentPosition.iParagraph)
        {
            // the paragraph's height, then its spacing after
            if (!docxInfo.flags.isInfo)
            {
                controls.yPos += docxInfo.docxPrgLinePr.prgHeight + DXFromTWips(docxInfo.docxPrgPr.spacing.after / 10 / 2, docxInfo.pageDPI);
                // a continuous section goes on on the same page: what follows is laid out in its first column, as paginated
                if (docxInfo.flags.getNextSectPr && docxInfo.curSectPr.next?.sectionType == SectionMarkValues.Continuous)
                {
                    docxInfo.curSectPr = docxInfo.curSectPr.next;
                    SetColumn(docxInfo.curSectPr.columns, 1);
                }
                docxInfo.flags.getNextSectPr = false;
                // only the info pass breaks pages; the other passes only move down
                return 1;
            }
            // the paragraph's lines go down the page; a line that does not fit, or one after a page break, starts a page
            DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
            DocxPrgPr docxPrgPr = docxInfo.docxPrgPr;
            double after = DXFromTWips(docxPrgPr.spacing.after / 10 / 2, docxInfo.pageDPI);
            double lines = 0;
            for (DocxPrgLinePr line = linePr.first; line != null; line = line.next)
                lines += GetLineHeight(docxInfo, docxPrgPr, line);
            double y = controls.yPos + controls.paragraphHeight - lines;
            DocxPrgLinePr prev = null;
            for (DocxPrgLinePr line = linePr.first; line != null; prev = line, line = line.next)
            {
                double height = GetLineHeight(docxInfo, docxPrgPr, line);
                // a line too tall for an empty page stays on it (y > 0.01), so it cannot start
                // pages without end; 0.01 allows for rounding; a break on the line before always
                // starts a page or column
                if ((y + height > controls.pageLogicalHeight + 0.01 && y > 0.01) || (prev != null && (prev.havePageBreak || prev.haveColumnBreak)))
                {
                    DocxPageElements page = docxInfo.docxPageElements[docxInfo.curPageNum - 1];
                    // when the first line does not fit, the page ends with the element before,
                    // whole (-1); else it ends at this paragraph's previous line
                    page.last.parent = prev == null ? docxInfo.parentElementsCount - 1 : docxInfo.parentElementsCount;
                    page.last.child = -1;
                    page.last.prgLineNum = prev == null ? -1 : prev.lineNum;
                    int pageNum = docxInfo.curPageNum;
                    // taken before NextColumn changes the column: the rest of the paragraph keeps
                    // the width it was broken in (GetColumnWidth)
                    double width = GetColumnWidth(docxInfo);
                    // a page break goes to the next page whatever the columns; a column break or a
                    // line that does not fit goes to the next column, or the next page after the
                    // last
                    docxInfo.curPageNum = prev != null && prev.havePageBreak ? pageNum + 1 : NextColumn(docxInfo);
                    // with iTable only the page entries are grown and filled, up to the page after
                    // the new one
                    SetCurrentPosition(docxInfo, DocxCurrentPosition.iTable);
                    page = docxInfo.docxPageElements[docxInfo.curPageNum - 1];
                    page.first.parent = docxInfo.parentElementsCount;
                    page.first.child = 0;
                    page.first.prgLineNum = line.lineNum;
                    page.first.rowNum = 0;
                    page.sectPr = docxInfo.curSectPr;
                    // 0 when the whole paragraph moves: it is laid out anew in its new column's
                    // width
                    page.width = prev == null ? 0 : width;
                    // NEW_PAGE would reset the column to the first, so it runs only when the page
                    // changed, not for a new column
                    if (docxInfo.curPageNum != pageNum)
                        SetCurrentPosition(docxInfo, DocxCurrentPosition.NEW_PAGE);
                    y = GetColumnPosY(docxInfo);
                }
                y += height;
            }
            // a paragraph without lines just advances by its height
            controls.yPos = linePr.first != null ? y + after : controls.yPos + controls.paragraphHeight + after;
            // a paragraph holding a w:sectPr ends its section: the next one starts on a new page unless continuous
            if (docxInfo.flags.getNextSectPr)
            {
                docxInfo.flags.getNextSectPr = false;
                if (docxInfo.curSectPr.next != null)
                {
                    docxInfo.curSectPr = docxInfo.curSectPr.next;
                    if (docxInfo.curSectPr.sectionType != SectionMarkValues.Continuous)
                    {
                        DocxPageElements page = docxInfo.docxPageElements[docxInfo.curPageNum - 1];
                        page.last.parent = docxInfo.parentElementsCount;
                        page.last.child = -1;
                        page.last.prgLineNum = -1;
                        docxInfo.curPageNum++;
                        SetCurrentPosition(docxInfo, DocxCurrentPosition.iTable);
                        page = docxInfo.docxPageElements[docxInfo.curPageNum - 1];
                        // the new page starts with the next body element
                        page.first.parent = docxInfo.parentElementsCount + 1;
                        page.first.child = 0;
                        page.first.prgLineNum = 0;
                        page.first.rowNum = 0;
                        page.sectPr = docxInfo.curSectPr;
                        // set before NEW_PAGE, which lays out the page and whose columns start
                        // from it (GetColumnPosY)
                        docxInfo.curSectPr.secFirstPage = docxInfo.curPageNum;
                        SetCurrentPosition(docxInfo, DocxCurrentPosition.NEW_PAGE);
                    }
                    else
                    {
                        docxInfo.curSectPr.secFirstPage = docxInfo.curPageNum;
                        // the continuous section's columns start where the paragraph ended, on
                        // this page
                        docxInfo.curSectPr.columns.curPosY = controls.yPos;
                    }
                }
            }
        }
        return 1;
    }

    // the layout goes on at the top of the section's next column (w:cols): a new entry of the page for it, with the
    // page's columns before; after the last column, on the next page's first: the page number it goes on
    internal static int NextColumn(DocxInfo docxInfo)
    {
        DocxSectCols cols = docxInfo.curSectPr.columns;
        if (cols.curCol >= cols.count)
        {
            // after the last column: column 1 of the next page
            SetColumn(cols, 1);
            return docxInfo.curPageNum + 1;
        }
        SetColumn(cols, cols.curCol + 1);
        // the slot now holds the new column; the earlier columns of the page are reached through
        // column
        DocxPageElements column = new DocxPageElements();
        column.column = docxInfo.docxPageElements[docxInfo.curPageNum - 1];
        column.curCol = cols.curCol;
        docxInfo.docxPageElements[docxInfo.curPageNum - 1] = column;
        return docxInfo.curPageNum;
    }

    // the section's column COLUMN (from 1): its x from the first's, each column before it with its space after
    internal static void SetColumn(DocxSectCols cols, int column)
    {
        cols.curPosX = 0;
        // the loop leaves curCol at COLUMN: columns 200 wide with 20 after each put column 3 at
        // 440; column 1 is at 0
        for (cols.curCol = 1; cols.curCol < column; cols.curCol++)
            cols.curPosX += cols.col[cols.curCol - 1].width + cols.col[cols.curCol - 1].space;
    }

    // the y where the section's columns start on the current page: where a continuous section starts on its first page
    // (w:cols curPosY), the body's top on the pages after
    internal static double GetColumnPosY(DocxInfo docxInfo)
    {
        DocxSectPr sectPr = docxInfo.curSectPr;
        return docxInfo.curPageNum == sectPr.secFirstPage ? sectPr.columns.curPosY : 0;
    }

    // the width a body paragraph is laid out in: its column's (w:cols); one that goes on from the column before keeps the
    // width it was laid out in there, so that paginating and drawing break its lines alike
    internal static double GetColumnWidth(DocxInfo docxInfo)
    {
        DocxSectCols cols = docxInfo.curSectPr.columns;
        DocxPageElements page = docxInfo.bodyType == DocxBodyType.mainBody ? docxInfo.docxPageElements?[docxInfo.curPageNum - 1] : null;
        // the saved width is used only for the paragraph the page or column starts with, and only
        // in the main body
        return page != null && page.width > 0 && page.first.parent == docxInfo.parentElementsCount ? page.width : cols.col[cols.curCol - 1].width;
    }

    // a line's height with the paragraph's line spacing (a frame keeps the line's own)
    internal static double GetLineHeight(DocxInfo docxInfo, DocxPrgPr docxPrgPr, DocxPrgLinePr line)
    {
        return docxPrgPr.frameProp.isFrame != 0 ? line.lineHeight : SetPrgHeightFromLineSpacing(docxInfo, docxPrgPr, line);
    }

    // the height of a header's or footer's content (its paragraphs and tables laid out, nothing drawn)
    internal static double GetHeaderFooterHeight(DocxInfo docxInfo, OpenXmlElement element)
    {
        if (element == null)
            return 0;
        DocxFlags flags = docxInfo.flags;
        // neither paginated nor drawn; the flags are set back after
        bool isInfo = flags.isInfo, isRender = flags.isRender;
        flags.isInfo = flags.isRender = false;
        docxInfo.controls.yPos = 0;
        HeaderFooterOut(docxInfo, element);
        double height = docxInfo.controls.yPos;
        flags.isInfo = isInfo;
        flags.isRender = isRender;
        // the measured lines are cleared so the body does not take them for its own
        SetPrgLinePrList(docxInfo.docxPrgLinePr, null, 0);
        return height;
    }

    // a header's or footer's content laid out (and drawn when rendering) across the page: over the section's columns
    // and the spaces between them (w:cols), from the first column's x
    internal static int HeaderFooterOut(DocxInfo docxInfo, OpenXmlElement element)
    {
        DocxSectCols cols = docxInfo.curSectPr.columns;
        double width = cols.col[0].width;
        SetColumn(cols, cols.count);
        // the first column is widened over all the columns and the spaces between them: two of 300
        // with 40 between give 640; restored after
        cols.col[0].width = cols.curPosX + cols.col[cols.count - 1].width;
        // set back to the first column, so the content starts at its x
        SetColumn(cols, 1);
        ProcessBlockElements(docxInfo, element, null, new DocxPrgShapes(), false, true, 0, element.Parent.ChildElements.Count);
        cols.col[0].width = width;
        return 1;
    }

    // a border line in the border's colour, width (eighths of a point) and style
    internal static unsafe int DrawBorderLine(HDC__* engine, DocxPrBorder border, double x1, double y1, double x2, double y2)
    {
        if (border.type == BorderValues.None || border.type == BorderValues.Nil)
            return 1;
        HPEN__* oldPen;
        // eighths of a point to pixels at 96 per inch, at least 1: 4 gives 1, 12 gives 2
        uint width = (uint)Math.Max(1, Math.Round(border.width / 8.0 * 96.0 / 72.0));
        // the pen style given to SetDrawPen: 2 dotted, 1 dashed, 0 solid
        int style = border.type == BorderValues.Dotted ? 2 : border.type == BorderValues.Dashed ? 1 : 0;
        HPEN__* pen = SetDrawPen(engine, border.color, width, style, &oldPen);
        AddDrawLine(engine, pen, x1, y1, x2, y2);
        FreeDrawPen(engine, pen, &oldPen);
        return 1;
    }

    // a shading rectangle; in the body, kept between the header and the footer
    internal static unsafe int DrawShadingRect(DocxInfo docxInfo, uint fillColor, double x, double y, double width, double height)
    {
        DocxControls controls = docxInfo.controls;
        if (docxInfo.bodyType == DocxBodyType.mainBody)
        {
            // clipped to the body; nothing is drawn when no part of it is left
            double top = Math.Max(y, controls.yStartPos), bottom = Math.Min(y + height, controls.yStartPos + controls.pageLogicalHeight);
            if (bottom <= top)
                return 1;
            y = top;
            height = bottom - top;
        }
        HBRUSH__* oldBrush;
        HBRUSH__* brush = SetDrawBrush(docxInfo.engineDispatch, fillColor, 0, 0, &oldBrush);
        AddDrawRectangle(docxInfo.engineDispatch, null, brush, x, y, width, height);
        FreeDrawBrush(docxInfo.engineDispatch, brush, &oldBrush);
        return 1;
    }

    // a line's metrics grow to take the run's font (tagTEXTMETRICW of the engine)
    internal static unsafe void SetPrgLinePr(DocxInfo docxInfo, DocxPrgLinePr docxPrgLinePr, double textHeight, tagTEXTMETRICW* textMetric, DocxRunPr docxRunPr)
    {
        // the line takes the run properties of its tallest run, or of its first
        if (textHeight > docxPrgLinePr.textHeight || docxPrgLinePr.lineDocxRunPr == null)
        {
            docxPrgLinePr.textHeight = Math.Max(textHeight, docxPrgLinePr.textHeight);
            docxPrgLinePr.lineDocxRunPr = new DocxRunPr();
            SetRunPrAttribsFromRunPr(docxPrgLinePr.lineDocxRunPr, docxRunPr);
        }
        // ascent and descent are each the largest of the line's runs, so the line's height can
        // exceed any one run's
        if (textMetric->tmAscent + textMetric->tmExternalLeading > docxPrgLinePr.lineAscent)
            docxPrgLinePr.lineAscent = textMetric->tmAscent + textMetric->tmExternalLeading;
        if (textMetric->tmDescent > docxPrgLinePr.lineDescent)
            docxPrgLinePr.lineDescent = textMetric->tmDescent;
        docxPrgLinePr.lineHeight = docxPrgLinePr.lineAscent + docxPrgLinePr.lineDescent;
    }

    // a paragraph laid out into lines of WIDTH: its runs measured by ProcessParagraph with flags.getPrgLinePr; returns its
    // height (its lines; the spacing after it is added by SetCurrentPosition)
    internal static unsafe double LayoutParagraph(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes, double width, bool isParent, int childFirst, int childLast)
    {
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        SetPrgLinePrList(linePr, linePr, width);
        // the drawing pass starts from the first line
        linePr.curr = null;
        linePr.flags.havePageBreak = false;
        DocxFlags flags = docxInfo.flags;
        bool getPrgLinePr = flags.getPrgLinePr;
        flags.getPrgLinePr = true;
        flags.isNum = false;
        ProcessParagraph(docxInfo, element, docxPrgShapes, isParent, childFirst, childLast, null);
        flags.getPrgLinePr = getPrgLinePr;
        tagTEXTMETRICW textMetric;
        // an empty paragraph still gets a line, its height from the paragraph's run properties;
        // otherwise the last line's open tab is closed
        if (linePr.last == null)
            SetPositionalTabProp(docxInfo, true, GetRunTextMetrics(docxInfo, docxInfo.docxRunPr, &textMetric), &textMetric, docxInfo.docxRunPr, 0);
        else
            SetTabContentWidth(linePr.last);
        DocxPrgPr docxPrgPr = docxInfo.docxPrgPr;
        double height = 0;
        for (DocxPrgLinePr line = linePr.first; line != null; line = line.next)
        {
            height += GetLineHeight(docxInfo, docxPrgPr, line);
            // curPos and the tab cursor start again for the drawing pass, which walks the same
            // lines
            line.curPos = 0;
            line.positionalTabs.curr = line.positionalTabs.first;
        }
        linePr.currPrgSpacingBefore = DXFromTWips(docxPrgPr.spacing.before / 10 / 2, docxInfo.pageDPI);
        linePr.currPrgSpacingAfter = DXFromTWips(docxPrgPr.spacing.after / 10 / 2, docxInfo.pageDPI);
        linePr.currPrgContextualSpacing = docxPrgPr.contextualSpacing;
        linePr.currPrgStyle = docxPrgPr.pStyle;
        // ELEMENT and its siblings are searched for the w:pPr that asks for a page break before
        for (OpenXmlElement e = element; e != null; e = e.NextSibling())
            if (e is ParagraphProperties && ((ParagraphProperties)e).PageBreakBefore != null)
                linePr.flags.havePageBreak = GetOnOffValue(false, ((ParagraphProperties)e).PageBreakBefore.Val);
        linePr.prgHeight = height;
        // drawing a page: the lines of a body paragraph that the page's first or last line leaves out
        if (flags.isRender && docxInfo.bodyType == DocxBodyType.mainBody && element != null && docxInfo.docxPageElements != null)
        {
            DocxPageElements page = docxInfo.docxPageElements[docxInfo.curPageNum - 1];
            OpenXmlElementList body = docxInfo.docPart.Document.Body.ChildElements;
            // prgLineNum > 0 means the page starts or ends inside a paragraph; its other lines are
            // drawn on the other page
            bool isFirst = page.first.prgLineNum > 0 && body[page.first.parent] == element.Parent;
            bool isLast = page.last.prgLineNum > 0 && body[page.last.parent] == element.Parent;
            for (DocxPrgLinePr line = linePr.first; line != null; line = line.next)
                line.isOtherPage = (isFirst && line.lineNum < page.first.prgLineNum) || (isLast && line.lineNum > page.last.prgLineNum);
        }
        docxInfo.controls.isFirstLine = true;
        docxInfo.controls.xPos = 0;
        return linePr.prgHeight;
    }

    // the run's font as the engine takes it: height from the half-point size at the DPI, weight, italic, underline, strike, face
    internal static unsafe void GetRunLogFont(DocxInfo docxInfo, DocxRunPr docxRunPr, tagLOGFONTW* logFont)
    {
        double size = docxRunPr.fontSize / 2.0;
        if (docxRunPr.VerticalPosition == VerticalPositionValues.Superscript || docxRunPr.VerticalPosition == VerticalPositionValues.Subscript)
            size = size * 2 / 3;
        *logFont = default(tagLOGFONTW);
        // a negative height asks for the character height: fontSize 24 (12 points) at 96 DPI gives
        // -16
        logFont->lfHeight = -(int)Math.Round(size * docxInfo.pageDPI / 72.0);
        logFont->lfWeight = docxRunPr.bold ? 700 : 400;
        logFont->lfItalic = (byte)(docxRunPr.italic ? 1 : 0);
        logFont->lfUnderline = (byte)(docxRunPr.underline != UnderlineValues.None ? 1 : 0);
        logFont->lfStrikeOut = (byte)(docxRunPr.strike || docxRunPr.Doublestrike ? 1 : 0);
        string face = docxRunPr.fontAscii ?? "";
        // at most 31 characters: the zeroed struct keeps the name terminated
        for (int i = 0; i < face.Length && i < 31; i++)
            logFont->lfFaceName[i] = face[i];
    }

    internal static unsafe double GetRunTextMetrics(DocxInfo docxInfo, DocxRunPr docxRunPr, tagTEXTMETRICW* textMetric)
    {
        tagLOGFONTW logFont;
        GetRunLogFont(docxInfo, docxRunPr, &logFont);
        GetDrawTextMetrics(docxInfo.engineDispatch, &logFont, textMetric);
        return textMetric->tmHeight;
    }

    // the width of TEXT in the run's font, with its character spacing and scale
    internal static unsafe double GetRunTextWidth(DocxInfo docxInfo, DocxRunPr docxRunPr, string text)
    {
        if (text.Length == 0)
            return 0;
        tagLOGFONTW logFont;
        tagSIZE size;
        GetRunLogFont(docxInfo, docxRunPr, &logFont);
        fixed (char* pszText = text)
            GetDrawTextExtent(docxInfo.engineDispatch, pszText, text.Length, &logFont, &size);
        // the scale is in percent, the spacing added once for each character: 100 wide at 90
        // percent with 5 characters gives 90 plus 5 spacings
        return size.cx * docxRunPr.characterScale / 100.0 + text.Length * DXFromEU(docxInfo.pageDPI, docxRunPr.spacing);
    }

    // the line being measured, started with the run's metrics if the paragraph has none yet
    internal static unsafe DocxPrgLinePr GetMeasuredLine(DocxInfo docxInfo, DocxRunPr docxRunPr)
    {
        bool start = docxInfo.docxPrgLinePr.last == null;
        if (start)
        {
            tagTEXTMETRICW textMetric;
            SetPositionalTabProp(docxInfo, true, GetRunTextMetrics(docxInfo, docxRunPr, &textMetric), &textMetric, docxRunPr, 0);
        }
        // the first line is the only one while the last line is also the first
        docxInfo.controls.isFirstLine = docxInfo.docxPrgLinePr.last == docxInfo.docxPrgLinePr.first;
        if (start)
            WrapMeasuredLine(docxInfo, docxInfo.docxPrgLinePr.last);
        return docxInfo.docxPrgLinePr.last;
    }

    // a new line from unit CHARINDEX of the current element
    internal static unsafe DocxPrgLinePr StartMeasuredLine(DocxInfo docxInfo, DocxRunPr docxRunPr, int charIndex)
    {
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        SetTabContentWidth(linePr.last);
        // the old line's last unit is the one before the new line's first: nextIndex 40 and
        // charIndex 5 end it at 44, and the new line starts at 45; the old line's open tab is
        // closed first, while its curPos is still its own
        linePr.last.lastCharIndex = linePr.nextIndex + charIndex - 1;
        tagTEXTMETRICW textMetric;
        SetPositionalTabProp(docxInfo, false, GetRunTextMetrics(docxInfo, docxRunPr, &textMetric), &textMetric, docxRunPr, charIndex);
        docxInfo.controls.isFirstLine = false;
        WrapMeasuredLine(docxInfo, linePr.last);
        return linePr.last;
    }

    // a right, centred or positional tab's content closed: its width, and the position after it
    internal static void SetTabContentWidth(DocxPrgLinePr line)
    {
        DocxPositionalTab tab = line.positionalTabs.last;
        if (tab == null || !tab.enable)
            return;
        tab.enable = false;
        tab.contentWidth = line.curPos - tab.posStart;
        // the content ends at the stop (right) or centres on it, unless it is wider: stop 300,
        // content 40 from 100 gives 300 right, 320 centred; wider content just runs on
        line.curPos = tab.posStart + Math.Max(tab.contentWidth, tab.align == AbsolutePositionTabAlignmentValues.Center ? tab.width + tab.contentWidth / 2 - tab.posStart : tab.width - tab.posStart);
    }

    // the line being drawn moved to the one holding unit INDEX of the paragraph
    internal static DocxPrgLinePr GetDrawnLine(DocxInfo docxInfo, int index)
    {
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        if (linePr.curr == null)
            linePr.curr = linePr.first;
        // lines only move forward, so the units must be drawn in the order they were measured;
        // each new line starts x and the first-line state again
        while (linePr.curr.next != null && index >= linePr.curr.next.firstCharIndex)
        {
            linePr.curr = linePr.curr.next;
            docxInfo.controls.isFirstLine = false;
            docxInfo.controls.xPos = 0;
        }
        return linePr.curr;
    }

    // the top of the line being drawn
    internal static double GetDrawnLineTop(DocxInfo docxInfo)
    {
        DocxControls controls = docxInfo.controls;
        double y = controls.yStartPos + controls.yPos;
        for (DocxPrgLinePr line = docxInfo.docxPrgLinePr.first; line != null && line != docxInfo.docxPrgLinePr.curr; line = line.next)
            y += GetLineHeight(docxInfo, docxInfo.docxPrgPr, line);
        return y;
    }

    // whether the line being drawn is on the page: in the body, between the header and the footer
    internal static bool IsDrawnLineOnPage(DocxInfo docxInfo)
    {
        if (docxInfo.bodyType != DocxBodyType.mainBody || docxInfo.controls.TextType == DocxTextType.textBoxText)
            return true;
        if (docxInfo.docxPrgLinePr.curr.isOtherPage)
            return false;
        DocxControls controls = docxInfo.controls;
        double top = GetDrawnLineTop(docxInfo) - controls.yStartPos;
        // 0.5 allows for rounding; headers, footers and text boxes are always drawn
        return top > -0.5 && top + GetLineHeight(docxInfo, docxInfo.docxPrgPr, docxInfo.docxPrgLinePr.curr) < controls.pageLogicalHeight + 0.5;
    }

    // the x of the line's start: margin, column, indentation and the paragraph's alignment
    internal static double GetDrawnLineX(DocxInfo docxInfo, DocxPrgLinePr line)
    {
        DocxSectPr curSectPr = docxInfo.curSectPr;
        double x = curSectPr.marginLeft + curSectPr.columns.curPosX + docxInfo.controls.xPrgPos + GetIndentationWidth(docxInfo, docxInfo.docxPrgPr) + line.wrapLeft;
        JustificationValues jc = docxInfo.docxPrgPr.justification;
        if (jc == JustificationValues.Center)
            x += line.lineRim / 2;
        else if (jc == JustificationValues.Right || jc == JustificationValues.End)
            x += line.lineRim;
        return x;
    }

    // the extra width of each space of a justified line (not the last line, nor one ended by a break)
    internal static double GetJustifySpace(DocxInfo docxInfo, DocxPrgLinePr line)
    {
        JustificationValues jc = docxInfo.docxPrgPr.justification;
        if ((jc != JustificationValues.Both && jc != JustificationValues.Distribute) || line.next == null || line.lineTotalSpaces <= 0 || line.lineRim <= 0)
            return 0;
        // rim 60 over 12 spaces widens each by 5; a tab or a break resets the count, so only
        // spaces after the last tab stretch and a line ended by a break stays as it is
        return line.lineRim / line.lineTotalSpaces;
    }

    // TEXT of the run: measured into lines (words wrap at the line's width) or drawn on them; one unit a character
    internal static unsafe void TextOut(DocxInfo docxInfo, string text, DocxRunPr docxRunPr, DocxPrgShapes docxPrgShapes, bool wrap)
    {
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        if (docxRunPr.vanish || text.Length == 0)
        {
            // hidden text still takes its units, so the indices of the measuring and the drawing
            // passes agree
            linePr.nextIndex += text.Length;
            return;
        }
        if (docxRunPr.caps || docxRunPr.smallCaps)
            text = text.ToUpper(CultureInfo.InvariantCulture);
        bool measure = docxInfo.flags.getPrgLinePr;
        int pending = 0;
        DocxPrgLinePr segmentLine = null;
        int segmentStart = 0, segmentEnd = 0;
        double segmentX = 0, segmentWidth = 0;
        for (int start = 0; start < text.Length;)
        {
            int end = start;
            while (end < text.Length && text[end] != ' ')
                end++;
            int next = end;
            while (next < text.Length && text[next] == ' ')
                next++;
            double wordWidth = GetRunTextWidth(docxInfo, docxRunPr, text.Substring(start, end - start));
            double fullWidth = GetRunTextWidth(docxInfo, docxRunPr, text.Substring(start, next - start));
            if (measure)
            {
                DocxPrgLinePr line = GetMeasuredLine(docxInfo, docxRunPr);
                // a word wraps only if the line already holds something, so a word wider than the
                // line stays on an empty line; 0.01 allows for rounding
                if (wrap && line.curPos > 0 && line.curPos + wordWidth > line.lineWidth + 0.01)
                {
                    line = StartMeasuredLine(docxInfo, docxRunPr, start);
                    pending = 0;
                }
                else
                {
                    tagTEXTMETRICW textMetric;
                    SetPrgLinePr(docxInfo, line, GetRunTextMetrics(docxInfo, docxRunPr, &textMetric), &textMetric, docxRunPr);
                    if (end > start)
                        line.lineTotalSpaces += pending;
                }
                if (end > start)
                    line.lineRim = line.lineWidth - (line.curPos + wordWidth);
                line.curPos += fullWidth;
                // spaces count toward justification only when a word follows them on the same
                // line; spaces ending a line, or left before a wrap, are dropped, and spaces
                // before a word add on
                pending = end > start ? next - end : pending + next - end;
            }
            else
            {
                DocxPrgLinePr line = GetDrawnLine(docxInfo, linePr.nextIndex + start);
                // words on one line are drawn together; a justified line draws each word alone,
                // since the space after each one grows
                if (line != segmentLine || GetJustifySpace(docxInfo, line) > 0)
                {
                    DrawTextSegment(docxInfo, segmentLine, text.Substring(segmentStart, segmentEnd - segmentStart), docxRunPr, docxPrgShapes, segmentX, segmentWidth);
                    segmentLine = line;
                    segmentStart = start;
                    segmentX = GetDrawnLineX(docxInfo, line) + line.curPos + docxInfo.controls.xPos;
                    segmentWidth = 0;
                }
                segmentEnd = next;
                segmentWidth += fullWidth;
                line.curPos += fullWidth;
                // the stretch is added only when the next word is on the same line, so it never
                // shifts the start of the next line
                if (next < text.Length && GetDrawnLine(docxInfo, linePr.nextIndex + next) == line)
                    SetXControlPosition(docxInfo, (next - end) * GetJustifySpace(docxInfo, line));
            }
            start = next;
        }
        if (!measure)
            DrawTextSegment(docxInfo, segmentLine, text.Substring(segmentStart, segmentEnd - segmentStart), docxRunPr, docxPrgShapes, segmentX, segmentWidth);
        linePr.nextIndex += text.Length;
    }

    // a piece of text drawn at X on LINE (if the line is on the page): its font, shading or highlight, text, underline, strike
    internal static unsafe void DrawTextSegment(DocxInfo docxInfo, DocxPrgLinePr line, string text, DocxRunPr docxRunPr, DocxPrgShapes docxPrgShapes, double x, double width)
    {
        if (line == null || text.Length == 0 || !docxInfo.flags.isRender)
            return;
        // IsDrawnLineOnPage and GetDrawnLineTop read the current line, so LINE stands in for it
        // and the current line is set back
        DocxPrgLinePr curr = docxInfo.docxPrgLinePr.curr;
        docxInfo.docxPrgLinePr.curr = line;
        bool onPage = IsDrawnLineOnPage(docxInfo);
        double top = GetDrawnLineTop(docxInfo);
        docxInfo.docxPrgLinePr.curr = curr;
        if (!onPage)
            return;
        HDC__* engine = docxInfo.engineDispatch;
        tagLOGFONTW logFont;
        tagTEXTMETRICW textMetric;
        GetRunLogFont(docxInfo, docxRunPr, &logFont);
        GetDrawTextMetrics(engine, &logFont, &textMetric);
        // runs of different sizes share the line's baseline: line ascent 20 and run ascent 12 put
        // the run 8 below the line's top
        double y = top + line.lineAscent - textMetric.tmAscent;
        if (docxRunPr.VerticalPosition == VerticalPositionValues.Superscript)
            y -= line.lineAscent / 3;
        else if (docxRunPr.VerticalPosition == VerticalPositionValues.Subscript)
            y += line.lineDescent;
        HFONT__* oldFont;
        HFONT__* font = SetDrawFont(engine, &logFont, &oldFont);
        // a highlight is drawn instead of the run's shading
        if (docxRunPr.highlight != HighlightColorValues.None)
            DrawShadingRect(docxInfo, GetHighlightColor(docxRunPr.highlight), x, y, width, textMetric.tmHeight);
        else if (docxRunPr.shade)
            DrawShadingRect(docxInfo, docxRunPr.shadeColor, x, y, width, textMetric.tmHeight);
        tagRECT rect;
        rect.left = (int)x;
        rect.top = (int)y;
        rect.right = (int)(x + width);
        rect.bottom = (int)(y + textMetric.tmHeight);
        fixed (char* pszWord = text)
            DrawTextRun(docxInfo, engine, docxRunPr, docxPrgShapes, pszWord, text.Length, docxRunPr.color, x, y, &rect, 0);
        DocxPrBorder border = new DocxPrBorder();
        border.haveBorder = 1;
        border.color = docxRunPr.color;
        border.width = 4;
        border.type = BorderValues.Single;
        if (docxRunPr.underline != UnderlineValues.None)
            DrawBorderLine(engine, border, x, y + textMetric.tmAscent + 1, x + width, y + textMetric.tmAscent + 1);
        if (docxRunPr.strike || docxRunPr.Doublestrike)
            DrawBorderLine(engine, border, x, y + textMetric.tmAscent * 0.65, x + width, y + textMetric.tmAscent * 0.65);
        FreeDrawFont(engine, font, &oldFont);
    }

    // a tab (one unit): to the next tab stop, or, for a right tab, content set before it; the leader drawn
    internal static unsafe void TabOut(DocxInfo docxInfo, DocxRunPr docxRunPr, DocxPrgShapes docxPrgShapes)
    {
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        TabStopLeaderCharValues leader = TabStopLeaderCharValues.None;
        if (docxInfo.flags.getPrgLinePr)
        {
            DocxPrgLinePr line = GetMeasuredLine(docxInfo, docxRunPr);
            SetTabContentWidth(line);
            double startPos = GetIndentationWidth(docxInfo, docxInfo.docxPrgPr);
            docxInfo.flags.isRightTab = false;
            // stops are found from the indentation and turned into line positions; a stop behind
            // the position does not move it back
            double pos = GetNextTabPosition(docxInfo, startPos, line.curPos, docxInfo.docxPrgPr, &leader) - startPos;
            // a right tab holds its place until its content is measured (SetTabContentWidth)
            if (docxInfo.flags.isRightTab)
                AddContentTab(line, AbsolutePositionTabAlignmentValues.Right, pos);
            else if (pos > line.curPos)
                line.curPos = pos;
            // spaces before the tab do not stretch when justified
            line.lineTotalSpaces = 0;
            line.lineRim = line.lineWidth - line.curPos;
        }
        else
        {
            DocxPrgLinePr line = GetDrawnLine(docxInfo, linePr.nextIndex);
            double startPos = GetIndentationWidth(docxInfo, docxInfo.docxPrgPr);
            docxInfo.flags.isRightTab = false;
            double pos = GetNextTabPosition(docxInfo, startPos, line.curPos, docxInfo.docxPrgPr, &leader) - startPos;
            if (docxInfo.flags.isRightTab && line.positionalTabs.curr != null)
            {
                // the right tab's content ends at the stop, recorded when measuring
                pos = Math.Max(line.curPos, line.positionalTabs.curr.width - line.positionalTabs.curr.contentWidth);
                line.positionalTabs.curr = line.positionalTabs.curr.next;
            }
            // a heavy leader is drawn with underscores
            DrawLeader(docxInfo, line, docxRunPr, docxPrgShapes, leader == TabStopLeaderCharValues.Dot ? '.' : leader == TabStopLeaderCharValues.Hyphen ? '-' : leader == TabStopLeaderCharValues.Underscore || leader == TabStopLeaderCharValues.Heavy ? '_' : leader == TabStopLeaderCharValues.MiddleDot ? '\u00B7' : '\0', pos);
            if (pos > line.curPos)
                line.curPos = pos;
        }
        docxInfo.flags.isRightTab = false;
        linePr.nextIndex++;
    }

    // a tab whose content ends (right) or centres at POS, measured until the next tab or the line's end
    internal static void AddContentTab(DocxPrgLinePr line, AbsolutePositionTabAlignmentValues align, double pos)
    {
        DocxPositionalTab tab = new DocxPositionalTab();
        tab.enable = true;
        tab.align = align;
        tab.posStart = line.curPos;
        tab.width = pos;
        DocxPositionalTabs tabs = line.positionalTabs;
        if (tabs.first == null)
            tabs.first = tabs.curr = tab;
        else
            tabs.last.next = tab;
        tabs.last = tab;
    }

    // the leader characters from the line's position to POS
    internal static void DrawLeader(DocxInfo docxInfo, DocxPrgLinePr line, DocxRunPr docxRunPr, DocxPrgShapes docxPrgShapes, char leader, double pos)
    {
        if (leader == '\0' || pos <= line.curPos)
            return;
        double charWidth = GetRunTextWidth(docxInfo, docxRunPr, leader.ToString());
        int count = charWidth > 0 ? (int)((pos - line.curPos) / charWidth) : 0;
        if (count > 0)
        {
            double x = GetDrawnLineX(docxInfo, line) + docxInfo.controls.xPos;
            // only whole leader characters, set to end at POS: a gap of 50 with characters 6 wide
            // takes 8, from 2 after the position
            DrawTextSegment(docxInfo, line, new string(leader, count), docxRunPr, docxPrgShapes, x + pos - count * charWidth, count * charWidth);
        }
    }

    // a break (one unit): the line ends; a page break also ends the page, a column break the column
    internal static void BreakOut(DocxInfo docxInfo, DocxRunPr docxRunPr, bool isPageBreak, bool isColumnBreak)
    {
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        if (docxInfo.flags.getPrgLinePr)
        {
            DocxPrgLinePr line = GetMeasuredLine(docxInfo, docxRunPr);
            line.havePageBreak = isPageBreak;
            line.haveColumnBreak = isColumnBreak;
            line.lineTotalSpaces = 0;
            // the break is the last unit of its line; with no spaces counted, the line is not
            // justified
            StartMeasuredLine(docxInfo, docxRunPr, 1);
        }
        linePr.nextIndex++;
    }

    // a run's content (w:r children): text measured or drawn through the engine, tabs with leaders, breaks, field
    // characters and instruction text, symbols, positional tabs; the run's drawings and pictures handed to their functions
    internal static unsafe int ProcessRun(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes, DocxRunPr docxRunPr)
    {
        DocxFieldChar fieldChar = docxInfo.docxFieldChar;
        for (; element != null; element = element.NextSibling())
        {
            // units are skipped from a field's begin to its separator (the instruction), and after
            // it up to the end while the field's value was written
            bool hidden = fieldChar.isFldChar || fieldChar.fldText != null;
            if (element is RunProperties)
                RunPropertiesProcess(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxRunPr, 0);
            else if (element is Text)
            {
                if (!hidden)
                    TextOut(docxInfo, ((Text)element).Text, docxRunPr, docxPrgShapes, true);
            }
            else if (element is TabChar)
            {
                if (!hidden)
                    TabOut(docxInfo, docxRunPr, docxPrgShapes);
            }
            else if (IsBreak(element))
            {
                Break br = (Break)element;
                if (!hidden)
                    BreakOut(docxInfo, docxRunPr, br.Type != null && br.Type.Value == BreakValues.Page, br.Type != null && br.Type.Value == BreakValues.Column);
            }
            else if (element is CarriageReturn)
            {
                if (!hidden)
                    BreakOut(docxInfo, docxRunPr, false, false);
            }
            else if (element is NoBreakHyphen)
            {
                if (!hidden)
                    TextOut(docxInfo, "-", docxRunPr, docxPrgShapes, false);
            }
            else if (IsFieldChar(element))
            {
                FieldChar fldChar = (FieldChar)element;
                // a fldChar without a type is taken as a begin
                FieldCharValues type = fldChar.FieldCharType != null ? fldChar.FieldCharType.Value : FieldCharValues.Begin;
                if (type == FieldCharValues.Begin)
                {
                    fieldChar.isFldChar = true;
                    fieldChar.fldText = "";
                    if (fldChar.FormFieldData != null)
                        GetFormFieldData(docxInfo, fldChar.FormFieldData, fieldChar);
                }
                else if (fieldChar.isFldChar)
                {
                    // the instruction's value replaces the field's result when the filter knows the field
                    fieldChar.isFldChar = false;
                    if (IsFieldType(fieldChar.fldText, null))
                        TextOut(docxInfo, GetFieldValue(docxInfo, fieldChar.fldText), docxRunPr, docxPrgShapes, false);
                    else
                        fieldChar.fldText = null;
                }
                if (type == FieldCharValues.End)
                    fieldChar.fldText = null;
            }
            else if (element is FieldCode)
            {
                if (fieldChar.isFldChar)
                    fieldChar.fldText += ((FieldCode)element).Text;
            }
            else if (IsSymbolChar(element))
            {
                SymbolChar sym = (SymbolChar)element;
                if (!hidden && sym.Char != null)
                {
                    // codes from F000 are taken down by F000: F0E0 draws character E0
                    int code = int.Parse(sym.Char.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    // a copy, so the symbol's font does not reach the runs after it
                    DocxRunPr symRunPr = new DocxRunPr();
                    SetRunPrAttribsFromRunPr(symRunPr, docxRunPr);
                    if (sym.Font != null)
                        symRunPr.fontAscii = sym.Font.Value;
                    TextOut(docxInfo, ((char)(code >= 0xF000 ? code - 0xF000 : code)).ToString(), symRunPr, docxPrgShapes, true);
                }
            }
            else if (IsPositionalTab(element))
            {
                if (!hidden)
                    PositionalTabOut(docxInfo, (PositionalTab)element, docxRunPr, docxPrgShapes);
            }
            else if (element is Drawing)
                GetParagraphMultiDrawingProp_inline_anchor(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxPrgShapes, false, 0, element.ChildElements.Count);
            else if (IsPicture(element))
                ProcessVmlShapes(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxPrgShapes, false, 0, element.ChildElements.Count);
            else if (IsAlternateContent(element))
                ProcessAlternateContent(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxPrgShapes);
        }
        return 1;
    }

    // a positional tab (one unit): content aligned left, centred or right at a place of the margins or the indents
    internal static void PositionalTabOut(DocxInfo docxInfo, PositionalTab ptab, DocxRunPr docxRunPr, DocxPrgShapes docxPrgShapes)
    {
        DocxPrgLinePrLinkList linePr = docxInfo.docxPrgLinePr;
        AbsolutePositionTabAlignmentValues align = ptab.Alignment != null ? ptab.Alignment.Value : AbsolutePositionTabAlignmentValues.Left;
        if (docxInfo.flags.getPrgLinePr)
        {
            DocxPrgLinePr line = GetMeasuredLine(docxInfo, docxRunPr);
            SetTabContentWidth(line);
            double startPos = GetIndentationWidth(docxInfo, docxInfo.docxPrgPr);
            bool margin = ptab.RelativeTo == null || ptab.RelativeTo.Value == AbsolutePositionTabPositioningBaseValues.Margin;
            // to the margins the line runs from -indent to the text width less the indent; to the
            // indents, from 0 to the line's width: indent 40 and width 600 centre at 260
            double left = margin ? -startPos : 0, right = margin ? linePr.prgWidth - startPos : line.lineWidth;
            double pos = align == AbsolutePositionTabAlignmentValues.Left ? left : align == AbsolutePositionTabAlignmentValues.Center ? (left + right) / 2 : right;
            if (align == AbsolutePositionTabAlignmentValues.Left)
            {
                // a left tab only moves forward
                if (pos > line.curPos)
                    line.curPos = pos;
            }
            else
                AddContentTab(line, align, pos);
            line.lineTotalSpaces = 0;
            line.lineRim = line.lineWidth - line.curPos;
        }
        else
        {
            DocxPrgLinePr line = GetDrawnLine(docxInfo, linePr.nextIndex);
            DocxPositionalTab tab = line.positionalTabs.curr;
            if (align != AbsolutePositionTabAlignmentValues.Left && tab != null)
            {
                double pos = Math.Max(line.curPos, align == AbsolutePositionTabAlignmentValues.Center ? tab.width - tab.contentWidth / 2 : tab.width - tab.contentWidth);
                AbsolutePositionTabLeaderCharValues leader = ptab.Leader != null ? ptab.Leader.Value : AbsolutePositionTabLeaderCharValues.None;
                DrawLeader(docxInfo, line, docxRunPr, docxPrgShapes, leader == AbsolutePositionTabLeaderCharValues.Dot ? '.' : leader == AbsolutePositionTabLeaderCharValues.Hyphen ? '-' : leader == AbsolutePositionTabLeaderCharValues.Underscore ? '_' : leader == AbsolutePositionTabLeaderCharValues.MiddleDot ? '\u00B7' : '\0', pos);
                line.curPos = pos;
                line.positionalTabs.curr = tab.next;
            }
        }
        linePr.nextIndex++;
    }

    // a known field's value: the page number (in the section's format), the page count, the date, a check box
    internal static string GetFieldValue(DocxInfo docxInfo, string instruction)
    {
        string[] words = SplitStringBySplitterDeleteEmptyEntries(instruction, " ");
        if (IsFieldType(instruction, "PAGE"))
        {
            // pages numbered on from the document's start, or from a section's own start (w:pgNumType/@w:start)
            int number = docxInfo.curPageNum;
            for (DocxSectPr sectPr = docxInfo.sectPrList.first; sectPr != null; sectPr = sectPr.next)
            {
                // the last section up to the current one that restarts numbering at or before this
                // page decides: start 1 from page 5 makes page 7 number 3
                if (sectPr.numberStart > 0 && sectPr.secFirstPage > 0 && sectPr.secFirstPage <= docxInfo.curPageNum)
                    number = sectPr.numberStart + docxInfo.curPageNum - sectPr.secFirstPage;
                if (sectPr == docxInfo.curSectPr)
                    break;
            }
            // a format switch of the field comes before the section's format
            return GetNumberText(number, GetFieldNumberFormat(words, docxInfo.curSectPr.numberFormat));
        }
        if (IsFieldType(instruction, "NUMPAGES"))
            return GetNumberText(docxInfo.totalPages, GetFieldNumberFormat(words, NumberFormatValues.Decimal));
        if (IsFieldType(instruction, "DATE"))
            return DateTime.Now.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
        if (IsFieldType(instruction, "FORMCHECKBOX"))
            return docxInfo.docxFieldChar.ffData.@checked ? "\u2612" : "\u2610";
        return "";
    }

    // N in a numbering format: decimal, letters, roman
    internal static string GetNumberText(int number, NumberFormatValues format)
    {
        switch (format)
        {
            case NumberFormatValues.LowerLetter:
                return IntToLetter(number, false);
            case NumberFormatValues.UpperLetter:
                return IntToLetter(number, true);
            case NumberFormatValues.LowerRoman:
            case NumberFormatValues.UpperRoman:
                string roman = "";
                int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
                string[] digits = { "m", "cm", "d", "cd", "c", "xc", "l", "xl", "x", "ix", "v", "iv", "i" };
                // roman numerals by largest value first; 0 gives nothing
                for (int i = 0; i < values.Length; i++)
                    for (; number >= values[i]; number -= values[i])
                        roman += digits[i];
                return format == NumberFormatValues.UpperRoman ? roman.ToUpperInvariant() : roman;
            case NumberFormatValues.Bullet:
            case NumberFormatValues.None:
                return "";
            default:
                return number.ToString(CultureInfo.InvariantCulture);
        }
    }

    // a simple field: its value for the fields the filter knows, else its result runs
    internal static int ProcessSimpleField(DocxInfo docxInfo, SimpleField simpleField, DocxPrgShapes docxPrgShapes)
    {
        string instruction = simpleField.Instruction != null ? simpleField.Instruction.Value : "";
        // a known field is written as its value and its result runs are skipped
        if (IsFieldType(instruction, null))
        {
            TextOut(docxInfo, GetFieldValue(docxInfo, instruction), docxInfo.docxRunPr, docxPrgShapes, false);
            return 1;
        }
        return ProcessHyperlinkRuns(docxInfo, simpleField.GetFirstChild<OpenXmlElement>(), docxPrgShapes);
    }

    // the runs of a hyperlink (and of the fields, insertions and smart tags in it), each from the same run properties
    internal static int ProcessHyperlinkRuns(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes)
    {
        DocxRunPr docxRunPr = new DocxRunPr();
        SetRunPrAttribsFromRunPr(docxRunPr, docxInfo.docxRunPr);
        for (; element != null; element = element.NextSibling())
        {
            // each child starts from the properties the hyperlink began with, so a run's own
            // properties do not carry to the next; they are set back at the end
            SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxRunPr);
            if (element is Run)
                ProcessRun(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxPrgShapes, docxInfo.docxRunPr);
            else if (element is SimpleField)
                ProcessSimpleField(docxInfo, (SimpleField)element, docxPrgShapes);
            else if (IsInsertedRun(element))
                ProcessInsertedRun(docxInfo, element, docxPrgShapes);
            else if (element is OpenXmlUnknownElement && element.LocalName == "smartTag")
                ProcessSmartTag(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxPrgShapes, docxInfo.docxRunPr);
        }
        SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxRunPr);
        return 1;
    }

    // an insertion (w:ins, or its first child): its runs
    internal static int ProcessInsertedRun(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes)
    {
        if (element is InsertedRun)
            element = element.GetFirstChild<OpenXmlElement>();
        return ProcessHyperlinkRuns(docxInfo, element, docxPrgShapes);
    }

    // a smart tag's children (from its first): its runs
    internal static int ProcessSmartTag(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes, DocxRunPr docxRunPr)
    {
        return ProcessHyperlinkRuns(docxInfo, element, docxPrgShapes);
    }

    // the list label of the current list level (its number in the level's format, its run properties) and its suffix
    internal static unsafe int ProcessListLabel(DocxInfo docxInfo, DocxPrgPr docxPrgPr, DocxPrgShapes docxPrgShapes, DocxNum docxNum)
    {
        DocxLevel[] levels = null;
        if (docxNum == null || docxNum.text == null || GetNumberingLevels(docxInfo, docxNum.numId, ref levels) == 0 || docxNum.ilvl >= levels.Length)
            return 0;
        if (docxInfo.flags.getPrgLinePr)
        {
            // counted once a layout: deeper levels start again
            levels[docxNum.ilvl].curNum++;
            for (int l = docxNum.ilvl + 1; l < levels.Length; l++)
                if (levels[l].lvl != null)
                    levels[l].curNum = levels[l].lvl.StartNumberingValue != null ? levels[l].lvl.StartNumberingValue.Val.Value : 0;
        }
        string text = docxNum.text;
        for (int l = 0; l <= docxNum.ilvl; l++)
            if (levels[l].lvl != null)
                text = text.Replace("%" + (l + 1), GetNumberText(levels[l].curNum - 1, levels[l].lvl.NumberingFormat != null ? levels[l].lvl.NumberingFormat.Val.Value : NumberFormatValues.Decimal));
        DocxRunPr labelRunPr = new DocxRunPr();
        SetRunPrAttribsFromRunPr(labelRunPr, docxInfo.docxRunPr);
        if (docxNum.rPrElement != null)
            RunPropertiesProcess(docxInfo, docxNum.rPrElement, labelRunPr, 0);
        // a list label is never underlined
        labelRunPr.underline = UnderlineValues.None;
        if (docxNum.suff == LevelSuffixValues.Space)
            text += " ";
        TextOut(docxInfo, text, labelRunPr, docxPrgShapes, false);
        // a tab suffix is a unit of its own, after the label's units
        if (docxNum.suff == LevelSuffixValues.Tab)
            TabOut(docxInfo, labelRunPr, docxPrgShapes);
        return 1;
    }

    // a cell's content height: its paragraphs and tables laid out in the cell's width, nothing drawn; with its margins
    internal static double GetCellContentHeight(DocxInfo docxInfo, DocxTableHeight docxTableHeight, OpenXmlElement element, DocxTblPr docxTblPr, int row, int cell)
    {
        DocxCellHeight cellHeight = docxTableHeight.rows[row].cells[cell];
        // an empty cell is as high as its margins
        if (element == null)
            return cellHeight.cellMargin.top + cellHeight.cellMargin.bottom;
        DocxFlags flags = docxInfo.flags;
        bool isInfo = flags.isInfo, isRender = flags.isRender;
        flags.isInfo = flags.isRender = false;
        // only measured: the list counters stay as they were (a cell's labels are counted when it is laid out to be drawn)
        System.Collections.Generic.List<int> counters = ListCounters(docxInfo, null);
        double height = LayOutCellContent(docxInfo, docxTableHeight, element, row, cell, 0, 0);
        ListCounters(docxInfo, counters);
        flags.isInfo = isInfo;
        flags.isRender = isRender;
        return height + cellHeight.cellMargin.top + cellHeight.cellMargin.bottom;
    }

    // each list level's current number and each level override's applied flag: read, or set back from RESTORE
    internal static System.Collections.Generic.List<int> ListCounters(DocxInfo docxInfo, System.Collections.Generic.List<int> restore)
    {
        System.Collections.Generic.List<int> counters = new System.Collections.Generic.List<int>();
        for (int n = 0; docxInfo.docxNumList != null && n < docxInfo.docxNumList.Length; n++)
        {
            DocxNumbering num = docxInfo.docxNumList[n];
            DocxLevel[] levels = num.abstractNum != null ? num.abstractNum.levels : null;
            for (int l = 0; levels != null && l < levels.Length; l++)
                counters.Add(restore != null ? levels[l].curNum = restore[counters.Count] : levels[l].curNum);
            for (int o = 0; num.lvlOverride != null && o < num.lvlOverride.Length; o++)
                counters.Add(restore != null ? num.lvlOverride[o].updated = restore[counters.Count] : num.lvlOverride[o].updated);
        }
        return counters;
    }

    // a cell's content laid out (and drawn when rendering) in the cell's width from Y (relative to the body) at X
    // (relative to the column); returns its height
    internal static double LayOutCellContent(DocxInfo docxInfo, DocxTableHeight docxTableHeight, OpenXmlElement element, int row, int cell, double x, double y)
    {
        DocxCellHeight cellHeight = docxTableHeight.rows[row].cells[cell];
        DocxSectCols cols = docxInfo.curSectPr.columns;
        double colWidth = cols.col[cols.curCol - 1].width, curPosX = cols.curPosX, yPos = docxInfo.controls.yPos;
        double width = cellHeight.cellWidth - cellHeight.cellMargin.left - cellHeight.cellMargin.right;
        // the column takes the cell's width without its margins, or the whole cell's when the
        // margins leave nothing; the width, x and y are set back after
        cols.col[cols.curCol - 1].width = width > 0 ? width : cellHeight.cellWidth;
        cols.curPosX = curPosX + x;
        docxInfo.controls.yPos = y;
        ProcessBlockElements(docxInfo, element, null, new DocxPrgShapes(), false, true, 0, element.Parent.ChildElements.Count);
        double height = docxInfo.controls.yPos - y;
        // the cell's lines are cleared so the paragraph after the table does not take them
        SetPrgLinePrList(docxInfo.docxPrgLinePr, null, 0);
        cols.col[cols.curCol - 1].width = colWidth;
        cols.curPosX = curPosX;
        docxInfo.controls.yPos = yPos;
        return height;
    }

    // a table's grid drawn: each cell's borders, on the rows on the page (the cells' shading and content are drawn by ProcessTableRows)
    internal static int DrawTableBorders(DocxInfo docxInfo, DocxTableHeight docxTableHeight, DocxTblPr docxTblPr, int rowFirst, int rowLast)
    {
        // -1 runs to the last row
        if (rowLast == -1 || rowLast >= docxTableHeight.rowsCount)
            rowLast = docxTableHeight.rowsCount - 1;
        DocxSectPr curSectPr = docxInfo.curSectPr;
        double x0 = curSectPr.marginLeft + curSectPr.columns.curPosX + docxTableHeight.xTableStartPos, y0 = docxInfo.controls.yStartPos;
        for (int row = rowFirst; row <= rowLast; row++)
        {
            DocxRowHeight rowHeight = docxTableHeight.rows[row];
            if (!IsRowOnPage(docxInfo, rowHeight.cellsCount > 0 ? rowHeight.cells[0].yCellPos : 0, rowHeight.rowHeight))
                continue;
            for (int cell = 0; cell < rowHeight.cellsCount; cell++)
            {
                DocxCellHeight c = rowHeight.cells[cell];
                double x1 = x0 + c.xCellPos, y1 = y0 + c.yCellPos, x2 = x1 + c.cellWidth, y2 = y1 + rowHeight.rowHeight;
                DrawTableBorder(docxInfo, c.drawBorders.top, x1, y1, x2, y1);
                DrawTableBorder(docxInfo, c.drawBorders.left, x1, y1, x1, y2);
                DrawTableBorder(docxInfo, c.drawBorders.bottom, x1, y2, x2, y2);
                DrawTableBorder(docxInfo, c.drawBorders.right, x2, y1, x2, y2);
            }
        }
        return 1;
    }

    internal static unsafe void DrawTableBorder(DocxInfo docxInfo, DocxTableBorderValues value, double x1, double y1, double x2, double y2)
    {
        if (!value.haveBorder)
            return;
        DocxPrBorder border = new DocxPrBorder();
        border.haveBorder = 1;
        border.color = value.color;
        border.type = value.value;
        border.width = value.size;
        DrawBorderLine(docxInfo.engineDispatch, border, x1, y1, x2, y2);
    }

    // whether a row from Y (relative to the body) is on the page: in the body, between the header and the footer
    internal static bool IsRowOnPage(DocxInfo docxInfo, double y, double height)
    {
        // 0.5 allows for rounding at the header and the footer; outside the body every row is
        // drawn
        return docxInfo.bodyType != DocxBodyType.mainBody || (y > -0.5 && y + height < docxInfo.controls.pageLogicalHeight + 0.5);
    }
    // a row of a table being drawn: cell positions and borders to draw (a vertically merged cell shows no border
    // to the cell above); on the page, each cell's shading and its content, placed by the cell's vertical alignment
    internal static void DrawTableRow(DocxInfo docxInfo, DocxTableHeight docxTableHeight, DocxTblPr docxTblPr, int row,
        System.Collections.Generic.List<(TableCell cell, DocxPrgPr prgPr, DocxRunPr runPr, bool shade, uint fill, TableVerticalAlignmentValues align, bool mergedAbove)> cells)
    {
        DocxRowHeight rowHeight = docxTableHeight.rows[row];
        double x = GetRowPosX(docxInfo, docxTblPr, rowHeight), y = docxTableHeight.yTableStartPos + docxTableHeight.curRowsHeight;
        // positions and borders are set for every row, on the page or not: the row below and
        // DrawTableBorders read them
        for (int c = 0; c < rowHeight.cellsCount && c < cells.Count; c++)
        {
            DocxCellHeight cell = rowHeight.cells[c];
            cell.xCellPos = x;
            cell.yCellPos = y;
            x += cell.cellWidth;
            MergeCellBorders(cell, docxTblPr.tableBorder, cell.borders);
            cell.borders.CopyTo(cell.drawBorders);
            // a merged cell drops its top border and the bottom border of the cell above at the
            // same x (within half a pixel)
            if (cells[c].mergedAbove && row > 0)
            {
                cell.drawBorders.top.haveBorder = false;
                DocxRowHeight above = docxTableHeight.rows[row - 1];
                for (int a = 0; a < above.cellsCount; a++)
                    if (Math.Abs(above.cells[a].xCellPos - cell.xCellPos) < 0.5)
                        above.cells[a].drawBorders.bottom.haveBorder = false;
            }
        }
        if (!IsRowOnPage(docxInfo, y, rowHeight.rowHeight))
            return;
        DocxSectPr curSectPr = docxInfo.curSectPr;
        DocxPrgPr prgPrDefault = new DocxPrgPr();
        DocxRunPr runPrDefault = new DocxRunPr();
        SetPrgPrAttribsFromPrgPr(prgPrDefault, docxInfo.docxPrgPrDefault);
        SetRunPrAttribsFromRunPr(runPrDefault, docxInfo.docxRunPrDefault);
        for (int c = 0; c < rowHeight.cellsCount && c < cells.Count; c++)
        {
            DocxCellHeight cell = rowHeight.cells[c];
            double cellX = docxTableHeight.xTableStartPos + cell.xCellPos;
            if (cells[c].shade)
                DrawShadingRect(docxInfo, cells[c].fill, curSectPr.marginLeft + curSectPr.columns.curPosX + cellX, docxInfo.controls.yStartPos + y, cell.cellWidth, rowHeight.rowHeight);
            // a merged or empty cell shows only its shading
            if (cells[c].mergedAbove || cells[c].cell.FirstChild == null)
                continue;
            // the cell's properties stand in as the defaults while its content is laid out; the
            // defaults are set back after the row
            SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPrDefault, cells[c].prgPr);
            SetRunPrAttribsFromRunPr(docxInfo.docxRunPrDefault, cells[c].runPr);
            SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, cells[c].prgPr);
            SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, cells[c].runPr);
            // the content is moved down by the cell's vertical alignment in the row's height
            double shift = GetRowShift(cells[c].align, rowHeight.rowHeight, cell.cellContentHeight);
            LayOutCellContent(docxInfo, docxTableHeight, cells[c].cell.FirstChild, row, c, cellX + cell.cellMargin.left, y + cell.cellMargin.top + shift);
        }
        SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPrDefault, prgPrDefault);
        SetRunPrAttribsFromRunPr(docxInfo.docxRunPrDefault, runPrDefault);
    }
}
