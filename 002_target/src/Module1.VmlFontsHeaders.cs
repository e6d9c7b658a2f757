/*
 * Reads VML and font data from a Word document and measures headers, footers and text boxes into
 * the shared DocxInfo state. The VML half splits an inline style string into a DocxPictureStyle,
 * scans path strings with three character-class tests that GetVmlPathParameters uses to cut
 * numeric tokens, and lays out text-box paragraphs. When a box is linked and a paragraph overflows
 * it, that paragraph is queued in the docxTextBox list. The font half fills the linked font table
 * from the font table part, looks fonts up by name, maps theme font slots and XORs the head of
 * embedded font data with a key taken from a GUID. ProcessHeadersAndFooters resolves each
 * section's header and footer parts and records their heights, with the load flag switched off for
 * the duration.
 */
using System;

internal partial class Module1
{
    /// <summary>
    /// Parses a semicolon-separated "key:value" style string into pictStyle and always returns 1;
    /// for example "width:100pt;visibility:hidden" sets width from dbUnits(docxInfo, "100pt") and
    /// visibility to false. Keys are matched case-insensitively and values case-sensitively, and
    /// unknown keys are ignored. A z-index entry also feeds docxPrgShapes in its counting or
    /// filling pass.
    /// </summary>
    internal static int GetVmlPictureStyle(DocXFilter.DocxInfo docxInfo, DocXFilter.DocxPrgShapes docxPrgShapes, string styleValue, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxPictureStyle pictStyle)
    {
        string[] keyValue, styleItems;

        uint shapeIndex;

        int i;

        uint curIndex;

        styleItems = SplitStringBySplitterDeleteEmptyEntries(styleValue, ";");

        i = 0;
        // The do/while body runs only when at least one non-empty item exists, so an empty or
        // all-semicolon string leaves pictStyle untouched.
        if (0 < styleItems.Length)
        do {
            keyValue = SplitStringBySplitterDeleteEmptyEntries(styleItems[i], ":");
            // Items without both a key and a value, such as "width" or ":5pt", are skipped.
            // Because empty pieces are removed, "a::b" still yields two parts, and any third part
            // is ignored.
            if (keyValue.Length < 2) {
                i = i + 1;
                continue;
            }
            // Only the key is lowered; every value comparison below stays case-sensitive, so
            // "Hidden" counts as visible.
            keyValue[0] = keyValue[0].ToLower();

            // height
            if (keyValue[0].Equals("height")) {
                pictStyle.height = dbUnits(docxInfo, keyValue[1]);
            }
            // width
            else if (keyValue[0].Equals("width")) {
                pictStyle.width = dbUnits(docxInfo, keyValue[1]);
            }
            // visibility
            else if (keyValue[0].Equals("visibility")) {
                if (keyValue[1] == "hidden") pictStyle.visibility = false;
                else pictStyle.visibility = true;
            }
            // position
            else if (keyValue[0].Equals("position")) {
                // Unrecognised position values fall back to static because the default is written
                // before the value is tested.
                pictStyle.position = DocXFilter.MsoPosition.msoPositionStatic;

                if (keyValue[1] == "static") {
                    pictStyle.position = DocXFilter.MsoPosition.msoPositionStatic;
                }
                else if (keyValue[1] == "absolute") {
                    pictStyle.position = DocXFilter.MsoPosition.msoPositionAbsolute;
                }
                else if (keyValue[1] == "relative") {
                    pictStyle.position = DocXFilter.MsoPosition.msoPositionRelative;
                }
            }
            //  mso-position-horizontal
            else if (keyValue[0].Equals("mso-position-horizontal")) {
                if (keyValue[1] == "absolute") {
                    pictStyle.positionHor = DocXFilter.MsoPositionHorizontal.msoPositionHorizontalAbsolute;
                }
                else if (keyValue[1] == "left") {
                    pictStyle.positionHor = DocXFilter.MsoPositionHorizontal.msoPositionHorizontalLeft;
                }
                else if (keyValue[1] == "center") {
                    pictStyle.positionHor = DocXFilter.MsoPositionHorizontal.msoPositionHorizontalCenter;
                }
                else if (keyValue[1] == "right") {
                    pictStyle.positionHor = DocXFilter.MsoPositionHorizontal.msoPositionHorizontalRight;
                }
                else if (keyValue[1] == "inside") {
                    pictStyle.positionHor = DocXFilter.MsoPositionHorizontal.msoPositionHorizontalInside;
                }
                else if (keyValue[1] == "outside") {
                    pictStyle.positionHor = DocXFilter.MsoPositionHorizontal.msoPositionHorizontalOutside;
                }
            }
            // mso-position-horizontal-relative
            else if (keyValue[0].Equals("mso-position-horizontal-relative")) {
                if (keyValue[1] == "margin") {
                    pictStyle.positionHorRel = DocXFilter.MsoPositionRelative.msoPositionRelativeMargin;
                }
                else if (keyValue[1] == "page") {
                    pictStyle.positionHorRel = DocXFilter.MsoPositionRelative.msoPositionRelativePage;
                }
                else if (keyValue[1] == "text") {
                    pictStyle.positionHorRel = DocXFilter.MsoPositionRelative.msoPositionRelativeText;
                }
                else if (keyValue[1] == "line") {
                    pictStyle.positionHorRel = DocXFilter.MsoPositionRelative.msoPositionRelativeLine;
                }
            }
            // mso-position-vertical-relative
            else if (keyValue[0].Equals("mso-position-vertical-relative")) {
                // Vertical relative positioning is stored in positionVer, unlike the horizontal
                // case, which uses positionHorRel.
                if (keyValue[1] == "margin") {
                    pictStyle.positionVer = DocXFilter.MsoPositionRelative.msoPositionRelativeMargin;
                }
                else if (keyValue[1] == "page") {
                    pictStyle.positionVer = DocXFilter.MsoPositionRelative.msoPositionRelativePage;
                }
                else if (keyValue[1] == "text") {
                    pictStyle.positionVer = DocXFilter.MsoPositionRelative.msoPositionRelativeText;
                }
                else if (keyValue[1] == "line") {
                    pictStyle.positionVer = DocXFilter.MsoPositionRelative.msoPositionRelativeLine;
                }
            }
            // mso-next-textbox
            else if (keyValue[0].Equals("mso-next-textbox")) {
                // The first character of the value is dropped, so "#box2" becomes "box2". A
                // single-character value becomes an empty string.
                if (0 < keyValue[1].Length)
                    pictStyle.nextTextbox = keyValue[1].Remove(0, 1);
            }
            // mso-fit-shape-to-text
            else if (keyValue[0].Equals("mso-fit-shape-to-text")) {
                // This flag is only ever set, never cleared, so a false value leaves any earlier
                // true in place.
                if (keyValue[1] == "t" || keyValue[1] == "true" || keyValue[1] == "1")
                    pictStyle.fitShapeToText = true;
            }
            // rotation
            else if (keyValue[0].Equals("rotation")) {
                pictStyle.rotation = dbUnits(docxInfo, keyValue[1]);
            }
            // flip
            else if (keyValue[0].Equals("flip")) {
                // Only the exact values "x" or "y" set a flip; a combined value such as "x y" sets
                // neither.
                if (keyValue[1] == "x") pictStyle.flipX = true;
                else if (keyValue[1] == "y") pictStyle.flipY = true;
            }
            // z-index
            else if (keyValue[0].Equals("z-index")) {
                pictStyle.zIndex = (ulong)CIntFromExtantion(keyValue[1]);

                // Shape bookkeeping happens only while loading, when a shape list exists and it is
                // not in the drawing phase.
                if (docxInfo.flags.isLoad && docxPrgShapes != null && docxPrgShapes.drawShapes == false) {
                    // The first pass only counts z-indexed shapes so that docxShapes can be sized;
                    // the second pass, with getPrgShapes set, fills the slots in the same order.
                    if (docxPrgShapes.getPrgShapes == false) {
                        docxPrgShapes.shapesCount = docxPrgShapes.shapesCount + 1;
                    }
                    else {
                        curIndex = docxPrgShapes.curIndex;
                        // Once curIndex reaches shapesCount, further z-indexed shapes are not
                        // recorded, which keeps writes inside the counted range.
                        if (curIndex < docxPrgShapes.shapesCount) {
                            shapeIndex = curIndex;
                            docxPrgShapes.curIndex = curIndex + 1;
                            
                            docxPrgShapes.docxShapes[shapeIndex] = new DocXFilter.DocxShape();
                            docxPrgShapes.docxShapes[shapeIndex].zIndex = (long)pictStyle.zIndex;
                            // The shape is anchored to the enclosing Run when the grandparent is
                            // one, otherwise to the direct parent.
                            if (element.Parent.Parent is DocumentFormat.OpenXml.Wordprocessing.Run) {
                                docxPrgShapes.docxShapes[shapeIndex].element = element.Parent.Parent;
                            }
                            else {
                                docxPrgShapes.docxShapes[shapeIndex].element = element.Parent;
                            }
                        }
                    }
                }
            }
            // top
            else if (keyValue[0].Equals("top")) {
                pictStyle.top = dbUnits(docxInfo, keyValue[1]);
            }
            // left
            else if (keyValue[0].Equals("left")) {
                pictStyle.left = dbUnits(docxInfo, keyValue[1]);
            }
            // margin-top
            else if (keyValue[0].Equals("margin-top")) {
                pictStyle.marginTop = dbUnits(docxInfo, keyValue[1]);
            }
            // margin-left
            else if (keyValue[0].Equals("margin-left")) {
                pictStyle.marginLeft = dbUnits(docxInfo, keyValue[1]);
            }
            i = i + 1;
        } while (i < styleItems.Length);

        return 1;
    }
    /// <summary>
    /// Returns true when the character at index is a comma, a space or '@'. An index at or past the
    /// end returns false.
    /// </summary>
    internal static bool IsVmlPathSeparator(char[] path, int index)
    {
        if (index < path.Length)
        {
            int i, count;

            char[] separators = ", @".ToCharArray();

            i = 0;
            count = separators.Length;
            if (0 < count)
            {
                char ch = path[index];
                do
                {
                    if (ch == separators[i]) return true;
                    i = i + 1;
                } while (i < count);
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true when the character at index is one of the single-letter VML path commands
    /// listed below. Matching is case-sensitive, and an index past the end returns false.
    /// </summary>
    internal static bool IsVmlPathCommand(char[] path, int index)
    {
        if (index < path.Length)
        {
            int i, count;

            char[] commands = "mlcxetrvnawq".ToCharArray();

            i = 0;
            count = commands.Length;
            if (0 < count)
            {
                char ch = path[index];
                do
                {
                    if (ch == commands[i]) return true;
                    i = i + 1;
                } while (i < count);
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true when a unit starts at index: '%', 'i', 'p' and 'm' count alone, while 'c' and
    /// 'e' count only when followed by 'm' (as in "cm" or "em").
    /// </summary>
    internal static bool IsVmlPathUnit(char[] path, int index)
    {
        if (index < path.Length)
        {
            int i;
            char ch;
            int next, count;

            char[] units = "%cmipe".ToCharArray();

            i = 0;
            count = units.Length;
            if (0 < count)
            {
                ch = path[index];
                do
                {
                    // Stopping early leaves i below count on a match. That is how the test after
                    // the loop tells a unit character from a non-unit one.
                    if (ch == units[i]) break;
                    i = i + 1;
                } while (i < count);

                if (i == count) return false;

                switch (ch)
                {
                    // The empty 'c' label shares the 'e' branch, so both need a following 'm'.
                    case 'c':

                    case 'e':
                        next = index + 1;
                        if (next < path.Length && path[next] == 'm')
                            return true;
                        return false;
                }

                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Reads nParamerters numbers starting at curIndex into paramerters and returns the position
    /// after the last one. For "m10,20l30,40" with curIndex 1 and two parameters, it yields dbUnits
    /// of "10" and "20" and returns 6, the index of 'l'.
    /// </summary>
    internal static int GetVmlPathParameters(DocXFilter.DocxInfo docxInfo, char[] path, int curIndex, int nParamerters, double[] paramerters)
    {
        int pos = curIndex;
        string token;

        int i = 0;
        if (0 < nParamerters)
        do {
            // A null token means the next parameter has no characters, for example when a
            // separator comes first. dbUnits then receives null.
            token = null;

            while (true)
            {
                if (pos >= path.Length) break;

                // A separator ends the token and is consumed. A command letter also ends it but is
                // not consumed, so the caller sees the next command at the returned position.
                if (IsVmlPathSeparator(path, pos)) {
                    pos = pos + 1;
                    break;
                }
                if (IsVmlPathCommand(path, pos)) break;

                // The command test runs first, so 'c', 'e' and 'm' stop the token there; only '%',
                // 'i' and 'p' reach this branch. '%' takes one character and the others take two,
                // as in "pt" or "in".
                if (IsVmlPathUnit(path, pos)) {
                    char secondChar;
                    char firstChar = path[pos];
                    pos = pos + 1;
                    token = token + firstChar;
                    if (firstChar != '%') {
                    secondChar = path[pos];
                    pos = pos + 1;
                    token = token + secondChar;
                    }
                }
                else {
                    token = token + path[pos];
                    pos = pos + 1;
                }
            }

            paramerters[i] = dbUnits(docxInfo, token);
            i = i + 1;
        } while (i < nParamerters);
        
        return pos;
    }
    /// <summary>
    /// Appends a node holding the textbox id and the paragraph element where its content continues
    /// to docxInfo.docxTextBox. The list's first and last pointers are kept in step, and the method
    /// always returns 1.
    /// </summary>
    internal static int AddNextTextBox(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, string nextTextbox)
    {
        // For an empty list, one new node becomes both first and last.
        if (docxInfo.docxTextBox.first == null) {
            DocXFilter.DocxTextBox textBox = new DocXFilter.DocxTextBox();
            docxInfo.docxTextBox.last = textBox;
            docxInfo.docxTextBox.first = textBox;
            docxInfo.docxTextBox.last.next = null;
        }
        else {
            // Otherwise the node is linked after the current tail and the tail pointer is moved to
            // it.
            docxInfo.docxTextBox.last.next = new DocXFilter.DocxTextBox();
            DocXFilter.DocxTextBoxLinklist textBoxList = docxInfo.docxTextBox;
            textBoxList.last = textBoxList.last.next;
        }

        docxInfo.docxTextBox.last.id = nextTextbox;
        docxInfo.docxTextBox.last.element = element;
        
        return 1;
    }
    /// <summary>
    /// Lays out text-box paragraphs starting at element and walks forward through its siblings.
    /// Each paragraph is measured with LayoutParagraph, inter-paragraph spacing is applied to yPos,
    /// and the paragraph is drawn only in the drawing phase. When pdTextBoxContentHeight is
    /// non-null, the measured heights are summed into it. A linked box stops at the first paragraph
    /// that would overflow pictStyle.height and queues that paragraph for the next box.
    /// </summary>
    internal static unsafe int ProcessTextBoxParagraphs(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.OpenXmlElement element, DocXFilter.DocxPrgShapes docxPrgShapes, double width, DocXFilter.DocxPictureStyle pictStyle, string nextTextbox, double* pdTextBoxContentHeight, int getTextHeight)
    {
        double rightInd, firstLineInd, x;
        bool conditionalContextualSpacing;
        double prevSpacing, currSpacing;
        DocumentFormat.OpenXml.OpenXmlElement firstChild;
        DocXFilter.DocxFlags docxFlags;
        DocXFilter.DocxPrgShapes docxPrgShapesTemp;
        DocXFilter.DocxParagraphBorderList docxPrgBorderList;

        // The starting x and y are kept so that each drawn paragraph restarts at the box's left
        // edge and the used height can be measured from the box's top.
        rightInd = docxInfo.controls.xPrgPos;
        firstLineInd = docxInfo.controls.yPos;

        docxPrgBorderList = new DocXFilter.DocxParagraphBorderList();
        docxPrgBorderList.currElement = 0;
        docxFlags = docxInfo.flags;
        // A border list is built only when rendering or collecting objects. Its currElement index
        // is advanced once per sibling below, so the two stay aligned.
        if ((docxFlags.isRender || docxFlags.getDocxObjects) && element != null)
            GetParagraphBorderList(docxInfo, element, 0, element.Parent.ChildElements.Count + 1, docxPrgBorderList);
        if (element != null)
        do {
            if (element is DocumentFormat.OpenXml.Wordprocessing.Paragraph)
            {
                // Gather informations
                docxPrgShapesTemp = new DocXFilter.DocxPrgShapes();
                firstChild = ((DocumentFormat.OpenXml.Wordprocessing.Paragraph)element).GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
                docxInfo.docxPrgLinePr.prgHeight = LayoutParagraph(docxInfo, firstChild, docxPrgShapesTemp, width, false, 0, ((DocumentFormat.OpenXml.Wordprocessing.Paragraph)element).ChildElements.Count);
                
                // Draw spaces
                if (docxInfo.docxPrgLinePr.prevPrgContextualSpacing == true) {
                    if (docxInfo.docxPrgLinePr.currPrgStyle != docxInfo.docxPrgLinePr.prevPrgStyle) {
                        docxInfo.controls.yPos = docxInfo.docxPrgLinePr.prevPrgSpacingAfter + docxInfo.controls.yPos;
                    }
                }
                else {
                    docxInfo.controls.yPos = docxInfo.docxPrgLinePr.prevPrgSpacingAfter + docxInfo.controls.yPos;
                }
                
                // Conditional contextual spacing, The values of space after previous paragraph and 
                // space before the following paragraph are not added together
                if (docxInfo.docxPrgLinePr.prevPrgStyle != null && docxInfo.docxPrgLinePr.currPrgStyle != null)
                    conditionalContextualSpacing = (docxInfo.docxPrgLinePr.prevPrgStyle != docxInfo.docxPrgLinePr.currPrgStyle) ? true : false;
                else
                    conditionalContextualSpacing = true;
                
                x = 0f;
                // Only the part of space-before that exceeds the space-after already added is
                // extra. For example, after 6 and before 10 give x = 4, while after 12 and before
                // 10 give x = 0.
                if (docxInfo.docxPrgLinePr.prevPrgContextualSpacing == false && conditionalContextualSpacing == true) {
                    currSpacing = docxInfo.docxPrgLinePr.currPrgSpacingBefore;
                    prevSpacing = docxInfo.docxPrgLinePr.prevPrgSpacingAfter;
                    if (currSpacing > prevSpacing) x = currSpacing - prevSpacing;
                }

                // Check if the paragraph fits in the textbox
                if (nextTextbox != null && (docxInfo.controls.yPos - firstLineInd + x + docxInfo.docxPrgLinePr.prgHeight) > pictStyle.height) {
                    AddNextTextBox(docxInfo, element, nextTextbox);
                    // The overflowing paragraph and the rest are left for the next box and are not
                    // counted in pdTextBoxContentHeight.
                    break;
                }

                // Set indexes
                docxInfo.docxPrgLinePr.firstPrgLineNum = 0;
                docxInfo.docxPrgLinePr.lastPrgLineNum = docxInfo.docxPrgLinePr.linesCount + 1;

                // Drawing needs a positive z-index, the drawing phase, non-hidden run properties
                // and a call that is not measuring text height. In every other case the paragraph
                // is only measured.
                if (pictStyle.zIndex > 0 && docxPrgShapes != null && docxPrgShapes.drawShapes == true && docxInfo.docxRunPr.vanish == false && getTextHeight == 0) {
                    docxInfo.controls.yPos  = docxInfo.controls.yPos + x;
                    // Check if there is any text in the paragraph
                    if (docxInfo.docxPrgLinePr.first != null)
                    {
                        // Draw text and all that stuff: tabs, picture, shapes, etc
                        docxInfo.docxPrgLinePr.nextIndex = 0;
                        docxInfo.docxPrgLinePr.curr = docxInfo.docxPrgLinePr.first;
                        docxInfo.controls.isFirstLine = true;
                        docxInfo.controls.xPrgPos = rightInd;
                        docxInfo.controls.xPos = 0f;
                        // The text type is switched to textBoxText only around ProcessParagraph
                        // and restored to normalText right after.
                        docxInfo.controls.TextType = DocXFilter.DocxTextType.textBoxText;
                        ProcessParagraph(docxInfo, firstChild, docxPrgShapes, false, 0, ((DocumentFormat.OpenXml.Wordprocessing.Paragraph)element).ChildElements.Count, docxPrgBorderList);
                        docxInfo.controls.TextType = DocXFilter.DocxTextType.normalText;
                    }
                    
                    SetCurrentPosition(docxInfo, DocXFilter.DocxCurrentPosition.iParagraph);
                }
            }

            if (pdTextBoxContentHeight != null && element is DocumentFormat.OpenXml.Wordprocessing.Paragraph)
            {
                *pdTextBoxContentHeight = docxInfo.docxPrgLinePr.prgHeight + *pdTextBoxContentHeight;
            }

            // Get next runproperties
            SetRunPrAttribsFromRunPr(docxInfo.docxRunPr, docxInfo.docxRunPrDefault);
            
            // Get next paragraphproperties
            SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPr, docxInfo.docxPrgPrDefault);

            element = element.NextSibling();
            docxPrgBorderList.currElement = docxPrgBorderList.currElement + 1;
        } while (element != null);
        
        return 1;
    }
    /// <summary>
    /// Comparator over two int pointers: it returns left minus right, so 3 and 7 give -4, meaning
    /// left sorts first.
    /// </summary>
    internal static unsafe int CompareInts(void* left, void* right)
    {
        return *(int*)left - *(int*)right;
    }
    internal static bool IsTextWrap(DocumentFormat.OpenXml.OpenXmlElement element)
    {
        return element is DocumentFormat.OpenXml.Vml.Wordprocessing.TextWrap;
    }
    /// <summary>
    /// Maps a theme font slot to a font from the theme. East Asian and bidi slots both return the
    /// cs field, ASCII and high-ANSI slots return latin, and any other value returns defFont.
    /// </summary>
    internal static string GetThemeFontName(DocXFilter.DocxInfo docxInfo, DocumentFormat.OpenXml.Wordprocessing.ThemeFontValues themeFontValue, string defFont)
    {
        switch (themeFontValue)
        {
            case DocumentFormat.OpenXml.Wordprocessing.ThemeFontValues.MajorEastAsia:
                return docxInfo.docxThemeFonts.major.cs;

            case DocumentFormat.OpenXml.Wordprocessing.ThemeFontValues.MajorBidi:
                return docxInfo.docxThemeFonts.major.cs;

            case DocumentFormat.OpenXml.Wordprocessing.ThemeFontValues.MajorAscii:
                return docxInfo.docxThemeFonts.major.latin;

            case DocumentFormat.OpenXml.Wordprocessing.ThemeFontValues.MajorHighAnsi:
                return docxInfo.docxThemeFonts.major.latin;

            case DocumentFormat.OpenXml.Wordprocessing.ThemeFontValues.MinorEastAsia:
                return docxInfo.docxThemeFonts.minor.cs;

            case DocumentFormat.OpenXml.Wordprocessing.ThemeFontValues.MinorBidi:
                return docxInfo.docxThemeFonts.minor.cs;

            case DocumentFormat.OpenXml.Wordprocessing.ThemeFontValues.MinorAscii:
                return docxInfo.docxThemeFonts.minor.latin;

            case DocumentFormat.OpenXml.Wordprocessing.ThemeFontValues.MinorHighAnsi:
                return docxInfo.docxThemeFonts.minor.latin;

            default:
                return defFont;
        }
    }
    /// <summary>
    /// Removes hyphens and braces from guid, reads the remaining first 32 hex digits as a 16-byte
    /// key, and XORs at most the first 32 bytes of fontData in place. Byte n uses key byte 15 - (n
    /// % 16), so the key is applied in reverse order, twice over.
    /// </summary>
    internal static void DecodeEmbeddedFont(byte[] fontData, string guid)
    {
        guid = guid.Replace("-", "");
        guid = guid.Replace("}", "");
        guid = guid.Replace("{", "");

        int dataIndex, byteIndex;
        byte[] buffer = new byte[16];

        byteIndex = 0;
        if (0 < buffer.Length)
        do {
            // Each key byte comes from two hex digits. A guid with fewer than 32 hex digits after
            // stripping makes Substring throw.
            buffer[byteIndex] = Convert.ToByte(guid.Substring(byteIndex * 2, 2), 16);
            byteIndex = byteIndex + 1;
        } while (byteIndex < buffer.Length);

        dataIndex = 0;
        // Data shorter than 32 bytes is processed only up to its length, and empty data is left
        // unchanged.
        if (dataIndex < fontData.Length)
        do {
            int length = buffer.Length;
            fontData[dataIndex] = (byte)((uint)buffer[length - dataIndex % length - 1] ^ (uint)fontData[dataIndex]);
            dataIndex = dataIndex + 1;
        } while (dataIndex < 32 && dataIndex < fontData.Length);
    }
    /// <summary>
    /// Appends one DocxFont per Font child of the font table part and fills it with GetFont; other
    /// child elements are skipped. With no font table part it returns 1 without changes.
    /// </summary>
    internal static int ProcessFontTablePart(DocXFilter.DocxInfo docxInfo)
    {
        // Check if there are fonts in the document
        if (docxInfo.docPart.FontTablePart == null) return 1;

        DocumentFormat.OpenXml.OpenXmlElement firstChild = docxInfo.docPart.FontTablePart.Fonts.GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
        if (firstChild != null)
        do {
            if (firstChild is DocumentFormat.OpenXml.Wordprocessing.Font)
            {
                DocXFilter.DocxFont currListDocxFont;
                // The table is created on the first font. Later fonts are appended at the tail, so
                // the list keeps document order, and a repeat call adds to the existing entries.
                if (docxInfo.fontTable == null) {
                    docxInfo.fontTable = new DocXFilter.DocxFontTable();
                    currListDocxFont = new DocXFilter.DocxFont();
                    docxInfo.fontTable.first = currListDocxFont;
                    docxInfo.fontTable.last = currListDocxFont;
                }
                else {
                    docxInfo.fontTable.last.next = new DocXFilter.DocxFont();
                    DocXFilter.DocxFontTable fontTable = docxInfo.fontTable;
                    fontTable.last = fontTable.last.next;
                }

                DocumentFormat.OpenXml.Wordprocessing.Font docXmlFont = (DocumentFormat.OpenXml.Wordprocessing.Font)firstChild;
                GetFont(docxInfo, docXmlFont, docxInfo.fontTable.last);
            }

            firstChild = firstChild.NextSibling();
        } while (firstChild != null);
        
        return 1;
    }
    /// <summary>
    /// Linear search of the font table by exact, case-sensitive name. It returns the first match,
    /// or null when there is no table or no match.
    /// </summary>
    internal static DocXFilter.DocxFont FindDocxFont(DocXFilter.DocxInfo docxInfo, string font)
    {
        DocXFilter.DocxFontTable docxFontTable = docxInfo.fontTable;
        if (docxFontTable == null) return null;

        DocXFilter.DocxFont currDocxFont = docxFontTable.first;

        if (currDocxFont != null)
        do {
            if (currDocxFont.name.Equals(font)) return currDocxFont;
            currDocxFont = currDocxFont.next;
        } while (currDocxFont != null);

        return null;
    }
    /// <summary>
    /// For every section, resolves the first-page, even and default header and footer relationship
    /// ids to their parts, stores each part's first root child and measures its height. Each header
    /// or footer found is followed by a NEW_PAGE position reset.
    /// </summary>
    internal static int ProcessHeadersAndFooters(DocXFilter.DocxInfo docxInfo)
    {
        DocXFilter.DocxSectPr currSectPr;
        DocXFilter.DocxSectCols currSectCols;
        bool bGetNextValue = docxInfo.flags.isLoad;
        // Loading is switched off while the parts are measured, and the caller's value is restored
        // before returning.
        docxInfo.flags.isLoad = false;

        currSectPr = docxInfo.sectPrList.first;
        if (currSectPr != null)
        do {
            currSectCols = currSectPr.columns;
            // The logical page width is taken from the section's last column, so count must be at
            // least 1.
            docxInfo.controls.pageLogicalWidth = currSectCols.col[currSectCols.count - 1].width;

            #region Header and footer
            // Header
            docxInfo.bodyType = DocXFilter.DocxBodyType.header;
            // First page
            if (currSectPr.headerRef.first.id != null)
            {
                // The id is resolved twice: once to keep the typed part and once to get its root
                // element's first child, the element that is later laid out.
                currSectPr.headerRef.first.headerPart = (DocumentFormat.OpenXml.Packaging.HeaderPart)docxInfo.wordDoc.MainDocumentPart.GetPartById(currSectPr.headerRef.first.id);
                currSectPr.headerRef.first.element = ((DocumentFormat.OpenXml.Packaging.OpenXmlPartContainer)docxInfo.wordDoc.MainDocumentPart).GetPartById(currSectPr.headerRef.first.id).RootElement.GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
                currSectPr.headerRef.first.height = GetHeaderFooterHeight(docxInfo, currSectPr.headerRef.first.element);
                SetCurrentPosition(docxInfo, DocXFilter.DocxCurrentPosition.NEW_PAGE);
            }
            // Even page
            if (currSectPr.headerRef.even.id != null)
            {
                currSectPr.headerRef.even.headerPart = (DocumentFormat.OpenXml.Packaging.HeaderPart)docxInfo.wordDoc.MainDocumentPart.GetPartById(currSectPr.headerRef.even.id);
                currSectPr.headerRef.even.element = ((DocumentFormat.OpenXml.Packaging.OpenXmlPartContainer)docxInfo.wordDoc.MainDocumentPart).GetPartById(currSectPr.headerRef.even.id).RootElement.GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
                currSectPr.headerRef.even.height = GetHeaderFooterHeight(docxInfo, currSectPr.headerRef.even.element);
                SetCurrentPosition(docxInfo, DocXFilter.DocxCurrentPosition.NEW_PAGE);
            }
            // Default
            if (currSectPr.headerRef.@default.id != null)
            {
                currSectPr.headerRef.@default.headerPart = (DocumentFormat.OpenXml.Packaging.HeaderPart)docxInfo.wordDoc.MainDocumentPart.GetPartById(currSectPr.headerRef.@default.id);
                currSectPr.headerRef.@default.element = ((DocumentFormat.OpenXml.Packaging.OpenXmlPartContainer)docxInfo.wordDoc.MainDocumentPart).GetPartById(currSectPr.headerRef.@default.id).RootElement.GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
                currSectPr.headerRef.@default.height = GetHeaderFooterHeight(docxInfo, currSectPr.headerRef.@default.element);
                SetCurrentPosition(docxInfo, DocXFilter.DocxCurrentPosition.NEW_PAGE);
            }

            // Footer
            docxInfo.bodyType = DocXFilter.DocxBodyType.footer;
            // First page
            if (currSectPr.footerRef.first.id != null)
            {
                currSectPr.footerRef.first.footerPart = (DocumentFormat.OpenXml.Packaging.FooterPart)docxInfo.wordDoc.MainDocumentPart.GetPartById(currSectPr.footerRef.first.id);
                currSectPr.footerRef.first.element = ((DocumentFormat.OpenXml.Packaging.OpenXmlPartContainer)docxInfo.wordDoc.MainDocumentPart).GetPartById(currSectPr.footerRef.first.id).RootElement.GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
                currSectPr.footerRef.first.height = GetHeaderFooterHeight(docxInfo, currSectPr.footerRef.first.element);
                SetCurrentPosition(docxInfo, DocXFilter.DocxCurrentPosition.NEW_PAGE);
            }
            // Even page
            if (currSectPr.footerRef.even.id != null)
            {
                currSectPr.footerRef.even.footerPart = (DocumentFormat.OpenXml.Packaging.FooterPart)docxInfo.wordDoc.MainDocumentPart.GetPartById(currSectPr.footerRef.even.id);
                currSectPr.footerRef.even.element = ((DocumentFormat.OpenXml.Packaging.OpenXmlPartContainer)docxInfo.wordDoc.MainDocumentPart).GetPartById(currSectPr.footerRef.even.id).RootElement.GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
                currSectPr.footerRef.even.height = GetHeaderFooterHeight(docxInfo, currSectPr.footerRef.even.element);
                SetCurrentPosition(docxInfo, DocXFilter.DocxCurrentPosition.NEW_PAGE);
            }
            // Default
            if (currSectPr.footerRef.@default.id != null)
            {
                currSectPr.footerRef.@default.footerPart = (DocumentFormat.OpenXml.Packaging.FooterPart)docxInfo.wordDoc.MainDocumentPart.GetPartById(currSectPr.footerRef.@default.id);
                currSectPr.footerRef.@default.element = ((DocumentFormat.OpenXml.Packaging.OpenXmlPartContainer)docxInfo.wordDoc.MainDocumentPart).GetPartById(currSectPr.footerRef.@default.id).RootElement.GetFirstChild<DocumentFormat.OpenXml.OpenXmlElement>();
                currSectPr.footerRef.@default.height = GetHeaderFooterHeight(docxInfo, currSectPr.footerRef.@default.element);
                SetCurrentPosition(docxInfo, DocXFilter.DocxCurrentPosition.NEW_PAGE);
            }
            #endregion

            currSectPr = currSectPr.next;
        } while (currSectPr != null);

        docxInfo.flags.isLoad = bGetNextValue;
        return 1;
    }
}
