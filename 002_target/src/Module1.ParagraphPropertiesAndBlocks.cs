/*
 * Turns WordprocessingML paragraph properties and block-level content into layout state held on
 * one shared DocxInfo. PrgPropertiesProcess walks the children of a pPr and routes each kind into
 * a DocxPrgPr, into the shared run properties, or into section and numbering state.
 * ProcessBlockElements walks body-level siblings (paragraphs, tables, simple fields, runs, smart
 * tags, inserted runs, section properties and content controls), moving docxInfo.controls.yPos
 * down the page. Depending on docxInfo.flags it either records page and column boundaries (isInfo)
 * or draws (isRender / getDocxObjects). The content-control helpers load sdtPr/sdtEndPr run
 * properties into docxInfo.docxRunPr and pass sdtContent back to ProcessBlockElements, while
 * ProcessSdtCell measures cells wrapped in a cell-level control and updates the caller's counters
 * through pointers.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Packaging;
using Dw = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using V = DocumentFormat.OpenXml.Vml;
using Wp = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using Wps = DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using Dgm = DocumentFormat.OpenXml.Drawing.Diagrams;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using C = DocumentFormat.OpenXml.Drawing.Charts;
using DocumentFormat.OpenXml.Wordprocessing;
using DocXFilter;

    internal partial class Module1
    {
        /// <summary>
        /// Records a paragraph's shading: haveShading is set even when the element carries no fill,
        /// and only the Fill attribute is converted, through LongFromHtml with 0xFFFFFF as its
        /// second argument. Always returns 1.
        /// </summary>
        internal static int GetParagraphShading(DocxInfo docxInfo, OpenXmlElement element, DocxPrgPr docxPrs)
        {
            int result = 1;

            docxPrs.shading.haveShading = true;
            // PrgPropertiesProcess calls this only after IsShading(element) matches; the cast
            // throws InvalidCastException for any other element type.
            Shading shading = (Shading)element;
            if (shading.Fill != null)
            {
                docxPrs.shading.fill = LongFromHtml(shading.Fill.Value, 0xFFFFFF);
            }

            return result;
        }

        /// <summary>
        /// Walks a chain of paragraph-property siblings, starting at element, and applies each
        /// recognised kind to docxPrs or to shared state on docxInfo. styleRunPr, when not null,
        /// receives the run properties of a referenced paragraph style instead of
        /// docxInfo.docxRunPr. fromStyle is only passed through to RunPropertiesProcess. Always
        /// returns 1.
        /// </summary>
        internal static int PrgPropertiesProcess(DocxInfo docxInfo, OpenXmlElement element, DocxPrgPr docxPrs, DocxRunPr styleRunPr, int fromStyle)
        {
            int result = 1;
            OpenXmlElement el = default(OpenXmlElement);
            FrameProperties frameProps;
            ParagraphMarkRunProperties paragraphMarkRunProperty;
            Justification justification;
            SpacingBetweenLines spacing;
            ContextualSpacing conSpacing;
            TextAlignment textAlignment;
            ParagraphStyleId paragraphStyleId;
            NumberingProperties numberingProperties;
            Tabs tabs;
            Indentation indent;
            ConditionalFormatStyle cnfStyle;
            SectionProperties sectProp;
            DocxSectPr docxSectPr;
            ParagraphPropertiesBaseStyle paragraphPropertiesBaseStyle;
            ParagraphBorders paragraphBorders;
            string pStyle;
            byte c;
            // element is the first child of a pPr; the loop ends when NextSibling returns null.
            // Elements of unrecognised types fall through every branch and change nothing.
            while (element != null)
            {
                // Every branch uses the same pattern: c is cleared, set to 1 on a type match, and
                // tested. Only the first matching type in the chain handles an element.
                c = default(byte);
                if (element is FrameProperties)
                {
                    c = 1;
                }

                if (c != 0)
                {
                    frameProps = (FrameProperties)element;
                    GetFrameProperties(docxInfo, element, docxPrs);
                }
                else
                {
                    c = default(byte);
                    if (element is ParagraphMarkRunProperties)
                    {
                        c = 1;
                    }

                    if (c != 0)
                    {
                        paragraphMarkRunProperty = (ParagraphMarkRunProperties)element;
                        // The mark's run properties go into docxInfo.docxRunPr even when a
                        // separate styleRunPr was supplied.
                        el = paragraphMarkRunProperty.GetFirstChild<OpenXmlElement>();
                        RunPropertiesProcess(docxInfo, el, docxInfo.docxRunPr, fromStyle);
                    }
                    else
                    {
                        c = default(byte);
                        if (element is Tabs)
                        {
                            c = 1;
                        }

                        if (c != 0)
                        {
                            tabs = (Tabs)element;
                            // GetTabs receives the first tab stop, not the Tabs container, so it
                            // can walk the stops as siblings.
                            el = tabs.GetFirstChild<OpenXmlElement>();
                            GetTabs(docxInfo, el, docxPrs);
                        }
                        else
                        {
                            c = default(byte);
                            if (element is Indentation)
                            {
                                c = 1;
                            }

                            if (c != 0)
                            {
                                indent = (Indentation)element;
                                GetIndentation(docxInfo, element, docxPrs);
                            }
                            else
                            {
                                c = default(byte);
                                if (element is Justification)
                                {
                                    c = 1;
                                }

                                if (c != 0)
                                {
                                    justification = (Justification)element;
                                    // A Justification without Val leaves the value already in
                                    // docxPrs unchanged, so an inherited alignment survives.
                                    if (justification.Val != null)
                                    {
                                        docxPrs.justification = justification.Val.Value;
                                    }
                                }
                                else
                                {
                                    c = default(byte);
                                    if (element is SpacingBetweenLines)
                                    {
                                        c = 1;
                                    }

                                    if (c != 0)
                                    {
                                        spacing = (SpacingBetweenLines)element;
                                        // GetSpacing is handed the element itself and reads its
                                        // before, after and line attributes on its own.
                                        GetSpacing(docxInfo, element, docxPrs);
                                    }
                                    else
                                    {
                                        c = default(byte);
                                        if (element is SpacingBetweenLines)
                                        {
                                            c = 1;
                                        }

                                        if (c != 0)
                                        {
                                            spacing = (SpacingBetweenLines)element;
                                            GetSpacing(docxInfo, element, docxPrs);
                                        }
                                        else
                                        {
                                            c = default(byte);
                                            if (element is ContextualSpacing)
                                            {
                                                c = 1;
                                            }

                                            if (c != 0)
                                            {
                                                conSpacing = (ContextualSpacing)element;
                                                GetContextualSpacing(docxInfo, element, docxPrs);
                                            }
                                            else
                                            {
                                                c = default(byte);
                                                if (element is TextAlignment)
                                                {
                                                    c = 1;
                                                }

                                                if (c != 0)
                                                {
                                                    textAlignment = (TextAlignment)element;
                                                    // As with justification, a missing Val keeps the
                                                    // earlier text alignment.
                                                    if (textAlignment.Val != null)
                                                    {
                                                        docxPrs.textAlignment = textAlignment.Val.Value;
                                                    }
                                                }
                                                else
                                                {
                                                    c = default(byte);
                                                    if (element is ParagraphStyleId)
                                                    {
                                                        c = 1;
                                                    }

                                                    if (c != 0)
                                                    {
                                                        paragraphStyleId = (ParagraphStyleId)element;
                                                        // Stores the style id on docxPrs and applies the
                                                        // style immediately. Style run properties go to
                                                        // styleRunPr when one was passed, otherwise to the
                                                        // document-wide docxInfo.docxRunPr.
                                                        pStyle = paragraphStyleId.Val.Value;
                                                        docxPrs.pStyle = pStyle;
                                                        if (styleRunPr == null)
                                                        {
                                                            ApplyParagraphStyle(docxInfo, pStyle, null, docxPrs, docxInfo.docxRunPr);
                                                        }
                                                        else
                                                        {
                                                            ApplyParagraphStyle(docxInfo, pStyle, null, docxPrs, styleRunPr);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        c = default(byte);
                                                        if (element is NumberingProperties)
                                                        {
                                                            c = 1;
                                                        }

                                                        if (c != 0)
                                                        {
                                                            numberingProperties = (NumberingProperties)element;
                                                            // Only docxInfo is passed, so numbering results land
                                                            // in state reached through docxInfo, not in docxPrs.
                                                            GetNumberingProperties(docxInfo, element);
                                                        }
                                                        else
                                                        {
                                                            c = default(byte);
                                                            if (element is ConditionalFormatStyle)
                                                            {
                                                                c = 1;
                                                            }

                                                            if (c != 0)
                                                            {
                                                                cnfStyle = (ConditionalFormatStyle)element;
                                                                // The cnfStyle attributes are written into the
                                                                // DocxPrgPr's own cnfStyle holder.
                                                                GetConditionalFormatStyle(docxInfo, element, docxPrs.cnfStyle);
                                                            }
                                                            else
                                                            {
                                                                c = default(byte);
                                                                if (element is SectionProperties)
                                                                {
                                                                    c = 1;
                                                                }

                                                                if (c != 0)
                                                                {
                                                                    sectProp = (SectionProperties)element;
                                                                    // In OOXML a sectPr inside a paragraph's pPr closes
                                                                    // a section at that paragraph. A fresh DocxSectPr is
                                                                    // registered with AddSectionProperties only while
                                                                    // flags.isLoad is set, then filled by
                                                                    // GetSectionProperties. getNextSectPr is raised
                                                                    // afterwards.
                                                                    docxSectPr = new DocxSectPr();
                                                                    if (docxInfo.flags.isLoad) AddSectionProperties(docxInfo, docxSectPr);
                                                                    GetSectionProperties(docxInfo, (SectionProperties)element, docxSectPr, 0);
                                                                    docxInfo.flags.getNextSectPr = true;
                                                                }
                                                                else
                                                                {
                                                                    c = default(byte);
                                                                    if (element is ParagraphPropertiesBaseStyle)
                                                                    {
                                                                        c = 1;
                                                                    }

                                                                    if (c != 0)
                                                                    {
                                                                        paragraphPropertiesBaseStyle = (ParagraphPropertiesBaseStyle)element;
                                                                        el = paragraphPropertiesBaseStyle.GetFirstChild<OpenXmlElement>();
                                                                        // A base-style pPr is handled recursively with
                                                                        // styleRunPr set to null. Any style id met inside it
                                                                        // therefore sends its run properties to
                                                                        // docxInfo.docxRunPr.
                                                                        PrgPropertiesProcess(docxInfo, el, docxPrs, null, fromStyle);
                                                                    }
                                                                    else
                                                                    {
                                                                        c = default(byte);
                                                                        if (element is ParagraphBorders)
                                                                        {
                                                                            c = 1;
                                                                        }

                                                                        if (c != 0)
                                                                        {
                                                                            paragraphBorders = (ParagraphBorders)element;
                                                                            GetParagraphBorders(docxInfo, element, docxPrs.prgBorders);
                                                                        }
                                                                        else if (IsBiDi(element))
                                                                        {
                                                                            // Follows the OOXML on/off rule: a bidi element with
                                                                            // a val is converted with OnOffValue.ToBoolean, and
                                                                            // a bare element means on, so textDirection becomes
                                                                            // true.
                                                                            if (((BiDi)element).Val != null)
                                                                            {
                                                                                docxPrs.textDirection = DocumentFormat.OpenXml.OnOffValue.ToBoolean(((BiDi)element).Val.Value);
                                                                            }
                                                                            else
                                                                            {
                                                                                docxPrs.textDirection = true;
                                                                            }
                                                                        }
                                                                        else if (IsPageBreakBefore(element))
                                                                        {
                                                                            ProcessPageBreakBefore(docxInfo, element, docxPrs);
                                                                        }
                                                                        else if (IsShading(element))
                                                                        {
                                                                            GetParagraphShading(docxInfo, element, docxPrs);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Advancing after the dispatch means each sibling is visited exactly once,
                // whatever branch handled it.
                element = element.NextSibling();
            }

            return result;
        }

        /// <summary>
        /// Tests the first word of a field instruction. With fldType given, only an exact match
        /// counts; with null, any of DATE, PAGE, FORMCHECKBOX or NUMPAGES is accepted.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsFieldType(string fldValue, string fldType)
        {
            string[] strArray;
            // Splitting on spaces with RemoveEmptyEntries drops leading and repeated blanks. For
            // example, " PAGE  \* MERGEFORMAT " becomes ["PAGE", "\*", "MERGEFORMAT"], whose first
            // token is "PAGE".
            strArray = fldValue.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // An empty or all-blank instruction yields no tokens and is never a field of any type.
            if (strArray.Length == 0)
            {
                return false;
            }

            if (fldType != null)
            {
                // String.Equals is case-sensitive and ordinal, so "page" does not match "PAGE".
                if (strArray[0].Equals(fldType))
                {
                    return true;
                }
            }
            else if (strArray[0].Equals("DATE") || strArray[0].Equals("PAGE") || strArray[0].Equals("FORMCHECKBOX") || strArray[0].Equals("NUMPAGES"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans instruction tokens for a roman numbering switch and returns defFormat when none
        /// applies. The last qualifying token wins.
        /// </summary>
        internal static NumberFormatValues GetFieldNumberFormat(string[] arrayOfStrings, NumberFormatValues defFormat)
        {
            int i;
            NumberFormatValues oldFormat = default(NumberFormatValues);
            // romanFlag is 1 while the scan is inside a \* switch. Each "\*" token flips it, so a
            // second "\*" turns it back to 0.
            int romanFlag = 0;
            oldFormat = defFormat;
            for (i = 0; i <= arrayOfStrings.Length - 1; i++)
            {
                // "\\*" in C# source is the two-character token backslash-star, the field format
                // switch.
                if (arrayOfStrings[i].Equals("\\*"))
                {
                    if (romanFlag == 0)
                    {
                        romanFlag = 1;
                    }
                    else
                    {
                        romanFlag = 0;
                    }
                }
                else if (romanFlag != 1)
                {
                }
                else if (arrayOfStrings[i].Equals("roman"))
                {
                    // Lower-case "roman" selects LowerRoman, and upper-case "ROMAN" on the next
                    // branch selects UpperRoman. For example, ["PAGE", "\*", "ROMAN"] sets
                    // romanFlag to 1 at index 1 and returns UpperRoman at index 2.
                    oldFormat = NumberFormatValues.LowerRoman;
                }
                else
                {
                    oldFormat = arrayOfStrings[i].Equals("ROMAN") ? NumberFormatValues.UpperRoman : oldFormat;
                }
            }

            return oldFormat;
        }

        /// <summary>
        /// Processes block-level siblings starting at element, stopping after childLast -
        /// childFirst of them or at the end of the chain. element must already point at the first
        /// one to handle; childFirst only shortens the count. For each paragraph or table it
        /// advances docxInfo.controls.yPos. It records each element's height in
        /// sdtContentBlock.contents when flags.isInfo, getContentsHeight and a non-null
        /// sdtContentBlock coincide. isParentfirst marks the first element of its parent, where
        /// space before is dropped unless a page break applies. Always returns 1.
        /// </summary>
        internal static int ProcessBlockElements(DocxInfo docxInfo, OpenXmlElement element, DocxSdtContentBlock sdtContentBlock, DocxPrgShapes docxPrgShapes, [MarshalAs(UnmanagedType.U1)]
        bool getContentsHeight, [MarshalAs(UnmanagedType.U1)]
        bool isParentfirst, int childFirst, int childLast)
        {
            double paragraphDeltaSpacing;
            int result = 1;
            int sdtContContIterator = 0;
            DocxControls controls;
            double yPos;
            double tableHeight = 0;
            DocxPrgLinePrLinkList pNext;
            OpenXmlElement child = default(OpenXmlElement);
            DocxTableHeight docxTableHeight;
            DocxTblPr docxTblPr;
            int rowsIndex;
            DocxRowHeight[] rows;
            double t_yPos;
            DocxPrgLinePrLinkList pPrev;
            DocxPrgLinePrLinkList pLinePr;
            DocxFlags flags;
            byte c;
            DocxParagraphBorderList paragraphsBorderList;
            DocumentFormat.OpenXml.Wordprocessing.SimpleField simpleField;
            DocxPrgShapes docxPrgShapesSDT;
            Run runs;
            // paragraphDeltaSpacing holds the height of the most recent paragraph or table and is
            // what gets stored per content entry.
            paragraphDeltaSpacing = 0;
            // The border list is indexed by currElement, which starts at 0 and moves forward with
            // every sibling so it stays aligned with element.
            paragraphsBorderList = new DocxParagraphBorderList();
            paragraphsBorderList.currElement = 0;
            flags = docxInfo.flags;
            if ((flags.isRender || flags.getDocxObjects) && element != null)
            {
                // Borders are collected only when something will be drawn or gathered. The list is
                // sized one beyond the parent's child count.
                GetParagraphBorderList(docxInfo, element, 0, element.Parent.ChildElements.Count + 1, paragraphsBorderList);
            }
            // Nothing is processed when the range is empty or reversed.
            if (childFirst < childLast)
            {
                while (element != null)
                {
                    c = default(byte);
                    if (element is DocumentFormat.OpenXml.Wordprocessing.Paragraph)
                    {
                        c = 1;
                    }

                    if (c != 0)
                    {
                        DocxPrgShapes docxPrgShapesPrg;
                        double controlsYpos;
                        DocxSectCols cols;
                        // The paragraph is laid out into its own DocxPrgShapes. Drawing further
                        // down uses the caller's docxPrgShapes instead.
                        docxPrgShapesPrg = new DocxPrgShapes();
                        child = ((DocumentFormat.OpenXml.Wordprocessing.Paragraph)element).GetFirstChild<OpenXmlElement>();
                        // Saves yPos before any spacing is added. It is overwritten below once the
                        // previous paragraph's spacing after is applied, and becomes the position
                        // restored after drawing.
                        controlsYpos = docxInfo.controls.yPos;
                        cols = docxInfo.curSectPr.columns;
                        // LayoutParagraph fills docxInfo.docxPrgLinePr with this paragraph's
                        // lines, height and spacing, which the following steps read.
                        LayoutParagraph(docxInfo, child, docxPrgShapesPrg, GetColumnWidth(docxInfo), false, 0, ((DocumentFormat.OpenXml.Wordprocessing.Paragraph)element).ChildElements.Count);

                        /*Для текущего абзаца электронного документа делаем форматирование*/
                        docxInfo.docxPrgLinePr.firstPrgLineNum = 0;
                        pLinePr = docxInfo.docxPrgLinePr;
                        // -1 in lastPrgLineNum is kept as it is. Any other value is moved one past
                        // the line count so all lines of the paragraph are in range.
                        if (pLinePr.lastPrgLineNum != -1)
                        {
                            pLinePr.lastPrgLineNum = pLinePr.linesCount + 1;
                        }

                        pPrev = docxInfo.docxPrgLinePr;
                        // With contextual spacing on the previous paragraph, its spacing after is
                        // added only when the two paragraphs have different styles. Without it,
                        // the spacing after is always added.
                        if (pPrev.prevPrgContextualSpacing)
                        {
                            if (pPrev.currPrgStyle != pPrev.prevPrgStyle)
                            {
                                controls = docxInfo.controls;
                                controls.yPos = docxInfo.docxPrgLinePr.prevPrgSpacingAfter + controls.yPos;
                                controlsYpos = controls.yPos;
                            }
                        }
                        else
                        {
                            controls = docxInfo.controls;
                            controls.yPos = pPrev.prevPrgSpacingAfter + controls.yPos;
                            controlsYpos = controls.yPos;
                        }

                        // pInHalf is false only when both style references are non-null and equal.
                        // In that case no extra space before is added below.
                        bool pInHalf = true;
                        if (docxInfo.docxPrgLinePr.prevPrgStyle != null)
                        {
                            if (docxInfo.docxPrgLinePr.currPrgStyle != null)
                            {
                                pPrev = docxInfo.docxPrgLinePr;
                                pInHalf = pPrev.prevPrgStyle != pPrev.currPrgStyle ? pInHalf : false;
                            }
                        }

                        double pDiff = 0;
                        pNext = docxInfo.docxPrgLinePr;
                        // pDiff is the part of this paragraph's space before that exceeds the
                        // previous spacing after, so the gap equals the larger of the two.
                        // Example: before 12, after 8 gives pDiff 4 and a total gap of 8 + 4 = 12.
                        // Before 6, after 10 gives pDiff 0 and a gap of 10.
                        if (!pNext.prevPrgContextualSpacing && pInHalf)
                        {
                            double h1;
                            double h2;
                            h1 = pNext.currPrgSpacingBefore;
                            h2 = pNext.prevPrgSpacingAfter;
                            pDiff = h1 > h2 ? h1 - h2 : 0;
                        }

                        /*объект "абзац электронного документа" отформатирован*/

                        flags = docxInfo.flags;
                        if (flags.isRender || flags.getDocxObjects)
                        {
                            // The first element of a parent gets no space before, unless the
                            // paragraph carries a page break.
                            if (!isParentfirst || pNext.flags.havePageBreak)
                            {
                                controls = docxInfo.controls;
                                controls.yPos = controls.yPos + pDiff;
                            }

                            // Drawing runs only when layout produced at least one line. The line
                            // cursor is rewound to the first line and the horizontal position to
                            // the paragraph start before ProcessParagraph walks the runs again.
                            if (pNext.first != null)
                            {
                                pNext.nextIndex = 0;
                                pNext = docxInfo.docxPrgLinePr;
                                pNext.curr = pNext.first;
                                controls = docxInfo.controls;
                                controls.xPrgPos = 0;
                                controls.isFirstLine = true;

                                ProcessParagraph(docxInfo, child, docxPrgShapes, true, 0, ((DocumentFormat.OpenXml.Wordprocessing.Paragraph)element).ChildElements.Count, paragraphsBorderList);
                            }
                        }

                        pLinePr = docxInfo.docxPrgLinePr;
                        // Clearing both spacing-after values here means only what the next
                        // LayoutParagraph stores can be picked up by the next paragraph.
                        pLinePr.prevPrgSpacingAfter = 0;
                        pLinePr.currPrgSpacingAfter = 0;
                        controls = docxInfo.controls;
                        // yPos returns to the saved position (including the previous spacing after
                        // but not pDiff). The paragraph's height, plus pDiff under the same
                        // first-element rule as above, is published in controls.paragraphHeight
                        // before SetCurrentPosition is called.
                        controls.yPos = controlsYpos;
                        if (!isParentfirst || pLinePr.flags.havePageBreak)
                        {
                            pLinePr.prgHeight = pLinePr.prgHeight + pDiff;
                        }

                        controls.paragraphHeight = pLinePr.prgHeight;
                        paragraphDeltaSpacing = controls.paragraphHeight;
                        SetCurrentPosition(docxInfo, DocxCurrentPosition.iParagraph);
                    }
                    else
                    {
                        c = default(byte);
                        if (element is Table)
                        {
                            c = 1;
                        }

                        if (c != 0)
                        {
                            docxTableHeight = new DocxTableHeight();
                            docxTblPr = new DocxTblPr();
                            // The table's DocxTblPr starts cleared so no attributes from an
                            // earlier table leak into this one.
                            SetTblPrAttribsClear(docxTblPr);
                            child = ((Table)element).GetFirstChild<OpenXmlElement>();
                            // The first table child is passed through
                            // MoveToFirstDocxElementWithNewSectPr before measuring and drawing.
                            child = MoveToFirstDocxElementWithNewSectPr(docxInfo, child, 0);
                            yPos = docxInfo.controls.yPos;
                            // Measures every row from the current yPos. docxTableHeight then holds
                            // the total height, the per-row heights and the row count used below.
                            CalculateTableHeight(docxInfo, docxTableHeight, docxTblPr, child, yPos, true, 0, ((Table)element).ChildElements.Count, 0, -1);
                            tableHeight = docxTableHeight.tableHeight;
                            paragraphDeltaSpacing = tableHeight;
                            // With flags.isInfo the table is only measured and page or column
                            // boundaries are recorded; otherwise its rows are processed and, when
                            // rendering, drawn.
                            if (docxInfo.flags.isInfo)
                            {
                                controls = docxInfo.controls;
                                // A table that runs past the logical page height is split. Page
                                // entries in docxPageElements are 1-based, hence curPageNum - 1.
                                if (controls.pageLogicalHeight < yPos + tableHeight)
                                {
                                    rowsIndex = 0;
                                    SetCurrentPosition(docxInfo, DocxCurrentPosition.iTable);
                                    rows = docxTableHeight.rows;
                                    // Splitting inside the table happens only if the first row
                                    // fits at the current position. Otherwise the whole table
                                    // moves on, in the branch below.
                                    if (docxInfo.controls.pageLogicalHeight >= rows[0].rowHeight + yPos)
                                    {
                                        double maxRowHeight;
                                        maxRowHeight = yPos;
                                        rowsIndex = 0;
                                        if (0 < docxTableHeight.rowsCount - 1)
                                        {
                                            // Adds row heights to yPos until the running total
                                            // passes the page height or the second-to-last row
                                            // index is reached. Example: yPos 700, page height
                                            // 800, rows 50, 60, 70: the total goes 750 then 810,
                                            // and the loop stops with rowsIndex 2.
                                            while (docxInfo.controls.pageLogicalHeight >= maxRowHeight)
                                            {
                                                maxRowHeight = rows[rowsIndex].rowHeight + maxRowHeight;
                                                rowsIndex = rowsIndex + 1;
                                                if (rowsIndex >= docxTableHeight.rowsCount - 1)
                                                {
                                                    break;
                                                }
                                            }
                                        }

                                        // The current page ends inside this table, with row
                                        // rowsIndex - 1 as its last row.
                                        docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.parent = docxInfo.parentElementsCount;
                                        docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.child = ((Table)element).ChildElements.Count;
                                        docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.prgLineNum = 0;
                                        docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.rowNum = rowsIndex - 1;
                                        // Subtracts the height of the rows before rowsIndex - 1
                                        // from the table height to get the part carried over. With
                                        // the numbers above: 180 - (810 - 60 - 700) = 130, the
                                        // height of rows 1 and 2.
                                        docxInfo.controls.yPos = docxTableHeight.tableHeight - (maxRowHeight - docxTableHeight.rows[rowsIndex - 1].rowHeight - yPos);
                                    }
                                    else
                                    {
                                        // When not even the first row fits, the page is closed one
                                        // parent element earlier and the full table height carries
                                        // over.
                                        docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.parent = docxInfo.parentElementsCount - 1;
                                        docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.child = ((Table)element).ChildElements.Count;
                                        docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.prgLineNum = 0;
                                        docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.rowNum = docxTableHeight.rowsCount;
                                        docxInfo.controls.yPos = docxTableHeight.tableHeight;
                                    }

                                    int z;
                                    // The value NextColumn returns becomes the current page
                                    // number. yPos is then shifted by the column's vertical
                                    // origin.
                                    z = NextColumn(docxInfo);
                                    docxInfo.curPageNum = z;
                                    docxInfo.controls.yPos += GetColumnPosY(docxInfo);
                                    // The new page starts at this parent element at row rowsIndex
                                    // and ends, for now, at the table's last row. It also takes
                                    // the current section properties.
                                    docxInfo.docxPageElements[z - 1].first.parent = docxInfo.parentElementsCount;
                                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].first.child = 0;
                                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].first.prgLineNum = 0;
                                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].first.rowNum = rowsIndex;
                                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].last.rowNum = docxTableHeight.rowsCount;
                                    docxInfo.docxPageElements[docxInfo.curPageNum - 1].sectPr = docxInfo.curSectPr;
                                }
                                else
                                {
                                    controls = docxInfo.controls;
                                    // A table that fits just moves yPos past its full height.
                                    controls.yPos = yPos + tableHeight;
                                }
                            }
                            else
                            {
                                // Rows are drawn from the current horizontal paragraph position
                                // and the current yPos, both stored on docxTableHeight as the
                                // table origin.
                                docxTableHeight.xTableStartPos = docxInfo.controls.xPrgPos;
                                docxInfo.controls.isFirstLine = true;
                                controls = docxInfo.controls;
                                controls.xPos = 0;
                                t_yPos = controls.yPos;
                                docxTableHeight.yTableStartPos = t_yPos;
                                ProcessTableRows(docxInfo, docxTableHeight, docxTblPr, child, true, childFirst, ((Table)element).ChildElements.Count, 0, -1);
                                docxInfo.controls.xPrgPos = 0;
                                // Borders are drawn after all rows, using the table's own text
                                // direction, which is copied into docxPrgPr first.
                                if (docxInfo.flags.isRender)
                                {
                                    docxInfo.docxPrgPr.textDirection = docxTableHeight.tableTextDirection;
                                    DrawTableBorders(docxInfo, docxTableHeight, docxTblPr, 0, -1);
                                }

                                // yPos is set from the position saved before the rows, not from
                                // where row processing left it.
                                docxInfo.controls.yPos = docxTableHeight.tableHeight + yPos;
                            }

                            // A table leaves no pending spacing after for the next paragraph.
                            docxInfo.docxPrgLinePr.prevPrgSpacingAfter = 0;
                        }
                        else
                        {
                            c = default(byte);
                            if (element is DocumentFormat.OpenXml.Wordprocessing.SimpleField)
                            {
                                c = 1;
                            }

                            if (c != 0)
                            {
                                simpleField = (DocumentFormat.OpenXml.Wordprocessing.SimpleField)element;
                                ProcessSimpleField(docxInfo, simpleField, docxPrgShapes);
                            }
                            else
                            {
                                c = default(byte);
                                if (element is DocumentFormat.OpenXml.Wordprocessing.Run)
                                {
                                    c = 1;
                                }

                                if (c != 0)
                                {
                                    runs = (DocumentFormat.OpenXml.Wordprocessing.Run)element;
                                    child = runs.GetFirstChild<OpenXmlElement>();
                                    // A bare run at block level is processed with the shared run
                                    // properties and the caller's shapes.
                                    ProcessRun(docxInfo, child, docxPrgShapes, docxInfo.docxRunPr);
                                }
                                else
                                {
                                    c = default(byte);
                                    // A smartTag that the SDK reads as an unknown element is
                                    // recognised by its local name, and its children are processed
                                    // like run content.
                                    if (element is OpenXmlUnknownElement && element.LocalName == "smartTag")
                                    {
                                        c = 1;
                                    }

                                    if (c != 0)
                                    {
                                        OpenXmlElement pSmartTagRun;
                                        pSmartTagRun = element;
                                        child = pSmartTagRun.GetFirstChild<OpenXmlElement>();
                                        ProcessSmartTag(docxInfo, child, docxPrgShapes, docxInfo.docxRunPr);
                                    }
                                    else if (IsInsertedRun(element))
                                    {
                                        ProcessInsertedRun(docxInfo, element, docxPrgShapes);
                                    }
                                    else if (IsSectionProperties(element))
                                    {
                                        ProcessBodySectionProperties(docxInfo, element);
                                    }
                                    else if (IsSdtBlock(element))
                                    {
                                        // A block content control draws into its own DocxPrgShapes
                                        // with drawShapes set. childLast -1 lets ProcessSdtBlock
                                        // take the content's full child count.
                                        docxPrgShapesSDT = new DocxPrgShapes();
                                        docxPrgShapesSDT.drawShapes = true;
                                        child = ((SdtBlock)element).GetFirstChild<OpenXmlElement>();
                                        ProcessSdtBlock(docxInfo, child, docxPrgShapesSDT, false, isParentfirst, -1, 0, -1);
                                    }
                                }
                            }
                        }
                    }

                    // Heights are stored by position: entry sdtContContIterator gets the height of
                    // the element just processed, and the entry object is created on first use.
                    if (docxInfo.flags.isInfo && getContentsHeight && sdtContentBlock != null)
                    {
                        if (sdtContentBlock.contents[sdtContContIterator] == null)
                        {
                            sdtContentBlock.contents[sdtContContIterator] = new DocxSdtContHeight();
                        }

                        sdtContentBlock.contents[sdtContContIterator].height = paragraphDeltaSpacing;
                    }

                    sdtContContIterator = sdtContContIterator + 1;
                    // Run and paragraph properties are reset to the document defaults after every
                    // element, so formatting never carries into the next sibling.
                    SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxInfo.docxRunPrDefault);
                    SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxInfo.docxPrgPrDefault);
                    element = element.NextSibling();
                    paragraphsBorderList.currElement = paragraphsBorderList.currElement + 1;
                    // Only the first element processed in this call is treated as first in its
                    // parent.
                    isParentfirst = false;
                    // Example: childFirst 2 and childLast 5 stop the loop after three elements.
                    if (sdtContContIterator + childFirst >= childLast)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the run properties found among the sdtPr children to docxInfo.docxRunPr. Other
        /// children are skipped. Always returns 1.
        /// </summary>
        internal static int ProcessSdtRunProperties(DocxInfo docxInfo, OpenXmlElement element)
        {
            int result = 1;
            OpenXmlElement el = default(OpenXmlElement);
            RunProperties runProperties;
            byte c;
            if (element != null)
            {
                do
                {
                    c = default(byte);
                    if (element is RunProperties)
                    {
                        c = 1;
                    }

                    if (c != 0)
                    {
                        runProperties = (RunProperties)element;
                        el = runProperties.GetFirstChild<OpenXmlElement>();
                        // fromStyle 0 is passed, so these properties are handled as direct
                        // formatting in RunPropertiesProcess.
                        RunPropertiesProcess(docxInfo, el, docxInfo.docxRunPr, 0);
                    }

                    element = element.NextSibling();
                }
                while (element != null);
            }

            return result;
        }

        /// <summary>
        /// Same walk as ProcessSdtRunProperties, over the children of sdtEndPr. Run properties
        /// found there also go into the shared docxInfo.docxRunPr.
        /// </summary>
        internal static int ProcessSdtEndRunProperties(DocxInfo docxInfo, OpenXmlElement element)
        {
            int result = 1;
            OpenXmlElement el = default(OpenXmlElement);
            RunProperties runProperties;
            byte c;
            if (element != null)
            {
                do
                {
                    c = default(byte);
                    if (element is RunProperties)
                    {
                        c = 1;
                    }

                    if (c != 0)
                    {
                        runProperties = (RunProperties)element;
                        el = runProperties.GetFirstChild<OpenXmlElement>();
                        RunPropertiesProcess(docxInfo, el, docxInfo.docxRunPr, 0);
                    }

                    element = element.NextSibling();
                }
                while (element != null);
            }

            return result;
        }

        /// <summary>
        /// Handles one block content control: its sdtPr and sdtEndPr run properties go into
        /// docxInfo.docxRunPr, and its sdtContent children are passed to ProcessBlockElements. The
        /// schema orders sdtPr and sdtEndPr before sdtContent, so the properties are loaded before
        /// the content is reached. isParent is passed on as getContentsHeight with no
        /// content-height holder. Always returns 1.
        /// </summary>
        internal static int ProcessSdtBlock(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes, [MarshalAs(UnmanagedType.U1)]
        bool isParent, [MarshalAs(UnmanagedType.U1)]
        bool isParentfirst, int sdtNum, int childFirst, int childLast)
        {
            int result = 1;
            OpenXmlElement el = default(OpenXmlElement);
            SdtProperties contBlockProperties;
            SdtEndCharProperties blockProperties;
            SdtContentBlock sdtContentBlock;
            byte c;
            if (element != null)
            {
                do
                {
                    c = default(byte);
                    if (element is SdtProperties)
                    {
                        c = 1;
                    }

                    if (c != 0)
                    {
                        contBlockProperties = (SdtProperties)element;
                        el = contBlockProperties.GetFirstChild<OpenXmlElement>();
                        ProcessSdtRunProperties(docxInfo, el);
                    }
                    else
                    {
                        c = default(byte);
                        if (element is SdtEndCharProperties)
                        {
                            c = 1;
                        }

                        if (c != 0)
                        {
                            blockProperties = (SdtEndCharProperties)element;
                            el = blockProperties.GetFirstChild<OpenXmlElement>();
                            ProcessSdtEndRunProperties(docxInfo, el);
                        }
                        else
                        {
                            c = default(byte);
                            if (element is SdtContentBlock)
                            {
                                c = 1;
                            }

                            if (c != 0)
                            {
                                sdtContentBlock = (SdtContentBlock)element;
                                el = sdtContentBlock.GetFirstChild<OpenXmlElement>();
                                // childLast -1 means the whole content. It is replaced by the
                                // content's child count before the range is passed on.
                                if (childLast == -1)
                                {
                                    childLast = ((SdtContentBlock)element).ChildElements.Count;
                                }

                                ProcessBlockElements(docxInfo, el, null, docxPrgShapes, isParent, isParentfirst, childFirst, childLast);
                            }
                        }
                    }

                    element = element.NextSibling();
                }
                while (element != null);
            }

            return result;
        }

        /// <summary>
        /// Handles a content control wrapped around table cells in a row. It measures each wrapped
        /// cell and updates the caller's cell index and row height through the pointers, so
        /// counting continues across plain and wrapped cells in the same row. Always returns 1.
        /// </summary>
        internal static unsafe int ProcessSdtCell(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes, DocxTableHeight docxTableHeight, DocxTblPr docxTblPr, int rowsIndex, int* cellCount, double* rowHeight, int bDrawRowProp)
        {
            int result = 1;
            SdtProperties sdtBlockProperties;
            SdtContentCell sdtContentCell;
            DocumentFormat.OpenXml.OpenXmlElement sdtContentCellChild;
            double cellHeight;
            OpenXmlElement child;
            TableCell tableCell;
            DocxCellHeight cell;
            byte c;
            if (element != null)
            {
                do
                {
                    c = default(byte);
                    if (element is SdtProperties)
                    {
                        c = 1;
                    }

                    if (c != 0)
                    {
                        sdtBlockProperties = (SdtProperties)element;
                        child = sdtBlockProperties.GetFirstChild<OpenXmlElement>();
                        // Only sdtPr is read for run properties here; other children besides the
                        // cell content are passed over.
                        ProcessSdtRunProperties(docxInfo, child);
                    }
                    else
                    {
                        c = default(byte);
                        if (element is SdtContentCell)
                        {
                            c = 1;
                        }

                        if (c != 0)
                        {
                            sdtContentCell = (SdtContentCell)element;
                            // Several cells may sit inside one sdtContent, so all of its children
                            // are walked and only TableCell elements are measured.
                            sdtContentCellChild = sdtContentCell.GetFirstChild<OpenXmlElement>();
                            while (sdtContentCellChild != null)
                            {
                                c = default(byte);
                                if (sdtContentCellChild is TableCell)
                                {
                                    c = 1;
                                }

                                if (c != 0)
                                {
                                    tableCell = (TableCell)sdtContentCellChild;
                                    // Each cell starts its content on a first line before its
                                    // height is computed.
                                    docxInfo.controls.isFirstLine = true;
                                    child = tableCell.GetFirstChild<OpenXmlElement>();
                                    // The height is computed for the cell at the current
                                    // *cellCount index of row rowsIndex.
                                    cellHeight = GetCellContentHeight(docxInfo, docxTableHeight, child, docxTblPr, rowsIndex, *cellCount);
                                    // The height and conditional formatting are stored in the
                                    // row's cell table only when getTableHeight is set. The
                                    // counters below are updated either way.
                                    if (docxTableHeight.getTableHeight)
                                    {
                                        cell = docxTableHeight.rows[rowsIndex].cells[*cellCount];
                                        cell.cellContentHeight = cellHeight;
                                        applyCnfStyle(cell.cellCnfStyle, docxTblPr.cell.cnfStyle);
                                    }

                                    *cellCount = *cellCount + 1;
                                    // The row height becomes the tallest cell so far. Example:
                                    // *rowHeight 20 with wrapped cells of 15 and 30 ends at 30,
                                    // and *cellCount rises by 2.
                                    if (cellHeight > *rowHeight)
                                    {
                                        *rowHeight = cellHeight;
                                    }

                                    // Grid-span attributes on docxTblPr are advanced once per
                                    // cell, so they stay in step with *cellCount.
                                    IncrementGridSpanAttribs(docxTblPr);
                                }

                                sdtContentCellChild = sdtContentCellChild.NextSibling();
                            }
                        }
                    }

                    element = element.NextSibling();
                }
                while (element != null);
            }

            return result;
        }
    }
