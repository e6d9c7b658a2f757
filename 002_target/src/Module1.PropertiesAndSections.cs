// Run, paragraph-style, numbering, frame, spacing, table, font and section properties read into the data classes, and
// the rows and cells of a table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocXFilter;

internal partial class Module1
{
    // w:rPr children -> DocxRunPr
    internal static int RunPropertiesProcess(DocxInfo docxInfo, OpenXmlElement element, DocxRunPr docxRunPr, int fromStyle)
    {
        // Walks the sibling chain that starts at element, writing each recognised run property
        // into docxRunPr. Properties missing from the chain leave their fields as they were, so
        // direct formatting can be laid over values already filled from defaults or styles.
        // Unknown elements are skipped, and the method returns 1 in every case.
        while (element != null)
        {
            // Each on/off property passes both the field's current value and the element's Val to
            // GetOnOffValue, and that call decides the result. A w:u with no Val is read as a
            // single underline. Later siblings overwrite what earlier ones set.
            if (element is Bold)
                docxRunPr.bold = GetOnOffValue(docxRunPr.bold, ((Bold)element).Val);
            else if (element is Italic)
                docxRunPr.italic = GetOnOffValue(docxRunPr.italic, ((Italic)element).Val);
            else if (element is FontSize)
            {
                // Val is checked before it is used, so an element present without its value leaves
                // the field untouched instead of reading a null attribute.
                if (((FontSize)element).Val != null)
                    docxRunPr.fontSize = CIntFromExtantion(((FontSize)element).Val.Value);
            }
            else if (IsFontSizeComplexScript(element))
            {
                if (((FontSizeComplexScript)element).Val != null)
                    docxRunPr.fontSizeCs = CIntFromExtantion(((FontSizeComplexScript)element).Val.Value);
            }
            else if (element is Underline)
                docxRunPr.underline = ((Underline)element).Val != null ? ((Underline)element).Val.Value : UnderlineValues.Single;
            else if (IsRunFonts(element))
            {
                // Explicit font names are read first and theme attributes after them, so when both
                // are given for one script the theme font wins. Each theme lookup receives the
                // name already held as its third argument.
                RunFonts runFonts = (RunFonts)element;
                if (runFonts.Ascii != null)
                    docxRunPr.fontAscii = runFonts.Ascii.Value;
                if (runFonts.HighAnsi != null)
                    docxRunPr.fontHighAnsi = runFonts.HighAnsi.Value;
                if (runFonts.ComplexScript != null)
                    docxRunPr.fontCs = runFonts.ComplexScript.Value;
                if (runFonts.Hint != null)
                    docxRunPr.fontHint = runFonts.Hint.Value;
                // Theme references are resolved only when both the major and the minor theme font
                // sets were loaded. Otherwise only the explicit names count.
                if (docxInfo.docxThemeFonts.major != null && docxInfo.docxThemeFonts.minor != null)
                {
                    if (runFonts.AsciiTheme != null)
                        docxRunPr.fontAscii = GetThemeFontName(docxInfo, runFonts.AsciiTheme.Value, docxRunPr.fontAscii);
                    if (runFonts.HighAnsiTheme != null)
                        docxRunPr.fontHighAnsi = GetThemeFontName(docxInfo, runFonts.HighAnsiTheme.Value, docxRunPr.fontHighAnsi);
                    if (runFonts.ComplexScriptTheme != null)
                        docxRunPr.fontCs = GetThemeFontName(docxInfo, runFonts.ComplexScriptTheme.Value, docxRunPr.fontCs);
                }
            }
            else if (IsColor(element))
            {
                // The w:color hex string goes through LongFromHtml with 0 as its second argument,
                // while the shading fill below passes 0xFFFFFF.
                if (((Color)element).Val != null)
                    docxRunPr.color = LongFromHtml(((Color)element).Val.Value, 0);
            }
            else if (IsHighlight(element))
            {
                if (((Highlight)element).Val != null)
                    docxRunPr.highlight = ((Highlight)element).Val.Value;
            }
            else if (IsVerticalTextAlignment(element))
            {
                // w:vertAlign (superscript, subscript or baseline) is stored as the enum itself,
                // whereas w:position below is a raised or lowered offset in half-points.
                if (((VerticalTextAlignment)element).Val != null)
                    docxRunPr.VerticalPosition = ((VerticalTextAlignment)element).Val.Value;
            }
            else if (IsPosition(element))
            {
                if (((Position)element).Val != null)
                    docxRunPr.position = CIntFromExtantion(((Position)element).Val.Value);
            }
            else if (IsCharacterScale(element))
            {
                // w:w is a percentage of the normal character width and is stored unconverted.
                if (((CharacterScale)element).Val != null)
                    docxRunPr.characterScale = ((CharacterScale)element).Val.Value;
            }
            else if (IsShadow(element))
                docxRunPr.shadow = GetOnOffValue(docxRunPr.shadow, ((Shadow)element).Val);
            else if (IsOutline(element))
                docxRunPr.outline = GetOnOffValue(docxRunPr.outline, ((Outline)element).Val);
            else if (IsEmboss(element))
                docxRunPr.emboss = GetOnOffValue(docxRunPr.emboss, ((Emboss)element).Val);
            else if (IsImprint(element))
                docxRunPr.imprint = GetOnOffValue(docxRunPr.imprint, ((Imprint)element).Val);
            else if (IsFitText(element))
            {
                FitText fitText = (FitText)element;
                // The fit width is converted with the page DPI. The id links the runs that share
                // one fit-text region.
                if (fitText.Val != null)
                    docxRunPr.fitText.val = DXFromEU(docxInfo.pageDPI, (int)fitText.Val.Value);
                if (fitText.Id != null)
                    docxRunPr.fitText.id = fitText.Id.Value;
            }
            else if (IsComplexScript(element))
                docxRunPr.cs = GetOnOffValue(docxRunPr.cs, ((ComplexScript)element).Val);
            else if (IsBoldComplexScript(element))
                docxRunPr.boldCs = GetOnOffValue(docxRunPr.boldCs, ((BoldComplexScript)element).Val);
            else if (IsItalicComplexScript(element))
                docxRunPr.italicCs = GetOnOffValue(docxRunPr.italicCs, ((ItalicComplexScript)element).Val);
            else if (IsSpacing(element))
            {
                if (((Spacing)element).Val != null)
                    docxRunPr.spacing = ((Spacing)element).Val.Value;
            }
            else if (IsRunStyle(element))
            {
                // The character style is applied at its place in the sibling order. Because
                // w:rStyle comes first in schema order, direct properties that follow it overwrite
                // the style's values.
                if (((RunStyle)element).Val != null)
                {
                    DocxStyle docxStyle = GetDocxStyleStyleID(docxInfo, ((RunStyle)element).Val.Value);
                    if (docxStyle != null)
                        ProcessStyleCharacterStyleLink(docxInfo, docxStyle, null, docxRunPr);
                }
            }
            else if (IsBorder(element))
                GetRunBorder((Border)element, docxRunPr.boxText);
            else if (IsShading(element))
            {
                // Shading marks the run as shaded even when no fill is given; in that case
                // shadeColor keeps its previous value.
                Shading shading = (Shading)element;
                docxRunPr.shade = true;
                if (shading.Fill != null)
                    docxRunPr.shadeColor = LongFromHtml(shading.Fill.Value, 0xFFFFFF);
            }
            else if (element is Caps)
                docxRunPr.caps = GetOnOffValue(docxRunPr.caps, ((Caps)element).Val);
            else if (element is SmallCaps)
                docxRunPr.smallCaps = GetOnOffValue(docxRunPr.smallCaps, ((SmallCaps)element).Val);
            else if (element is Strike)
                docxRunPr.strike = GetOnOffValue(docxRunPr.strike, ((Strike)element).Val);
            else if (element is DoubleStrike)
                docxRunPr.Doublestrike = GetOnOffValue(docxRunPr.Doublestrike, ((DoubleStrike)element).Val);
            else if (element is Vanish)
                docxRunPr.vanish = GetOnOffValue(docxRunPr.vanish, ((Vanish)element).Val);
            else if (element is Kern)
            {
                // w:kern is the font size, in half-points, from which kerning applies; its
                // unsigned value is cast to int.
                if (((Kern)element).Val != null)
                    docxRunPr.kern = (int)((Kern)element).Val.Value;
            }
            else if (element is Languages)
            {
                // The language tags are stored as the strings written in the document.
                if (((Languages)element).Val != null)
                    docxRunPr.lang = ((Languages)element).Val.Value;
                if (((Languages)element).Bidi != null)
                    docxRunPr.bidi = ((Languages)element).Bidi.Value;
            }
            else if (element is RightToLeftText)
                docxRunPr.RightToLeft = GetOnOffValue(docxRunPr.RightToLeft, ((RightToLeftText)element).Val);
            else if (element is RunPropertiesBaseStyle)
                RunPropertiesProcess(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxRunPr, fromStyle);
            // For a base-style element, the recursive call has already walked that element's own
            // children into the same docxRunPr. Advancing here continues with the outer chain.
            element = element.NextSibling();
        }
        return 1;
    }

