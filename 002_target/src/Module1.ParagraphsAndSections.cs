/*
 * Reads WordprocessingML paragraph, hyperlink, form-field and section-column elements into the
 * shared DocxInfo and DocxPrgShapes state, and, when rendering, draws paragraph shading and
 * borders. ProcessParagraph walks a run of sibling elements and keeps local copies of paragraph
 * and run properties. Before each child kind is handed to its processor, it writes those copies
 * back into docxInfo, and it writes them back again at the end. Hyperlink children are wrapped by
 * two SetHyperlink calls, the first setting the target and anchor and the second clearing them.
 * GetSectionColumns fills the column widths that SetPageLayout later reads to size the logical
 * page.
 */
using DocXFilter;
using System;
using System.Collections.Generic;

using System.Xml;
using System.IO.Packaging;
using System.Collections;

using System.Runtime.InteropServices;
using System.Security;


using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

    partial class Module1
    {
        //checkbox Fields
        internal static int GetFormFieldData(DocxInfo docxInfo, OpenXmlElement element, DocxFieldChar docxFieldChar)
        {
            // The walk starts at the first child of the passed element, not at the element itself.
            // Each child is then tested by type, and its siblings are followed until none remain.
            element = element.GetFirstChild<OpenXmlElement>();
            if (element != null)
                do
                {
                    // The name entry is read directly. For a checkbox entry, the loop below
                    // descends one more level into its children.
                    if (element as FormFieldName != null)
                        docxFieldChar.ffData.name = ((FormFieldName)element).Val.ToString();
                    else if (element as DocumentFormat.OpenXml.Wordprocessing.CheckBox != null)
                    {
                        OpenXmlElement t = ((DocumentFormat.OpenXml.Wordprocessing.CheckBox)element).GetFirstChild<OpenXmlElement>();
                        if (t != null)
                            do
                            {
                                // The size is stored only when the attribute is present, and it is
                                // converted through CIntFromExtantion.
                                if (t as FormFieldSize != null)
                                {
                                    if (((FormFieldSize)t).Val != null)
                                        docxFieldChar.ffData.size = CIntFromExtantion(((FormFieldSize)t).Val.Value);
                                }
                                else if (t as DocumentFormat.OpenXml.Wordprocessing.DefaultCheckBoxFormFieldState != null)
                                {
                                    // Both the default state and the Checked element write the
                                    // same @checked field, so whichever sibling appears later in
                                    // the checkbox overrides the earlier one.
                                    if (((DefaultCheckBoxFormFieldState)t).Val != null)
                                        docxFieldChar.ffData.@checked = ((DefaultCheckBoxFormFieldState)t).Val.Value;
                                }
                                else if (t as DocumentFormat.OpenXml.Wordprocessing.Checked != null)
                                {
                                    // A Checked element with no Val attribute counts as checked,
                                    // so an empty element sets @checked to true.
                                    if (((DocumentFormat.OpenXml.Wordprocessing.Checked)t).Val != null)
                                        docxFieldChar.ffData.@checked = ((DocumentFormat.OpenXml.Wordprocessing.Checked)t).Val.Value;
                                    else
                                        docxFieldChar.ffData.@checked = true;
                                }
                                t = t.NextSibling();
                            } while (t != null);
                    }
                    element = element.NextSibling();
                } while (element != null);
            // Returns 1 in every path; callers cannot tell from the result whether any form-field
            // data was found.
            return 1;
        }

        /// <summary>
        /// Unlike GetFormFieldData, this walks the passed element and its following siblings, not
        /// its children. Only Fallback branches are used; any other sibling, such as a Choice
        /// branch, is skipped.
        /// </summary>
        internal static int ProcessAlternateContent(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes)
        {
            if (element != null)
                do
                {
                    if (element as AlternateContentFallback != null)
                    {
                        OpenXmlElement curElement = ((AlternateContentFallback)element).GetFirstChild<OpenXmlElement>();
                        if (curElement != null)
                            do
                            {
                                // For each VML Picture inside a Fallback, its first child and its
                                // child count go to ProcessVmlShapes, with false and 0 as the
                                // remaining arguments.
                                if (curElement as Picture != null)
                                {
                                    Picture typedChildElement = (Picture)(curElement);
                                    OpenXmlElement table = typedChildElement.GetFirstChild<OpenXmlElement>();
                                    ProcessVmlShapes(docxInfo, table, docxPrgShapes, false, 0, typedChildElement.ChildElements.Count);
                                }
                                curElement = curElement.NextSibling();
                            } while (curElement != null);
                    }
                    element = element.NextSibling();
                } while (element != null);
            return 1;
        }

        /// <summary>
        /// The first thing done is to reset the hyperlink state, so a call with useHyperlink false
        /// does nothing except clear. ProcessParagraph uses exactly that to end a hyperlink after
        /// its runs.
        /// </summary>
        internal static void SetHyperlink(DocxInfo docxInfo, Hyperlink hyperlink, DocxPrgShapes docxPrgShapes, [MarshalAs(UnmanagedType.U1)]bool useHyperlink)
        {
            if (docxPrgShapes != null)
            {
                //clear
                docxPrgShapes.useHyperlink = false;
                docxPrgShapes.hyperlink.target = "";
                docxPrgShapes.hyperlink.anchor = "";

                // The target and the anchor are set independently. useHyperlink becomes true if
                // either one is found, so an anchor-only link still activates it.
                if (useHyperlink)
                {
                    //the target
                    if (hyperlink.Id != null && hyperlink.Id.Value != null)
                    {
                        string id = hyperlink.Id.Value;
                        // The hyperlink Id is looked up among the document part's external
                        // relationships to get the real destination.
                        DocumentFormat.OpenXml.Packaging.ReferenceRelationship referenceRelationship = docxInfo.docPart.GetReferenceRelationship(id);
                        // Only absolute URIs are taken. A relative relationship target leaves the
                        // target as an empty string, and useHyperlink stays false unless an anchor
                        // sets it.
                        if (referenceRelationship != null && referenceRelationship.Uri != null && referenceRelationship.Uri.IsAbsoluteUri
                            && referenceRelationship.Uri.AbsoluteUri != null)
                        {
                            docxPrgShapes.useHyperlink = useHyperlink;
                            docxPrgShapes.hyperlink.target = referenceRelationship.Uri.AbsoluteUri;
                        }
                    }

                    //the anchor
                    if (hyperlink.Anchor != null && hyperlink.Anchor.Value != null)
                    {
                        docxPrgShapes.hyperlink.anchor = hyperlink.Anchor.Value;
                        docxPrgShapes.useHyperlink = useHyperlink;
                    }
                }
            }
        }

        /// <summary>
        /// Draws up to four border edges around the rectangle that GetStyleBorderRect computes. Any
        /// non-1 status from that call is returned unchanged. When there is no current line record,
        /// nothing is drawn and 1 is returned.
        /// </summary>
        internal static unsafe int DrawParagraphBorders(DocxInfo docxInfo, DocxPrgPr docxPrgPr, double xPos, double yPos, DocxParagraphBorderList paragraphBorderList)
        {
            if (docxInfo.docxPrgLinePr.curr == null)
                return 1;

            RectDimensions docxParagraphBorder = new RectDimensions();
            double siX, siY, sfX, sfY;

            int ret = GetStyleBorderRect(docxInfo, docxPrgPr, xPos, yPos, paragraphBorderList, docxParagraphBorder);
            if (1 != ret)
                return ret;

            // (siX, siY) is the rectangle's top-left corner and (sfX, sfY) its bottom-right
            // corner. For example, x=10, width=100, y=20 and height=30 give the corners (10,20)
            // and (110,50).
            siX = sfX = docxParagraphBorder.x;
            sfX += docxParagraphBorder.width;

            siY = sfY = docxParagraphBorder.y;
            sfY += docxParagraphBorder.height;

            DocxPrBorder border;
            // Each edge is drawn only when its haveBorder is non-zero. Continuing the example, the
            // top edge runs from (10,20) to (110,20) and the right edge from (110,20) to (110,50).
            border = docxPrgPr.prgBorders.top;
            if (border.haveBorder != 0)
                DrawBorderLine(docxInfo.engineDispatch, border, siX, siY, sfX, siY);

            border = docxPrgPr.prgBorders.left;
            if (border.haveBorder != 0)
                DrawBorderLine(docxInfo.engineDispatch, border, siX, siY, siX, sfY);

            border = docxPrgPr.prgBorders.right;
            if (border.haveBorder != 0)
                DrawBorderLine(docxInfo.engineDispatch, border, sfX, siY, sfX, sfY);

            border = docxPrgPr.prgBorders.bottom;
            if (border.haveBorder != 0)
                DrawBorderLine(docxInfo.engineDispatch, border, siX, sfY, sfX, sfY);

            return 1;
        }

        /// <summary>
        /// Processes the siblings of element, at most childLast minus childFirst of them. For
        /// example, childFirst=2 and childLast=5 handle element and its next two siblings. When
        /// isParent is true, each handled element increments docxInfo.childElementsCount.
        /// </summary>
        internal static int ProcessParagraph(DocxInfo docxInfo, OpenXmlElement element, DocxPrgShapes docxPrgShapes, [MarshalAs(UnmanagedType.U1)]bool isParent, int childFirst, int childLast, DocxParagraphBorderList paragraphBorderList)
        {
            int i;
            DocxPrgPr curPrgPr;
            DocxRunPr curRunPr;
            OpenXmlElement child;
            RectDimensions docxParagraphBorder;
            // Three fresh locals hold this paragraph's working properties: the run defaults, the
            // paragraph-level run properties and the paragraph properties. They are seeded from
            // the document-wide defaults so that a paragraph without pPr still has complete
            // values.
            DocxPrgPr docxPrgPr = new DocxPrgPr();
            DocxRunPr docxRunPrDefault = new DocxRunPr();
            DocxRunPr docxRunPr = new DocxRunPr();

            SetRunPrAttribsFromRunPr(docxRunPrDefault, docxInfo.docxRunPrDefault);
            SetRunPrAttribsFromRunPr(docxRunPr, docxInfo.docxRunPrDefault);
            SetPrgPrAttribsFromPrgPr(docxPrgPr, docxInfo.docxPrgPrDefault);

            i = childFirst;
            // The right-tab flag is reset both here and after the loop, so it never carries over
            // from one paragraph to the next.
            docxInfo.flags.isRightTab = false;

            DocxSectPr curSectPr = docxInfo.curSectPr;
            // The paragraph's left edge is the current column's X offset plus the section's left
            // margin, and its top is the current Y plus the start offset. Shading and borders both
            // use these same coordinates.
            double xPos = curSectPr.columns.curPosX + curSectPr.marginLeft;

            DocxControls controls = docxInfo.controls;
            double yPos = controls.yPos + controls.yStartPos;
            controls.isFirstLine = true;

            if (childFirst < childLast && element != null)
                do
                {
                    if (element as ParagraphProperties != null)
                    {
                        OpenXmlElement curElement = ((ParagraphProperties)element).GetFirstChild<OpenXmlElement>();
                        // PrgPropertiesProcess receives docxInfo.docxPrgPr and the local run
                        // defaults. The locals are then refreshed from docxInfo, so later children
                        // see the paragraph's own properties.
                        PrgPropertiesProcess(docxInfo, curElement, docxInfo.docxPrgPr, docxRunPrDefault, (int)0);
                        SetRunPrAttribsFromRunPr(docxRunPr, docxInfo.docxRunPr);
                        SetPrgPrAttribsFromPrgPr(docxPrgPr, docxInfo.docxPrgPr);

                        //paragraph shading
                        if (docxInfo.flags.isRender && !docxInfo.flags.getPrgLinePr && docxPrgPr.shading.haveShading)
                        {
                            docxParagraphBorder = new RectDimensions();
                            if (1 == GetStyleBorderRect(docxInfo, docxPrgPr, xPos, yPos, paragraphBorderList, docxParagraphBorder))
                                DrawShadingRect(docxInfo, docxPrgPr.shading.fill, docxParagraphBorder.x, docxParagraphBorder.y, docxParagraphBorder.width, docxParagraphBorder.height);
                        }
                    }
                    else if (element as Run != null)
                    {
                        child = ((Run)element).GetFirstChild<OpenXmlElement>();
                        // Plain runs restore docxInfo from docxRunPrDefault. The smart tag, field,
                        // hyperlink and inserted-run branches below restore it from docxRunPr
                        // instead. Restoring before each child undoes any changes the previous
                        // child made to the shared state.
                        SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxRunPrDefault);
                        SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxPrgPr);
                        // A pending list label is emitted once, just before the first run, and the
                        // flag is then cleared so later runs in the paragraph do not repeat it.
                        if (docxInfo.flags.isNum)
                        {
                            ProcessListLabel(docxInfo, docxPrgPr, docxPrgShapes, docxInfo.docxCurNum);
                            docxInfo.flags.isNum = false;
                        }
                        ProcessRun(docxInfo, child, docxPrgShapes, docxInfo.docxRunPr);
                    }
                    else if (element is OpenXmlUnknownElement && element.LocalName == "smartTag")
                    {
                        child = element.GetFirstChild<OpenXmlElement>();
                        SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxRunPr);
                        SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxPrgPr);
                        ProcessSmartTag(docxInfo, child, docxPrgShapes, docxInfo.docxRunPr);
                    }
                    else if (element as SimpleField != null)
                    {
                        SimpleField simpleField = (SimpleField)element;
                        SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxRunPr);
                        SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxPrgPr);
                        ProcessSimpleField(docxInfo, simpleField, docxPrgShapes);
                    }
                    else if (element as Hyperlink != null)
                    {
                        child = ((Hyperlink)element).GetFirstChild<OpenXmlElement>();
                        SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxRunPr);
                        SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxPrgPr);

                        // The hyperlink is set before its runs and cleared after them. This limits
                        // useHyperlink and the target to the runs inside this element.
                        SetHyperlink(docxInfo, (Hyperlink)element, docxPrgShapes, true);
                        ProcessHyperlinkRuns(docxInfo, child, docxPrgShapes);
                        SetHyperlink(docxInfo, (Hyperlink)element, docxPrgShapes, false);
                    }
                    else if (element as InsertedRun != null)
                    {
                        child = ((InsertedRun)element).GetFirstChild<OpenXmlElement>();
                        SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxRunPr);
                        SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxPrgPr);
                        ProcessInsertedRun(docxInfo, child, docxPrgShapes);
                    }
                    else if (IsSectionProperties(element))
                        ProcessBodySectionProperties(docxInfo, element);
                    if (isParent)
                        docxInfo.childElementsCount++;
                    element = element.NextSibling();
                } while (++i < childLast && element != null);

            // After the children are processed, the lowest bit of uPosition is set on the most
            // recently collected object, which marks the last object produced up to the end of
            // this paragraph.
            if (docxInfo.flags.getDocxObjects && docxInfo.pDocxObjects.Count > 0)
            {
                var pdfObject = docxInfo.pDocxObjects[docxInfo.pDocxObjects.Count - 1];
                pdfObject.uPosition |= 1u;
            }

            // Borders are drawn after the content, using the same xPos and yPos that were captured
            // before the loop.
            if (docxInfo.flags.isRender && !docxInfo.flags.getPrgLinePr)
                DrawParagraphBorders(docxInfo, docxPrgPr, xPos, yPos, paragraphBorderList);

            docxInfo.flags.isRightTab = false;

            // At the end, docxInfo's paragraph properties are always restored from the local copy.
            // Its run properties are restored only when the pass is not gathering line properties.
            if (!docxInfo.flags.getPrgLinePr)
                SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxRunPr);

            SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxPrgPr);
            return 1;
        }

        /// <summary>
        /// Each of these predicates returns true exactly when the element is an instance of the
        /// named Open XML class. They return false for null or for any other type.
        /// </summary>
        internal static bool IsColor(OpenXmlElement u)
        {
            return u as DocumentFormat.OpenXml.Wordprocessing.Color != null;
        }
        internal static bool IsHighlight(OpenXmlElement u)
        {
            return u as DocumentFormat.OpenXml.Wordprocessing.Highlight != null;
        }
        internal static bool IsVerticalTextAlignment(OpenXmlElement u)
        {
            return u as VerticalTextAlignment != null;
        }
        internal static bool IsPosition(OpenXmlElement u)
        {
            return u as Position != null;
        }
        internal static bool IsCharacterScale(OpenXmlElement u)
        {
            return u as CharacterScale != null;
        }
        internal static bool IsShadow(OpenXmlElement u)
        {
            return u as Shadow != null;
        }
        internal static bool IsOutline(OpenXmlElement u)
        {
            return u as Outline != null;
        }
        internal static bool IsEmboss(OpenXmlElement u)
        {
            return u as Emboss != null;
        }
        internal static bool IsImprint(OpenXmlElement u)
        {
            return u as Imprint != null;
        }
        internal static bool IsFitText(OpenXmlElement u)
        {
            return u as FitText != null;
        }
        internal static bool IsRunFonts(OpenXmlElement u)
        {
            return u as RunFonts != null;
        }
        internal static bool IsComplexScript(OpenXmlElement u)
        {
            return u as ComplexScript != null;
        }
        internal static bool IsBoldComplexScript(OpenXmlElement u)
        {
            return u as BoldComplexScript != null;
        }
        internal static bool IsItalicComplexScript(OpenXmlElement u)
        {
            return u as ItalicComplexScript != null;
        }
        internal static bool IsFontSizeComplexScript(OpenXmlElement u)
        {
            return u as FontSizeComplexScript != null;
        }
        internal static bool IsSpacing(OpenXmlElement u)
        {
            return u as Spacing != null;
        }
        internal static bool IsRunStyle(OpenXmlElement u)
        {
            return u as RunStyle != null;
        }
        internal static bool IsBorder(OpenXmlElement u)
        {
            return u as Border != null;
        }
        internal static bool IsShading(OpenXmlElement u)
        {
            return u as Shading != null;
        }
        internal static bool IsBiDi(OpenXmlElement u)
        {
            return u as BiDi != null;
        }
        internal static bool IsPageBreakBefore(OpenXmlElement u)
        {
            return u as PageBreakBefore != null;
        }
        internal static bool IsFieldChar(OpenXmlElement u)
        {
            return u as FieldChar != null;
        }
        internal static bool IsSymbolChar(OpenXmlElement u)
        {
            return u as SymbolChar != null;
        }
        internal static bool IsAlternateContent(OpenXmlElement u)
        {
            return u as AlternateContent != null;
        }
        internal static bool IsPositionalTab(OpenXmlElement u)
        {
            return u as PositionalTab != null;
        }

        /// <summary>
        /// Passes the four arguments unchanged to GetTempFileNameW and returns its result. The
        /// pointed-to buffers belong to the caller.
        /// </summary>
        internal static unsafe uint GetTempFileName(char* lpPathName, char* lpPrefixString, uint uUnique, char* lpTempFileName)
        {
            return GetTempFileNameW(lpPathName, lpPrefixString, uUnique, lpTempFileName);
        }

        /// <summary>
        /// Uses only the first package relationship of the main document type and resolves its
        /// target against the package root "/". It returns null when there is no such relationship.
        /// The returned reader holds the part stream open.
        /// </summary>
        internal static XmlTextReader GetToDocxPart(System.IO.Packaging.Package myPackage)
        {
            XmlTextReader xmlTextReader = null;
            using (IEnumerator<PackageRelationship> enumerator = myPackage.GetRelationshipsByType(DocxOfficeResource.DocumentRelationshipType).GetEnumerator())
                if (enumerator.MoveNext())
                {
                    PackageRelationship current = enumerator.Current;
                    Uri partUri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), current.TargetUri);
                    xmlTextReader = new XmlTextReader(myPackage.GetPart(partUri).GetStream());
                }
            return xmlTextReader;
        }

        /// <summary>
        /// Resets the section to a single column at X position 0. A Columns element then overrides
        /// the count, the separator and the equal-width flag. A null element therefore produces one
        /// equal-width column that spans the text area.
        /// </summary>
        internal static int GetSectionColumns(DocxInfo docxInfo, OpenXmlElement element, DocxSectPr docxSectPr)
        {
            DocXFilter.DocxSectCols sCols;
            int sCol;

            docxSectPr.columns.count = 1;
            docxSectPr.columns.curCol = 1;
            docxSectPr.columns.curPosX = 0.0;

            bool equal = true;
            // Casting null succeeds in C#, so every later read of columns is guarded by the null
            // check on element.
            var columns = (Columns)element;
            if (element != null)
            {
                if (columns.ColumnCount != null)
                    docxSectPr.columns.count = columns.ColumnCount.Value;

                if (columns.Separator != null)
                    docxSectPr.columns.separator = columns.Separator.Value;

                if (columns.EqualWidth != null)
                    equal = columns.EqualWidth.Value;
            }

            sCols = docxSectPr.columns;
            // The column array is allocated only when it does not already exist. After that, each
            // slot is created when it is first used.
            if (sCols.col == null)
                sCols.col = new DocxSectCol[sCols.count];

            int space = 0;
            // The spacing is converted from document units to device pixels at the page DPI and
            // then truncated to an int.
            if (element != null && columns.Space != null)
                space = (int)Module1.DXFromEU(docxInfo.pageDPI, Module1.CIntFromExtantion(columns.Space.Value));

            if (equal == true)
            {
                sCols = docxSectPr.columns;
                sCol = sCols.count;
                // The text width, minus the gaps between columns, is split evenly. For example,
                // pageWidth 816, margins 96 and 96, two columns and space 48 give (816-192-48)/2 =
                // 288 for each column.
                double width = (docxSectPr.pageWidth - docxSectPr.marginLeft - docxSectPr.marginRight - ((sCol - 1) * space)) / sCol;
                int i;
                double sp = space;

                for (i = 0; i < sCol; i++)
                {
                    if (sCols.col[i] == null)
                        docxSectPr.columns.col[i] = new DocxSectCol();
                    sCols = docxSectPr.columns;
                    DocxSectCol dSCol = sCols.col[i];
                    dSCol.width = (int)width;
                    dSCol.space = sp;
                }
            }
            else
            {
                // In the unequal case, the Column children fill the slots in order. Children
                // beyond the column count are ignored. Each slot defaults to width 0 and the
                // section spacing until the child's own attributes override them.
                sCol = 0;
                OpenXmlElement currElement = null;
                if (element != null)
                    currElement = columns.GetFirstChild<OpenXmlElement>();
                if (currElement != null)
                    do
                    {
                        if (currElement as DocumentFormat.OpenXml.Wordprocessing.Column != null)
                        {
                            sCols = docxSectPr.columns;
                            if (sCol < sCols.count)
                            {
                                var column = (DocumentFormat.OpenXml.Wordprocessing.Column)currElement;
                                if (sCols.col[sCol] == null)
                                    docxSectPr.columns.col[sCol] = new DocxSectCol();

                                DocxSectCol dSCol = docxSectPr.columns.col[sCol];
                                dSCol.width = 0.0;
                                dSCol.space = space;

                                if (column.Width != null)
                                    docxSectPr.columns.col[sCol].width = Module1.DXFromEU(docxInfo.pageDPI, Module1.CIntFromExtantion(column.Width.Value));

                                if (column.Space != null)
                                    docxSectPr.columns.col[sCol].space = Module1.DXFromEU(docxInfo.pageDPI, Module1.CIntFromExtantion(column.Space.Value));

                                sCol++;
                            }
                        }
                        currElement = currElement.NextSibling();
                    } while (currElement != null);
            }

            return 1;
        }

        /// <summary>
        /// Computes the header and footer bands for the page, then the logical content size. Each
        /// band starts at its margin offset and grows by the height of the header or footer
        /// reference chosen for this page.
        /// </summary>
        internal static int SetPageLayout(DocxInfo docxInfo, int curPageNum)
        {
            DocxSectPr curSectPr = docxInfo.curSectPr;

            curSectPr.headerHeight = curSectPr.marginHeader;
            curSectPr.footerHeight = curSectPr.marginFooter;

            if (curSectPr.haveHeaderFooter)
            {
                // The first-page reference applies only when the title page is enabled and this is
                // the section's first page. Otherwise, even pages use the even reference when
                // even/odd headers are on, and all remaining pages use the default reference.
                if (curSectPr.titlePage && curPageNum == curSectPr.secFirstPage)
                {
                    curSectPr.headerHeight += curSectPr.headerRef.first.height;
                    curSectPr.footerHeight += curSectPr.footerRef.first.height;
                }
                else if (docxInfo.docxDocSettings.isEvenAndOddHeaders && curPageNum % 2 == 0)
                {
                    curSectPr.headerHeight += curSectPr.headerRef.even.height;
                    curSectPr.footerHeight += curSectPr.footerRef.even.height;
                }
                else
                {
                    curSectPr.headerHeight += curSectPr.headerRef.@default.height;
                    curSectPr.footerHeight += curSectPr.footerRef.@default.height;
                }
            }
            curSectPr.headerStartingPos = curSectPr.marginHeader;
            // The footer start is computed before the band is widened to the bottom margin. For
            // example, pageHeight 1056 with a footerHeight of 70 puts the start at 986, even
            // though the footer height later becomes 96 when marginBottom is 96.
            curSectPr.footerStartingPos = curSectPr.pageHeight - curSectPr.footerHeight;

            double topMargin = curSectPr.marginTop;
            // Each band is at least its page margin. For example, marginHeader 48 plus a 30-high
            // header gives 78, which is raised to a marginTop of 96.
            if (curSectPr.headerHeight < topMargin)
                curSectPr.headerHeight = topMargin;

            double bottomMargin = curSectPr.marginBottom;
            if (curSectPr.footerHeight < bottomMargin)
                curSectPr.footerHeight = bottomMargin;

            DocxSectCols curCols = curSectPr.columns;
            DocxControls controls = docxInfo.controls;
            // The logical width is the width of the last column, so GetSectionColumns must have
            // filled the column array first. The logical height is the page height minus both
            // bands; for example, 1056-(96+108) = 852.
            controls.pageLogicalWidth = curCols.col[curCols.count - 1].width;
            controls.pageLogicalHeight = curSectPr.pageHeight - (curSectPr.footerHeight + curSectPr.headerHeight);
            return 1;
        }
    }