    // apply a paragraph style by id
    internal static int ApplyParagraphStyle(DocxInfo docxInfo, string styleId, string linkedStyle, DocxPrgPr docxPrgPr, DocxRunPr docxRunPr)
    {
        // Looks the id up among the document's styles. An unknown id returns 0 and changes
        // nothing; otherwise the result comes from ProcessStyleParagraphStyleLink, which writes
        // into docxPrgPr and docxRunPr.
        DocxStyle docxStyle = GetDocxStyleStyleID(docxInfo, styleId);
        if (docxStyle == null)
            return 0;
        return ProcessStyleParagraphStyleLink(docxInfo, docxStyle, linkedStyle, docxPrgPr, docxRunPr);
    }

    // w:numPr -> the current list level
    internal static int GetNumberingProperties(DocxInfo docxInfo, OpenXmlElement element)
    {
        NumberingProperties numberingProperties = (NumberingProperties)element;
        // Both values default to 0 when their element or attribute is missing. A missing w:ilvl
        // therefore means level 0, and a numId of 0, which removes numbering in WordprocessingML,
        // ends the method below.
        int ilvl = 0;
        int numId = 0;
        if (numberingProperties.NumberingLevelReference != null && numberingProperties.NumberingLevelReference.Val != null)
            ilvl = numberingProperties.NumberingLevelReference.Val.Value;
        if (numberingProperties.NumberingId != null && numberingProperties.NumberingId.Val != null)
            numId = numberingProperties.NumberingId.Val.Value;
        // isNum is cleared before any check. Every early return of 0 thus leaves the paragraph
        // unnumbered, while docxCurNum keeps whatever it held.
        docxInfo.flags.isNum = false;
        DocxLevel[] levels = null;
        // GetNumberingLevels fills levels by ref for the numbering instance. The short-circuit
        // order matters, because levels is read only after that call returned non-zero.
        if (numId == 0 || docxInfo.docxNumList == null || GetNumberingLevels(docxInfo, numId, ref levels) == 0)
            return 0;
        // A level index outside the array, or a slot with no level definition, also yields no
        // numbering; for example, ilvl 9 against a nine-entry array fails the range test.
        if (ilvl < 0 || ilvl >= levels.Length || levels[ilvl].lvl == null)
            return 0;
        // Only the level's text, suffix, linked paragraph style and run-properties element are
        // carried into the new DocxNum, which replaces docxCurNum. isNum is set last, once the
        // number is in place.
        DocxLvl docxLvl = new DocxLvl();
        GetNumberingLevel(docxInfo, levels[ilvl].lvl, docxLvl);
        DocxNum docxNum = new DocxNum();
        docxNum.numId = numId;
        docxNum.ilvl = ilvl;
        docxNum.text = docxLvl.text;
        docxNum.suff = docxLvl.suff;
        docxNum.pStyle = docxLvl.pStyle;
        docxNum.rPrElement = docxLvl.rPrElement;
        docxInfo.docxCurNum = docxNum;
        docxInfo.flags.isNum = true;
        return 1;
    }

    // w:framePr
    internal static int GetFrameProperties(DocxInfo docxInfo, OpenXmlElement element, DocxPrgPr docxPrs)
    {
        // Any w:framePr marks the paragraph as framed, even one with no attributes. Each attribute
        // that is given overwrites one field of the frame record, which is changed in place inside
        // docxPrs.
        FrameProperties frameProperties = (FrameProperties)element;
        DocxPrFrameProp frameProp = docxPrs.frameProp;
        frameProp.isFrame = 1;
        // Width, X and Y go through CIntFromExtantion and Height through a plain cast before
        // DXFromEU converts them with the page DPI. Alignment, anchor and height-rule enums are
        // stored as read.
        if (frameProperties.Width != null)
            frameProp.width = DXFromEU(docxInfo.pageDPI, CIntFromExtantion(frameProperties.Width.Value));
        if (frameProperties.Height != null)
            frameProp.height = DXFromEU(docxInfo.pageDPI, (int)frameProperties.Height.Value);
        if (frameProperties.X != null)
            frameProp.x = DXFromEU(docxInfo.pageDPI, CIntFromExtantion(frameProperties.X.Value));
        if (frameProperties.Y != null)
            frameProp.y = DXFromEU(docxInfo.pageDPI, CIntFromExtantion(frameProperties.Y.Value));
        if (frameProperties.XAlign != null)
            frameProp.xAlign = frameProperties.XAlign.Value;
        if (frameProperties.YAlign != null)
            frameProp.yAlign = frameProperties.YAlign.Value;
        if (frameProperties.VerticalPosition != null)
            frameProp.verPosType = frameProperties.VerticalPosition.Value;
        if (frameProperties.HorizontalPosition != null)
            frameProp.horPosType = frameProperties.HorizontalPosition.Value;
        if (frameProperties.HeightType != null)
            frameProp.heightType = frameProperties.HeightType.Value;
        if (frameProperties.Wrap != null)
            frameProp.widthType = frameProperties.Wrap.Value;
        return 1;
    }

    // w:spacing: before/after/line stay in twips (SetPrgHeightFromLineSpacing, GetStyleBorderRect convert)
    internal static int GetSpacing(DocxInfo docxInfo, OpenXmlElement element, DocxPrgPr docxPrs)
    {
        // Only the attributes present overwrite docxPrs.spacing, so values inherited from styles
        // remain for the others.
        SpacingBetweenLines spacing = (SpacingBetweenLines)element;
        if (spacing.Before != null)
            docxPrs.spacing.before = CIntFromExtantion(spacing.Before.Value);
        // beforeLines and afterLines are hundredths of a line and are stored unconverted next to
        // the twip values.
        if (spacing.BeforeLines != null)
            docxPrs.spacing.beforeLines = spacing.BeforeLines.Value;
        if (spacing.After != null)
            docxPrs.spacing.after = CIntFromExtantion(spacing.After.Value);
        if (spacing.AfterLines != null)
            docxPrs.spacing.afterLines = spacing.AfterLines.Value;
        // line stays raw because its meaning depends on lineRule. With lineRule auto, 360 means
        // one and a half lines (240 per line), while exact or atLeast read it as twips.
        if (spacing.Line != null)
            docxPrs.spacing.line = CIntFromExtantion(spacing.Line.Value);
        if (spacing.LineRule != null)
            docxPrs.spacing.lineRule = spacing.LineRule.Value;
        return 1;
    }

    // w:tblPr -> DocxTblPr
    internal static int ParseTablePr(DocxInfo docxInfo, OpenXmlElement element, DocxTblPr docxTblPr, int fromStyle)
    {
        // The document's default table style is applied first, and only for a table's own w:tblPr:
        // the parent must be TableProperties and fromStyle must be 0. Style walks therefore never
        // pull it in, and explicit children read below override it.
        if (fromStyle == 0 && element != null && element.Parent is TableProperties)
            ApplyDefaultTableStyle(docxInfo, element, docxTblPr);
        // Children are read in document order, so a value set by a later sibling replaces one from
        // an earlier sibling or from the style applied for w:tblStyle.
        while (element != null)
        {
            if (element is TableStyle)
            {
                if (((TableStyle)element).Val != null)
                {
                    // The linked style fills docxTblPr and also writes the shared
                    // docxInfo.docxPrgPr and docxInfo.docxRunPr. This is how a table style reaches
                    // the paragraphs and runs inside the table.
                    DocxStyle docxStyle = GetDocxStyleStyleID(docxInfo, ((TableStyle)element).Val.Value);
                    if (docxStyle != null)
                        ProcessLinkStyle(docxInfo, docxStyle, docxTblPr, docxInfo.docxPrgPr, docxInfo.docxRunPr);
                }
            }
            else if (IsTableWidth(element))
            {
                // A width needs both its type and its value, since TableColWidthToDXPerc
                // interprets the number by its type. A width without a type is ignored.
                TableWidth tableWidth = (TableWidth)element;
                if (tableWidth.Type != null && tableWidth.Width != null)
                    docxTblPr.tableWidth = TableColWidthToDXPerc(docxInfo, tableWidth.Type.Value, CIntFromExtantion(tableWidth.Width.Value));
            }
            else if (element is TableIndentation)
                GetTableIndentation(docxInfo, element, docxTblPr);
            else if (element is TableBorders)
                GetTableBorders(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxTblPr.tableBorder);
            else if (element is TableLook)
                GetTableLook(docxInfo, element, docxTblPr.tableLook);
            else if (element is TableCellMarginDefault)
                GetCellMargins(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxTblPr.defCellMargin);
            else if (element is TableLayout)
            {
                if (((TableLayout)element).Type != null)
                    docxTblPr.tableLayout = ((TableLayout)element).Type.Value;
            }
            else if (IsTableStyleRowBandSize(element))
            {
                if (((TableStyleRowBandSize)element).Val != null)
                    docxTblPr.rowBandSize = ((TableStyleRowBandSize)element).Val.Value;
            }
            else if (element is TableStyleColumnBandSize)
            {
                if (((TableStyleColumnBandSize)element).Val != null)
                    docxTblPr.colBandSize = ((TableStyleColumnBandSize)element).Val.Value;
            }
            else if (element is TableJustification)
            {
                // The table's justification is stored as the row alignment. ProcessTableRows
                // copies it out after reading the table properties and restores it at the start of
                // each row.
                if (((TableJustification)element).Val != null)
                    docxTblPr.row.align = ((TableJustification)element).Val.Value;
            }
            element = element.NextSibling();
        }
        return 1;
    }

    // w:font -> DocxFont; embedded fonts de-obfuscated to temp files and added as font resources
    internal static unsafe int GetFont(DocxInfo docxInfo, Font font, DocxFont docxFont)
    {
        // Fills docxFont from the w:font name attribute and then from the child elements in
        // sibling order. Children whose value is missing are skipped, and character set, family
        // and pitch are narrowed to a byte by cast.
        if (font.Name != null)
            docxFont.name = font.Name.Value;
        OpenXmlElement element = font.GetFirstChild<OpenXmlElement>();
        while (element != null)
        {
            // panose1 becomes a byte buffer parsed from its hex string. Each embedded face
            // (regular, bold, italic, bold italic) gets the path returned by GetEmbeddedFontFile,
            // or null when that part cannot be written out.
            if (element is AltName && ((AltName)element).Val != null)
                docxFont.altName = ((AltName)element).Val.Value;
            else if (element is Panose1Number && ((Panose1Number)element).Val != null)
                docxFont.panose1 = BufFromHexString(((Panose1Number)element).Val.Value);
            else if (element is FontCharSet && ((FontCharSet)element).Val != null)
                docxFont.charSet = (byte)CIntHECUnd(((FontCharSet)element).Val.Value);
            else if (element is FontFamily && ((FontFamily)element).Val != null)
                docxFont.fontFamily = (byte)((FontFamily)element).Val.Value;
            else if (element is Pitch && ((Pitch)element).Val != null)
                docxFont.pitch = (byte)((Pitch)element).Val.Value;
            else if (element is EmbedRegularFont)
                docxFont.pszEmbedRegularFont = GetEmbeddedFontFile(docxInfo, (FontRelationshipType)element);
            else if (element is EmbedBoldFont)
                docxFont.pszEmbedBoldFont = GetEmbeddedFontFile(docxInfo, (FontRelationshipType)element);
            else if (element is EmbedItalicFont)
                docxFont.pszEmbedItalicFont = GetEmbeddedFontFile(docxInfo, (FontRelationshipType)element);
            else if (element is EmbedBoldItalicFont)
                docxFont.pszEmbedBoldItalicFont = GetEmbeddedFontFile(docxInfo, (FontRelationshipType)element);
            element = element.NextSibling();
        }
        return 1;
    }

    // one embedded font part -> de-obfuscated temp file, added as a font resource; its path
    internal static unsafe string GetEmbeddedFontFile(DocxInfo docxInfo, FontRelationshipType embed)
    {
        // Returns null without side effects when the relationship id or the font key is missing.
        if (embed.Id == null || embed.FontKey == null)
            return null;
        // Also returns null when the id does not resolve to a FontPart in the font table.
        FontPart fontPart = docxInfo.docPart.FontTablePart.GetPartById(embed.Id.Value) as FontPart;
        if (fontPart == null)
            return null;
        byte[] fontData;
        // The whole part stream is copied into memory so the bytes can be modified before they are
        // written. Both streams are disposed when the block ends.
        using (Stream stream = fontPart.GetStream())
        using (MemoryStream memory = new MemoryStream())
        {
            stream.CopyTo(memory);
            fontData = memory.ToArray();
        }
        // DecodeEmbeddedFont receives the array and the key, and its return value is not used. The
        // bytes written below are whatever that call left in fontData.
        DecodeEmbeddedFont(fontData, embed.FontKey.Value);
        // Both buffers are 260 characters (MAX_PATH) on the stack, the size GetTempFileName
        // requires for its output. They live only for this call.
        char* tempPath = stackalloc char[260];
        char* tempFile = stackalloc char[260];
        GetTempPathW(260, tempPath);
        // The prefix string is pinned for the native call. With 0 as the unique value,
        // GetTempFileName creates an empty file with a generated name in the temp folder; it
        // returns 0 on failure, and null is then returned.
        fixed (char* prefix = "fnt")
            if (GetTempFileName(tempPath, prefix, 0, tempFile) == 0)
                return null;
        // new string(char*) reads up to the terminating null character that the API wrote.
        string path = new string(tempFile);
        // The file created above is overwritten with the font bytes. AddFontResourceW then
        // registers its fonts with GDI so text drawing can use them, and the path is returned for
        // the caller to keep.
        File.WriteAllBytes(path, fontData);
        AddFontResourceW(tempFile);
        return path;
    }

    // w:sectPr -> DocxSectPr (page size and orientation, margins, numbering, type, title page, references, columns)
    internal static int GetSectionProperties(DocxInfo docxInfo, SectionProperties sectionProperties, DocxSectPr docxSectPr, int fromStyle)
    {
        // Every field first gets a default, which the children present then overwrite: a 12240 by
        // 15840 twip page (8.5 by 11 inches at 1440 twips per inch), portrait, one-inch margins,
        // half-inch header and footer distances, next-page start and decimal numbering. Each
        // measure goes through DXFromEU with the page DPI.
        double dpi = docxInfo.pageDPI;
        Columns columns = null;
        docxSectPr.widthScaleFactor = 1.0;
        docxSectPr.pageWidth = DXFromEU(dpi, 12240);
        docxSectPr.pageHeight = DXFromEU(dpi, 15840);
        docxSectPr.pageOrient = PageOrientationValues.Portrait;
        docxSectPr.marginTop = docxSectPr.marginBottom = docxSectPr.marginLeft = docxSectPr.marginRight = DXFromEU(dpi, 1440);
        docxSectPr.marginHeader = docxSectPr.marginFooter = DXFromEU(dpi, 720);
        docxSectPr.sectionType = SectionMarkValues.NextPage;
        docxSectPr.numberStart = 0;     // none: the numbers go on from the section before
        docxSectPr.numberFormat = NumberFormatValues.Decimal;
        // Children are read in sibling order, so for a repeated element the last one wins.
        OpenXmlElement element = sectionProperties.GetFirstChild<OpenXmlElement>();
        while (element != null)
        {
            if (element is PageSize)
            {
                PageSize pageSize = (PageSize)element;
                if (pageSize.Width != null)
                    docxSectPr.pageWidth = DXFromEU(dpi, (int)pageSize.Width.Value);
                if (pageSize.Height != null)
                    docxSectPr.pageHeight = DXFromEU(dpi, (int)pageSize.Height.Value);
                if (pageSize.Orient != null)
                    docxSectPr.pageOrient = pageSize.Orient.Value;
            }
            else if (element is PageMargin)
            {
                PageMargin pageMargin = (PageMargin)element;
                // Top and bottom margins are signed in WordprocessingML, where a negative value
                // lets text overlap the header or footer. Math.Abs keeps only the distance, so
                // -1440 and 1440 both give a one-inch margin; left, right, header, footer and
                // gutter are unsigned and cast to int.
                if (pageMargin.Top != null)
                    docxSectPr.marginTop = DXFromEU(dpi, Math.Abs(pageMargin.Top.Value));
                if (pageMargin.Bottom != null)
                    docxSectPr.marginBottom = DXFromEU(dpi, Math.Abs(pageMargin.Bottom.Value));
                if (pageMargin.Left != null)
                    docxSectPr.marginLeft = DXFromEU(dpi, (int)pageMargin.Left.Value);
                if (pageMargin.Right != null)
                    docxSectPr.marginRight = DXFromEU(dpi, (int)pageMargin.Right.Value);
                if (pageMargin.Header != null)
                    docxSectPr.marginHeader = DXFromEU(dpi, (int)pageMargin.Header.Value);
                if (pageMargin.Footer != null)
                    docxSectPr.marginFooter = DXFromEU(dpi, (int)pageMargin.Footer.Value);
                if (pageMargin.Gutter != null)
                    docxSectPr.marginGutter = DXFromEU(dpi, (int)pageMargin.Gutter.Value);
            }
            else if (element is PageNumberType)
            {
                PageNumberType pageNumberType = (PageNumberType)element;
                if (pageNumberType.Start != null)
                    docxSectPr.numberStart = pageNumberType.Start.Value;
                if (pageNumberType.Format != null)
                    docxSectPr.numberFormat = pageNumberType.Format.Value;
            }
            else if (element is SectionType)
            {
                if (((SectionType)element).Val != null)
                    docxSectPr.sectionType = ((SectionType)element).Val.Value;
            }
            else if (element is TitlePage)
                docxSectPr.titlePage = GetOnOffValue(docxSectPr.titlePage, ((TitlePage)element).Val);
            else if (element is GutterOnRight)
                docxSectPr.gutterOnRight = GetOnOffValue(docxSectPr.gutterOnRight, ((GutterOnRight)element).Val);
            else if (element is HeaderReference)
            {
                // Each reference records its relationship id under its type, and any header or
                // footer reference marks the section as having header or footer content.
                HeaderReference headerReference = (HeaderReference)element;
                SetHeaderFooterReference(docxSectPr.headerRef, headerReference.Type, headerReference.Id);
                docxSectPr.haveHeaderFooter = true;
            }
            else if (element is FooterReference)
            {
                FooterReference footerReference = (FooterReference)element;
                SetHeaderFooterReference(docxSectPr.footerRef, footerReference.Type, footerReference.Id);
                docxSectPr.haveHeaderFooter = true;
            }
            else if (element is Columns)
                columns = (Columns)element;
            element = element.NextSibling();
        }
        // w:cols is only remembered during the walk. GetSectionColumns runs once afterwards, even
        // when no w:cols was found and columns is null, so column layout is set for every section
        // read here.
        GetSectionColumns(docxInfo, columns, docxSectPr);
        return 1;
    }

    // a header/footer reference's id under its type (first, even, default)
    internal static void SetHeaderFooterReference(DocxHeaderFooter headerFooter, EnumValue<HeaderFooterValues> type, StringValue id)
    {
        // A reference without an id changes nothing. A missing type, or any type other than first
        // or even, stores the id as the default one.
        if (id == null)
            return;
        if (type != null && type.Value == HeaderFooterValues.First)
            headerFooter.first.id = id.Value;
        else if (type != null && type.Value == HeaderFooterValues.Even)
            headerFooter.even.id = id.Value;
        else
            headerFooter.@default.id = id.Value;
    }

    // a section read while loading goes at the end of the section list; a header or footer it does not give
    // goes on from the section before
    internal static void AddSectionProperties(DocxInfo docxInfo, DocxSectPr docxSectPr)
    {
        // The list is singly linked through next, with first and last kept in sectPrList. The
        // first section has nothing to inherit.
        if (docxInfo.sectPrList.first == null)
            docxInfo.sectPrList.first = docxSectPr;
        else
        {
            DocxSectPr previous = docxInfo.sectPrList.last;
            // The header pair and the footer pair of the new and the previous section are handled
            // alike.
            foreach ((DocxHeaderFooter own, DocxHeaderFooter before) in new[] { (docxSectPr.headerRef, previous.headerRef), (docxSectPr.footerRef, previous.footerRef) })
            {
                // Each of the first, even and default ids that is still null takes the previous
                // section's id, and ??= leaves ids already present. ProcessBodySectionProperties
                // adds an empty section before reading it, so all three ids are inherited first
                // and GetSectionProperties then overwrites the ones the section names itself.
                own.first.id ??= before.first.id;
                own.even.id ??= before.even.id;
                own.@default.id ??= before.@default.id;
            }
            // The new section is linked only after its ids were copied from the old tail. last
            // then moves to the new section.
            previous.next = docxSectPr;
        }
        docxInfo.sectPrList.last = docxSectPr;
    }

    // the body's w:sectPr: the last section
    internal static int ProcessBodySectionProperties(DocxInfo docxInfo, OpenXmlElement element)
    {
        // Outside loading, the body's section properties are ignored and 1 is returned, so
        // sections are added only while isLoad is set.
        if (!docxInfo.flags.isLoad)
            return 1;
        // The section is linked into the list before it is filled; AddSectionProperties explains
        // why this order yields the inherited header and footer ids.
        DocxSectPr docxSectPr = new DocxSectPr();
        AddSectionProperties(docxInfo, docxSectPr);
        return GetSectionProperties(docxInfo, (SectionProperties)element, docxSectPr, 0);
    }

    // rows and cells of a table: properties, flags, styles, widths; content heights through GetCellContentHeight
    internal static unsafe int ProcessTableRows(DocxInfo docxInfo, DocxTableHeight docxTableHeight, DocxTblPr docxTblPr, OpenXmlElement element, bool isParent, int childFirst, int childLast, int rowFirst, int rowLast)
    {
        // Row records are sized by CountTableRows over the same child range. The rows array in
        // docxTableHeight is reused when it is long enough and replaced otherwise, and rowsCount
        // tells how many entries belong to this table.
        int rowsCount = CountTableRows(element, childFirst, childLast);
        int rowsIndex = 0;
        // tableAlign holds the table-level justification, so each row starts from it even after an
        // earlier row's own w:jc changed docxTblPr.row.align.
        TableRowAlignmentValues tableAlign = TableRowAlignmentValues.Left;
        // drawing (a table of the page rendered): each row's cells drawn once the row's height is known
        bool draw = docxInfo.flags.isRender && !docxTableHeight.getTableHeight;
        // drawCells collects the cells of the current row only. Each entry holds the cell, its own
        // copies of the default paragraph and run properties, its shading, its vertical alignment
        // and whether it continues a vertical merge; the list goes to DrawTableRow and is cleared
        // after each row.
        List<(TableCell cell, DocxPrgPr prgPr, DocxRunPr runPr, bool shade, uint fill, TableVerticalAlignmentValues align, bool mergedAbove)> drawCells = new List<(TableCell, DocxPrgPr, DocxRunPr, bool, uint, TableVerticalAlignmentValues, bool)>();
        // curRowsHeight adds up the heights of finished rows and starts at 0 for this table.
        docxTableHeight.curRowsHeight = 0;
        if (docxTableHeight.rows == null || docxTableHeight.rows.Length < rowsCount)
            docxTableHeight.rows = new DocxRowHeight[rowsCount];
        docxTableHeight.rowsCount = rowsCount;
        // element must be the child at index childFirst. Children from childFirst up to but
        // excluding childLast are walked, with the index and the sibling pointer advanced
        // together.
        for (int i = childFirst; element != null && i < childLast; i++, element = element.NextSibling())
        {
            if (element is TableProperties)
            {
                ParseTablePr(docxInfo, element.GetFirstChild<OpenXmlElement>(), docxTblPr, 0);
                // The text direction is read from docxInfo.docxPrgPr because a table style applied
                // while parsing writes its paragraph properties there.
                docxTableHeight.tableTextDirection = docxInfo.docxPrgPr.textDirection;
                tableAlign = docxTblPr.row.align;
            }
            else if (element is TableGrid)
                ProcessGridElementProperties(docxInfo, element, docxTblPr);
            else if (element is TableRow)
            {
                // Banding counts rows in groups of rowBandSize (1 when unset) and starts after the
                // header row when the table look has one. C# integer division truncates toward
                // zero, so with band size 2 and a header row, row 0 gives (0-1)/2 = 0, and the
                // header exclusion keeps it out of band 1. Rows 1 and 2 then give 0 (band1Hor) and
                // rows 3 and 4 give 1 (band2Hor); with band size 1, row 0 gives -1 and belongs to
                // no band.
                DocxRowHeight row = docxTableHeight.rows[rowsIndex] = new DocxRowHeight();
                int band = docxTblPr.rowBandSize > 0 ? docxTblPr.rowBandSize : 1;
                int bandRow = (rowsIndex - (docxTblPr.tableLook.firstRow ? 1 : 0)) / band;
                row.rowFlags.firstRow = rowsIndex == 0;
                row.rowFlags.lastRow = rowsIndex == rowsCount - 1;
                row.rowFlags.band1Hor = bandRow >= 0 && bandRow % 2 == 0 && !(docxTblPr.tableLook.firstRow && row.rowFlags.firstRow);
                row.rowFlags.band2Hor = bandRow >= 0 && bandRow % 2 == 1;
                // Row-level state in docxTblPr is reset before w:trPr is read: the height value
                // goes to 0, the alignment back to the table's, and the grid position to the first
                // column.
                docxTblPr.row.height.value = 0;
                docxTblPr.row.align = tableAlign;
                docxTblPr.cell.gridSpanIndex = 0;
                OpenXmlElement child = element.GetFirstChild<OpenXmlElement>();
                // The cells array is sized from the row's children up front. cellCount is the next
                // slot to fill, and cellsCount records how many slots are filled.
                row.cells = new DocxCellHeight[CountTableCells(child)];
                int cellCount = 0;
                double rowHeight = 0;
                for (; child != null; child = child.NextSibling())
                {
                    if (child is TableRowProperties)
                    {
                        // gridBefore is copied out right after reading, so the row record keeps
                        // the number of grid columns skipped before its first cell.
                        ReadTableRowProperties(docxInfo, child.GetFirstChild<OpenXmlElement>(), docxTblPr);
                        row.gridBefore = docxTblPr.row.gridBefore;
                        applyCnfStyle(row.rowCnfStyle, docxTblPr.row.cnfStyle);
                    }
                    else if (child is TableCell)
                    {
                        DocxCellHeight cell = row.cells[cellCount] = new DocxCellHeight();
                        row.cellsCount = cellCount + 1;
                        TableCellProperties tcPr = ((TableCell)child).TableCellProperties;
                        // The table's default cell margins are copied into the working margin
                        // before the cell's own w:tcPr is read. Margins the cell gives override
                        // the defaults, and the rest inherit them.
                        SetCellMarginAttribsFromCellMargin(docxTblPr.cell.cellMargin, docxTblPr.defCellMargin);
                        if (tcPr != null)
                            ReadTableCellProperties(docxInfo, tcPr.GetFirstChild<OpenXmlElement>(), docxTblPr);
                        // A gridSpan of 0, meaning none was given, counts as one column.
                        int span = docxTblPr.cell.gridSpan == 0 ? 1 : docxTblPr.cell.gridSpan;
                        // Column banding follows the same rule as row banding, using colBandSize
                        // and the first-column look flag.
                        int bandCol = (cellCount - (docxTblPr.tableLook.firstColumn ? 1 : 0)) / (docxTblPr.colBandSize > 0 ? docxTblPr.colBandSize : 1);
                        cell.cellFlags.firstCol = cellCount == 0;
                        cell.cellFlags.lastCol = cellCount == row.cells.Length - 1;
                        cell.cellFlags.band1Ver = bandCol >= 0 && bandCol % 2 == 0 && !(docxTblPr.tableLook.firstColumn && cell.cellFlags.firstCol);
                        cell.cellFlags.band2Ver = bandCol >= 0 && bandCol % 2 == 1;
                        // The corner flags combine row and column position; for example, nwCell
                        // marks the first cell of the first row and seCell the last cell of the
                        // last row.
                        cell.cellFlags.nwCell = row.rowFlags.firstRow && cell.cellFlags.firstCol;
                        cell.cellFlags.neCell = row.rowFlags.firstRow && cell.cellFlags.lastCol;
                        cell.cellFlags.swCell = row.rowFlags.lastRow && cell.cellFlags.firstCol;
                        cell.cellFlags.seCell = row.rowFlags.lastRow && cell.cellFlags.lastCol;
                        // Each cell carries a copy of its row's flags, so cell-level styling can
                        // check row position and banding without the row record.
                        cell.rowFlags.firstRow = row.rowFlags.firstRow;
                        cell.rowFlags.lastRow = row.rowFlags.lastRow;
                        cell.rowFlags.band1Hor = row.rowFlags.band1Hor;
                        cell.rowFlags.band2Hor = row.rowFlags.band2Hor;
                        // The width adds up the grid columns the cell spans, starting at
                        // gridSpanIndex and stopping at gridColumnCount. With grid columns 1000,
                        // 2000 and 1500, gridSpanIndex 1 and span 2 give 3500; when the sum is 0,
                        // for example with no grid, the width from the cell's properties is used.
                        double width = 0;
                        for (int g = docxTblPr.cell.gridSpanIndex; g < docxTblPr.cell.gridSpanIndex + span && g < docxTblPr.gridColumnCount; g++)
                            width += docxTblPr.gridColumn[g];
                        cell.cellWidth = width != 0 ? width : docxTblPr.cell.width;
                        SetCellMarginAttribsFromCellMargin(cell.cellMargin, docxTblPr.cell.cellMargin);
                        // the table style's conditional formatting goes to the defaults the cell's content starts from: for this cell only
                        DocxPrgPr prgPrDefault = new DocxPrgPr();
                        DocxRunPr runPrDefault = new DocxRunPr();
                        SetPrgPrAttribsFromPrgPr(prgPrDefault, docxInfo.docxPrgPrDefault);
                        SetRunPrAttribsFromRunPr(runPrDefault, docxInfo.docxRunPrDefault);
                        // ApplyCellStyle receives the row and column index to choose conditional
                        // formats. The cell's borders and conditional-format flags are copied into
                        // the cell record after it runs.
                        ApplyCellStyle(docxInfo, docxTableHeight, docxTblPr, rowsIndex, cellCount);
                        SetTblBorderAttribsFromTblBorder(cell.borders, docxTblPr.cell.borders);
                        applyCnfStyle(cell.cellCnfStyle, docxTblPr.cell.cnfStyle);
                        // isFirstLine is set before each cell is measured, so the cell's content
                        // starts as a first line.
                        docxInfo.controls.isFirstLine = true;
                        if (draw)
                        {
                            // The copies for drawing are taken after ApplyCellStyle, so they hold
                            // the defaults with this cell's styling. They stay independent of the
                            // restore below.
                            DocxPrgPr cellPrgPr = new DocxPrgPr();
                            DocxRunPr cellRunPr = new DocxRunPr();
                            SetPrgPrAttribsFromPrgPr(cellPrgPr, docxInfo.docxPrgPrDefault);
                            SetRunPrAttribsFromRunPr(cellRunPr, docxInfo.docxRunPrDefault);
                            // A w:vMerge with no value or with continue marks a cell that
                            // continues the merge from the cell above. A restart value, or no
                            // vMerge at all, gives false.
                            VerticalMerge vMerge = tcPr != null ? tcPr.VerticalMerge : null;
                            drawCells.Add(((TableCell)child, cellPrgPr, cellRunPr, docxTblPr.cell.haveShading, docxTblPr.cell.shadingBackgroundColor, docxTblPr.cell.align,
                                vMerge != null && (vMerge.Val == null || vMerge.Val.Value == MergedCellValues.Continue)));
                        }
                        // Content height is measured with the styled defaults in place. The
                        // tallest cell sets the row height before the row's own height rule is
                        // applied.
                        double cellHeight = GetCellContentHeight(docxInfo, docxTableHeight, child.GetFirstChild<OpenXmlElement>(), docxTblPr, rowsIndex, cellCount);
                        SetPrgPrAttribsFromPrgPr(docxInfo.docxPrgPrDefault, prgPrDefault);
                        SetRunPrAttribsFromRunPr(docxInfo.docxRunPrDefault, runPrDefault);
                        cell.cellContentHeight = cellHeight;
                        if (cellHeight > rowHeight)
                            rowHeight = cellHeight;
                        cellCount++;
                        IncrementGridSpanAttribs(docxTblPr);
                    }
                    else if (child is SdtCell)
                    {
                        // A structured-document cell gets a placeholder record in the current
                        // slot. ProcessSdtCell receives cellCount and rowHeight by address, so the
                        // cells inside it advance the count and can raise the row height here.
                        row.cells[cellCount] = new DocxCellHeight();
                        row.cellsCount = cellCount + 1;
                        ProcessSdtCell(docxInfo, child.GetFirstChild<OpenXmlElement>(), null, docxTableHeight, docxTblPr, rowsIndex, &cellCount, &rowHeight, 0);
                    }
                }
                // An exact rule with a nonzero height fixes the row height regardless of content;
                // under any other rule the given height acts as a minimum. For example, content of
                // 300 with a height of 400 gives 400, while exact 200 gives 200 even over 300 of
                // content.
                if (docxTblPr.row.height.rule == HeightRuleValues.Exact && docxTblPr.row.height.value != 0)
                    rowHeight = docxTblPr.row.height.value;
                else if (rowHeight < docxTblPr.row.height.value)
                    rowHeight = docxTblPr.row.height.value;
                row.rowHeight = rowHeight;
                row.align = docxTblPr.row.align;
                // The row is drawn only once its height is known. drawCells is then emptied and
                // the height added, so curRowsHeight holds the total of all rows finished so far.
                if (draw)
                    DrawTableRow(docxInfo, docxTableHeight, docxTblPr, rowsIndex, drawCells);
                drawCells.Clear();
                docxTableHeight.curRowsHeight += rowHeight;
                rowsIndex++;
            }
        }
        return 1;
    }
}
